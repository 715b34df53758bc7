/*
 * Declares a plain exception type and the ZIP+4 report form, a DefaultForm subclass that only
 * re-types Host and disposes its own component container.
 */
using System;
using System.Drawing;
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
using MiscUtils;
using welveren;

namespace Lanvedor.Reports
{
    sealed class GRException : Exception
    {
        public GRException() { }

        public GRException(string message) : base(message) { }

        public GRException(string message, Exception innerException) : base(message, innerException) { }

    }

    internal class Zip4Form : DefaultForm
    {
        System.ComponentModel.IContainer? components;

        public Zip4Form() {
        }

        public Zip4Form(Zip4RequestHost host) : base(host) { }

        /// <summary>
        /// Casts the base Host to Zip4RequestHost; the cast throws if a host of another type is
        /// set.
        /// </summary>
        protected new Zip4RequestHost Host => (Zip4RequestHost)base.Host;

        /// <summary>
        /// Disposes the component container only on explicit disposal, then lets the base form
        /// release its resources.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
                components.Dispose();
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
            AutoScaleMode = AutoScaleMode.Font;
            Text = "Zip4Form";
        }
    }
}
