// Stand-in for DevExpress WinForms, written for this project from the project's own callers (DevExpress can't be had here).
using System.Text.RegularExpressions;

namespace DevExpress.Utils
{
    /// <summary>Turns the simple HTML markup the program writes into plain display text.</summary>
    internal static class HtmlText
    {
        static readonly Regex BreakTag = new Regex(@"<\s*br\s*/?\s*>", RegexOptions.IgnoreCase | RegexOptions.Compiled);
        // A run of <p> and </p> tags breaks the line too, unless it stands at the start or end of the text or of a line.
        static readonly Regex ParagraphTags = new Regex(@"(?<=[^\n])(?>(<\s*/?\s*p\b[^>]*>)+)(?=[^\r\n])", RegexOptions.IgnoreCase | RegexOptions.Compiled);
        static readonly Regex AnyTag = new Regex(@"<[^>]*>", RegexOptions.Compiled);

        internal static string Strip(string? text)
        {
            if (string.IsNullOrEmpty(text) || text!.IndexOf('<') < 0 && text.IndexOf('&') < 0) return text ?? string.Empty;
            var s = ParagraphTags.Replace(BreakTag.Replace(text, "\n"), "\n");
            s = AnyTag.Replace(s, string.Empty);
            return System.Net.WebUtility.HtmlDecode(s);
        }
    }
}
