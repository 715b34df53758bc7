// Stand-in for DevExpress WinForms, written for this project from the project's own callers (DevExpress can't be had here).
namespace DevExpress.Utils
{
    public enum DefaultBoolean { True, False, Default }

    public enum HorzAlignment { Default, Near, Center, Far }

    public enum VertAlignment { Default, Top, Center, Bottom }

    public enum FormatType { None, Numeric, DateTime, Custom }

    public enum WordWrap { Default, Wrap, NoWrap }
}

namespace DevExpress.Utils
{
    public enum GroupStyle { Default, Standard, Light, Title, Card, Inherited }
}
