using System.Windows.Forms;
using DevExpress.XtraEditors;
using Lanvedor.Reports.Core;
using welveren.Controls;

namespace welveren
{
    /// <summary>
    /// Lists the news, newest first, with the welcome message last; the selected item shows in a
    /// <see cref="NewsFormRightPanel"/>, whose button ends the dialog with the item's product.
    /// </summary>
    public class NewsForm : XtraForm
    {
        private readonly ListBox list = new() { Dock = DockStyle.Left, Width = 260, IntegralHeight = false };
        private readonly NewsFormRightPanel panel = new() { Dock = DockStyle.Fill };

        public NewsForm()
        {
            Text = "What's New";
            StartPosition = FormStartPosition.CenterParent;
            ClientSize = new System.Drawing.Size(760, 420);
            Controls.Add(panel);
            Controls.Add(list);
            var welcome = new PieceOfNews(Constants.WELCOME_MESSAGE_ID, 0, Constants.WELCOME_MESSAGE_CAPTION,
                Constants.WELCOME_MESSAGE_TEXT, Constants.WELCOME_MESSAGE_TARGET_PRODUCT, Constants.WELCOME_MESSAGE_BUTTON);
            foreach (var item in Program.News.Append(welcome))
                list.Items.Add(new Item(item));
            list.SelectedIndexChanged += (_, _) => panel.NewsItem = (list.SelectedItem as Item)?.news!;
            panel.ActionButtonClicked += (_, _) =>
            {
                SelectedProductKey = panel.NewsItem.ProductKey;
                DialogResult = DialogResult.OK;
            };
            list.SelectedIndex = 0;
            // What is shown here counts as seen, so it does not open by itself again.
            Program.registrySettings.LatestNews = Math.Max(Program.registrySettings.LatestNews, Program.News.FirstOrDefault()?.Date ?? 0);
        }

        public string? SelectedProductKey { get; private set; }

        private sealed class Item(PieceOfNews news)
        {
            internal readonly PieceOfNews news = news;

            public override string ToString() => news.Date > 0 ? $"{news.FormattedDate}  {news.PlainCaption}" : news.PlainCaption;
        }
    }
}
