/*
 * Declares the main toolbar form, which implements the report product-form interface and keeps
 * file-dialog filters, tooltip and shortcut lookups, and button pairings for dock panels and map
 * modes.
 */
using DevExpress.Utils;
using DevExpress.XtraBars;
using DevExpress.XtraBars.Docking;
using DevExpress.XtraBars.ToolbarForm;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Repository;
using Lanvedor.Reports;
using welveren.Controls;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;

namespace welveren {
	public partial class DefaultForm : DevExpress.XtraBars.ToolbarForm.ToolbarForm, Lanvedor.Reports.IProductForm {
		private const string FILTER_SEL = "Selection files (*.sel)|*.sel|All Files|*.*";
		/// <summary>
		/// The pipe-separated text alternates display names and wildcard patterns, so this gives
		/// four choices.
		/// </summary>
		private const string EXPORT_FILTER = "CSV files (*.csv)|*.csv|DBase files (*.dbf)|*.dbf|Shapefile Archives (*.zip)|*.zip|All Files|*.*";
		/// <summary>
		/// Drops only the shapefile entry, so CSV stays at filter index 1 and DBase at 2 in both
		/// export filters.
		/// </summary>
		private const string EXPORT_FILTER_NO_SHP = "CSV files (*.csv)|*.csv|DBase files (*.dbf)|*.dbf|All Files|*.*";
		private const string KEY_COUNTS = "COUNTS";
		private const string KEY_GEOS = "GEOS";
		private const string DEFAULT_STATUSBAR_TEXT = "Ready";
		private const string LAYOUT_REGISTRY_PATH = "Software\\TorneRen\\Data&Maps\\Layout";
		private Dictionary<object, string> toolTips = new Dictionary<object, string>();
		private Dictionary<Shortcut, System.Action> shortcuts = new Dictionary<Shortcut, System.Action>();
		/// <summary>
		/// Being readonly, these pairings can only be set in a constructor or initializer.
		/// </summary>
		readonly (BarButtonItem btn, DockPanel panel)[] uiElems;
		readonly (BarButtonItem btn, welveren.Controls.WelveRenMapControl.MapMode mode)[] buttonModePairs;
		private bool suppressEvents = false;

		public DefaultForm() {
			// Builds the form's controls before anything else touches them.
			InitializeComponent();
		}

	}
}
