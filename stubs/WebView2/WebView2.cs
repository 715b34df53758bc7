// Stand-in for Microsoft WebView2 (WinForms), written for this project from the project's own callers (the WebView2 runtime can't be had here).
using System.ComponentModel;
using System.Drawing;
using System.Net;
using System.Text.RegularExpressions;
using System.Windows.Forms;

namespace Microsoft.Web.WebView2.Core
{
    public class CoreWebView2Settings
    {
        internal CoreWebView2Settings() { }
        public bool IsStatusBarEnabled { get; set; } = true;
    }

    /// <summary>The browser core of a WebView2 control; here it only keeps the last document handed to it.</summary>
    public class CoreWebView2
    {
        internal CoreWebView2() { }
        public CoreWebView2Settings Settings { get; } = new CoreWebView2Settings();
        internal string? DocumentHtml { get; set; }
    }
}

namespace Microsoft.Web.WebView2.WinForms
{
    using Microsoft.Web.WebView2.Core;

    public class CoreWebView2CreationProperties { }

    /// <summary>
    /// A web view that keeps the HTML handed to NavigateToString and shows its text plainly (tags
    /// dropped, block elements as line breaks) in a read-only text box.
    /// </summary>
    public class WebView2 : Control, ISupportInitialize
    {
        readonly TextBox view = new TextBox
        {
            Multiline = true,
            ReadOnly = true,
            ScrollBars = ScrollBars.Both,
            WordWrap = true,
            Dock = DockStyle.Fill,
            BorderStyle = BorderStyle.None,
            BackColor = Color.White
        };

        public WebView2()
        {
            Controls.Add(view);
        }

        public bool AllowExternalDrop { get; set; }
        public CoreWebView2CreationProperties? CreationProperties { get; set; }
        public double ZoomFactor { get; set; } = 1;

        public Color DefaultBackgroundColor
        {
            get => view.BackColor;
            set => view.BackColor = value;
        }

        /// <summary>The core; null until EnsureCoreWebView2Async has run.</summary>
        public CoreWebView2? CoreWebView2 { get; private set; }

        /// <summary>The HTML last handed to NavigateToString.</summary>
        internal string? DocumentHtml => CoreWebView2?.DocumentHtml;

        void ISupportInitialize.BeginInit() { }
        void ISupportInitialize.EndInit() { }

        public Task EnsureCoreWebView2Async()
        {
            CoreWebView2 ??= new CoreWebView2();
            return Task.FromResult(0);
        }

        /// <summary>Shows <paramref name="htmlContent"/>; throws InvalidOperationException before the core exists.</summary>
        public void NavigateToString(string htmlContent)
        {
            var core = CoreWebView2 ?? throw new InvalidOperationException("CoreWebView2 is not initialized; call EnsureCoreWebView2Async first.");
            core.DocumentHtml = htmlContent;
            view.Text = ToPlainText(htmlContent);
        }

        static string ToPlainText(string html)
        {
            var s = Regex.Replace(html ?? string.Empty, @"<(script|style|head)\b.*?</\1\s*>", string.Empty, RegexOptions.Singleline | RegexOptions.IgnoreCase);
            s = Regex.Replace(s, @"\s+", " ");
            s = Regex.Replace(s, @"<\s*(br|/p|/div|/h[1-6]|/tr|/li|/table|/ul|/ol)\b[^>]*>", "\r\n", RegexOptions.IgnoreCase);
            s = Regex.Replace(s, @"<\s*/t[dh]\s*>", "\t", RegexOptions.IgnoreCase);
            // Only a tag goes: a '<' not followed by a letter, '/', '!' or '?' is text, as in "< 0.001".
            s = Regex.Replace(s, @"<[A-Za-z/!?][^>]*>", string.Empty);
            s = WebUtility.HtmlDecode(s);
            return string.Join("\r\n", s.Split(new[] { "\r\n" }, StringSplitOptions.None).Select(l => l.Trim()).Where((l, i) => l.Length > 0 || i == 0));
        }
    }
}
