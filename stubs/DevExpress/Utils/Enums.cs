// Stand-in for DevExpress WinForms, written for this project from the project's own callers (DevExpress can't be had here).
namespace DevExpress.Utils
{
    public enum DefaultBoolean { True, False, Default }

    public enum HorzAlignment { Default, Near, Center, Far }

    public enum VertAlignment { Default, Top, Center }

    public enum FormatType { None, Numeric }

    public enum WordWrap { Default, NoWrap }
}

namespace DevExpress.Utils
{
    public enum GroupStyle { Default, Light, Title }
}
