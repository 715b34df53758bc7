// Stand-in for DevExpress WinForms, written for this project from the project's own callers (DevExpress can't be had here).
using System.ComponentModel;
using System.Globalization;

namespace DevExpress.Utils.Svg
{
    /// <summary>
    /// An SVG picture kept as its bytes. The stand-in does not render SVG: bar items and menus that carry
    /// only an SvgImage show their caption instead.
    /// </summary>
    [Serializable]
    [TypeConverter(typeof(SvgImageTypeConverter))]
    public partial class SvgImage
    {
        readonly byte[] data;

        public SvgImage(byte[] data) { this.data = data ?? Array.Empty<byte>(); }

        /// <summary>Reads the whole stream (also what a resource built from a file reference calls).</summary>
        public SvgImage(Stream stream)
        {
            using var ms = new MemoryStream();
            stream.CopyTo(ms);
            data = ms.ToArray();
        }

        public static SvgImage FromStream(Stream stream) => new SvgImage(stream);

        /// <summary>The SVG document's bytes.</summary>
        internal byte[] Data => data;
    }

    /// <summary>Lets resources hold an SvgImage as bytes or as its SVG text.</summary>
    public partial class SvgImageTypeConverter : TypeConverter
    {
        public override bool CanConvertFrom(ITypeDescriptorContext? context, Type sourceType)
            => sourceType == typeof(byte[]) || sourceType == typeof(string) || base.CanConvertFrom(context, sourceType);

        public override object? ConvertFrom(ITypeDescriptorContext? context, CultureInfo? culture, object value)
            => value switch
            {
                byte[] b => new SvgImage(b),
                string s => new SvgImage(System.Text.Encoding.UTF8.GetBytes(s)),
                _ => base.ConvertFrom(context, culture, value),
            };

        public override bool CanConvertTo(ITypeDescriptorContext? context, Type? destinationType)
            => destinationType == typeof(byte[]) || base.CanConvertTo(context, destinationType);

        public override object? ConvertTo(ITypeDescriptorContext? context, CultureInfo? culture, object? value, Type destinationType)
            => value is SvgImage img && destinationType == typeof(byte[]) ? img.Data.Clone() : base.ConvertTo(context, culture, value, destinationType);
    }
}
