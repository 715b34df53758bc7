/*
 * Header names used to send a user name, password and password hash.
 */
namespace Lanvedor.Reports.Comm {
	class Constants {
		public Constants() {
		}

		public const string HDR_LANVEDOR_USER_NAME = "lanvedor-user-name";

		public const string HDR_LANVEDOR_USER_PWD = "lanvedor-user-pwd";

		public const string HDR_LANVEDOR_PWD_HASH = "lanvedor-pwd-hash";
	}
}
