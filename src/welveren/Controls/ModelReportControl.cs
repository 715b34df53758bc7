/*
 * Shows a regression model report in an embedded WebView2 browser and, until a report exists,
 * paints guidance text directly onto the control. Status decides what OnPaint draws: intro text
 * with a tip for None, progress text for Creating, and nothing for Complete, with a skin-colored
 * border drawn in every state. SetModel builds the HTML, switches to Complete and reveals the
 * browser over the painted area. ClearModel blanks the page, hides the browser and returns to
 * None. OnStyleChanged keeps the background and border pen matched to the active skin.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.LookAndFeel;
using DevExpress.Skins;
using DevExpress.XtraEditors;
using Microsoft.Web.WebView2.Core;

namespace welveren.Controls
{
	public partial class ModelReportControl : XtraUserControl
	{
		 #region Constants and data

		private const string CAPTION = "Find Out What Drives Your Data\r\n\r\n";
		private const string TEXT = "This tool helps you answer the question \"Why?\". It builds a statistical model to identify which variables have the strongest impact on the outcome you want to understand.\r\n\r\nFollow these simple steps to begin:\r\n\r\n    1. In the toolbar above, click the Setup Model button to open the setup window.\r\n    2. In the setup window, choose the Variable to Explain and one or more Potential Drivers.\r\n    3. Click Create Model to run the analysis.\r\n\r\n";
		
		private const string CAPTION2 = "Building Your Model\r\n\r\n";
		private const string TEXT2 = "The regression analysis is now running.\r\n\r\nYou can monitor the progress in the status bar at the bottom of the window. Once complete, the results will appear here.";
		
		private const string TIP = "Pro Tip: With our Time Series products, you can also use this tool to build powerful predictive models for forecasting future trends.";

		private Pen borderPen;
		private ModelStatus _status;

		#endregion

		#region Public properties

		public enum ModelStatus
		{
			None,
			Creating,
			Complete
		};

		public ModelStatus Status
		{
			get { return _status; }

			set
			{
				_status = value;
				// Repaint at once so the placeholder text matches the new state.
				Invalidate();
			}
		}

		#endregion

		#region Public methods

		public ModelReportControl()
		{
			InitializeComponent();
			// Called directly once so borderPen and the back color exist before the first paint,
			// because OnPaint uses borderPen in every state.
			OnStyleChanged(null, EventArgs.Empty);

			UserLookAndFeel.Default.StyleChanged += OnStyleChanged;
			// The handler is on a shared static object, so it is detached on dispose to stop skin
			// changes from reaching this control afterwards.
			Disposed += (_, _) => UserLookAndFeel.Default.StyleChanged -= OnStyleChanged;
			// Starts browser initialization without awaiting it; CoreWebView2, which SetModel
			// reads, stays null until initialization finishes.
			webView21.EnsureCoreWebView2Async();
		}

		#endregion

		#region Method overrides

		protected override void OnPaint(PaintEventArgs e)
		{
			if (e.Graphics != null)
			{
				switch (Status)
				{
					case ModelStatus.None:
						DrawHelper.DrawEmptyText(e.Graphics, Appearance, ClientRectangle, CAPTION, TEXT, TIP);
						break;

					case ModelStatus.Creating:
						DrawHelper.DrawEmptyText(e.Graphics, Appearance, ClientRectangle, CAPTION2, TEXT2, null);
						break;

					case ModelStatus.Complete:
						break;
				}

				// One pixel is taken off each size because DrawRectangle draws the right and
				// bottom edges just outside the given size; a 404x406 client area is outlined as
				// 403x405.
				RectangleF r = new RectangleF(ClientRectangle.X, ClientRectangle.Y, ClientRectangle.Width - 1, ClientRectangle.Height - 1);
				e.Graphics.DrawRectangle(borderPen, r.X, r.Y, r.Width, r.Height);
			}
		}

		#endregion

		#region Event handlers

		[MemberNotNull(nameof(borderPen))]
		private void OnStyleChanged(object sender, EventArgs e)
		{
			Skin skin = CommonSkins.GetSkin(LookAndFeel.ActiveLookAndFeel);
			Appearance.BackColor = skin.Colors[CommonColors.Window];
			Appearance.Options.UseBackColor = true;

			Color color = SkinManager.GetSkinElement(SkinProductId.Component, LookAndFeel.ActiveLookAndFeel, "Border").Border.All;
			borderPen?.Dispose();
			borderPen = new Pen(color);
		}
		#endregion

		internal void SetModel(string target, IReadOnlyList<string> drivers, int geoCount, Statistics.MultipleLinearRegression mlr)
		{
			var html = welveren.Model.ModelReportGenerator.GenerateModelReport(target, drivers, geoCount,mlr);
			Status = ModelStatus.Complete;
			webView21.NavigateToString(html);
			webView21.CoreWebView2.Settings.IsStatusBarEnabled = false;
			webView21.Visible = true;
		}

		internal void ClearModel()
		{
			try
			{
				webView21.NavigateToString("<html></html>");
			}
			catch (InvalidOperationException)
			{
				//Happens when it's disposed already
			}

			// Hiding the browser uncovers the painted None-state guidance again.
			webView21.Visible = false;
			Status = ModelStatus.None;
		}
	}
}
