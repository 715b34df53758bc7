/*
 * Request hosts for the Zip4 report. The base host opens a Zip4Form, reports no mapping support
 * and uses the short name "Zip4". The demo variant differs only in switching demo mode on.
 */
using DevExpress.XtraEditors;

using Lanvedor.Reports.Core;

namespace Lanvedor.Reports
{
	class Zip4DemoRequestHost : Zip4RequestHost
	{
		public Zip4DemoRequestHost (string key) : base(key)
		{
		}

		public override bool IsDemoMode { get { return true; } }
	}
	class Zip4RequestHost : DefaultRequestHost
	{
		public Zip4RequestHost (string key) : base(key)
		{
		}

		protected override XtraForm CreateForm ()
		{
			return new Zip4Form ( this );
		}

		public override bool IsMappingSupported { get { return false ; } }

		public override string ShortName { get { return "Zip4"; } }
	}

}
