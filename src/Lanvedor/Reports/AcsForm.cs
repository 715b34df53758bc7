/*
 * Extends the default report form with one checkable ribbon button for margins of errors. The
 * button is built in code and added to the base form's barSubItem4 menu. Each click copies the
 * button's pressed state into the ACS request host, and the host then updates the selected counts.
 */
using System;
using System.Resources;
using System.Windows.Forms;
using DevExpress.LookAndFeel;
using DevExpress.Skins;
using DevExpress.XtraBars;
using DevExpress.XtraBars.Ribbon;
using DevExpress.XtraEditors;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraTreeList;
using Lanvedor.Reports.Core;
using Search;
using DataContainers;
using welveren;
using DevExpress.Map;
using MiscUtils;
using DevExpress.XtraPrinting;
using DevExpress.XtraSplashScreen;
using DevExpress.XtraRichEdit.Commands.Internal;
using DevExpress.XtraCharts;

namespace Lanvedor.Reports
{
    internal class AcsForm : DefaultForm
    {
        readonly BarButtonItem barItemMargins;

        public AcsForm(AcsRequestHost acsRequestHost) : base(acsRequestHost)
        {
            // With Check style the button flips Down on every click, so by the time ItemClick
            // fires, Down already holds the new state.
            barItemMargins = new BarButtonItem {
                Caption = "&Include Margins of Errors",
                CategoryGuid = new Guid("c3328766-ac4f-4ea8-b297-e7a0f60714e0"),
                Hint = "Indicates whether to include margins of errors columns",
                Id = 252,
                Name = "barItemMargins",
                ButtonStyle = BarButtonStyle.Check,
            };
            barItemMargins.ItemClick += OnBarItemMarginsItemClick;
            // BeginGroup draws a separator above the new item in the inherited sub menu.
            barSubItem4.LinksPersistInfo.Add(new LinkPersistInfo(barItemMargins) {
                BeginGroup = true,
                Visible = true,
            });
        }

        private void OnBarItemMarginsItemClick(object sender, ItemClickEventArgs e)
        {
            Host.IncludeMarginsOfErrors = barItemMargins.Down;
        }

        /// <summary>
        /// Casts the base Host to AcsRequestHost so the click handler can reach
        /// IncludeMarginsOfErrors; the cast throws if the base host is of another type.
        /// </summary>
        protected new AcsRequestHost Host => (AcsRequestHost)base.Host;
    }
}
