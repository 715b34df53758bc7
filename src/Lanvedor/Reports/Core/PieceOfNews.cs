/*
 * Immutable news item whose computed properties turn a day-count date into a culture-formatted
 * string and strip markup from the caption.
 */
using System;
using System.Text.RegularExpressions;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace Lanvedor.Reports.Core
{
    public sealed record PieceOfNews(int Id, int Date, string Caption, string Body, string ProductKey, string ButtonText)
    {
        [JsonIgnore()]
        public string FormattedDate
        {
            get
            {
                // Date counts days from 1970-01-01, so a Date of 1 yields 1970-01-02, formatted by
                // the current culture.
                DateTime dt = new DateTime(1970, 1, 1);
                dt = dt.AddDays(Date);
                return dt.ToShortDateString();
            }
        }

        public string PlainCaption
        {
            get
            {
                // The non-greedy match removes each tag, so "<b>Hi</b>" becomes "Hi"; tags
                // spanning line breaks stay.
                return Regex.Replace(Caption, @"<.*?>", string.Empty);
            }
        }

    }
}
