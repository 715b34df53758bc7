/*
 * Holds the options of a text search and turns them into one Regex.
 */
using System;
using System.Text.RegularExpressions;

namespace DataView
{
    public class SearchParams
    {
        public static SearchParams Default { get; }
            = new SearchParams
            {
                Pattern = String.Empty,
                MatchCase = false,
                MatchWholeWord = false,
                UseRegex = false,
                CurrentField = false,
                MatchType = MatchType.AnyPart
            };

        public bool MatchCase { get; set; }

        public bool MatchWholeWord { get; set; }

        public bool UseRegex { get; set; }

        public MatchType MatchType { get; set; }

        public bool CurrentField { get; set; }

        public string Pattern { get; set; } = String.Empty;

        /// <summary>
        /// Builds the pattern in steps: literal text is escaped, whole-word adds \b at both ends,
        /// and the match type adds anchors unless they are already present. Pattern a.b with whole
        /// word and FromBeginning gives ^\ba\.b\b.
        /// </summary>
        internal Regex CreateRegex()
        {
            var reStr = Pattern;
            if (!UseRegex)
                reStr = Regex.Escape(reStr);
            if (MatchWholeWord)
                reStr = (reStr.StartsWith("\\b") ? String.Empty : @"\b") + reStr + (reStr.EndsWith("\\b") ? String.Empty : @"\b");
            if (MatchType == MatchType.EntireField)
                reStr = (reStr.StartsWith("^") ? String.Empty : "^") + reStr + (reStr.EndsWith("$") ? String.Empty : "$");
            else if (MatchType == MatchType.FromBeginning)
                reStr = (reStr.StartsWith("^") ? String.Empty : "^") + reStr;
            // Multiline lets ^ and $ match at line breaks inside a field.
            return new Regex(reStr, RegexOptions.Multiline | (MatchCase ? RegexOptions.None : RegexOptions.IgnoreCase));
        }
    }
}
