/*
 * Defines the request hosts registered under the "ACS" and "Default" keys, plus demo variants that
 * differ only by forcing IsDemoMode. Each host builds its own form in CreateForm. The ACS host
 * ties the count selection to a margins-of-errors switch. Every selection overload changes
 * selectedCounts under its write lock and then runs DoUpdateMarginsSelection in the same lock. It
 * then invalidates SubsetData and raises the count-selection event.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using DevExpress.XtraTreeList;
using DevExpress.XtraTreeList.Columns;
using DevExpress.XtraBars;
using DevExpress.XtraBars.Ribbon;
using DevExpress.XtraRichEdit;
using DevExpress.XtraRichEdit.Layout;
using DevExpress.XtraMap;
using DevExpress.TreeMap;

using DataContainers;
using Search;
using MiscUtils;
using Lanvedor.Reports.Core;
using welveren;

namespace Lanvedor.Reports
{
    [DefaultRequestHost("ACS")]
    internal sealed class AcsDemoRequestHost : AcsRequestHost
    {
        public AcsDemoRequestHost(string key) : base(key) { }

        public override sealed bool IsDemoMode => true;
    }

    [RequestHost("ACS")]
    internal class AcsRequestHost : DefaultRequestHost
    {
        bool _includeMargins;

        public AcsRequestHost(string key) : base(key) { }

        protected override XtraForm CreateForm()
        {
            return new AcsForm(this);
        }

        /// <summary>
        /// Setting the flag runs the margin pass right away, so toggling the form's button changes
        /// the current selection with no other call.
        /// </summary>
        internal bool IncludeMarginsOfErrors
        {
            get => _includeMargins;
            set {
                _includeMargins = value;
                UpdateMarginsSelection();
            }
        }

        void UpdateMarginsSelection()
        {
            if (DoUpdateMarginsSelection()) {
                SubsetData.Invalidate();
                FireCountSelectionChanged();
            }
        }

        /// <summary>
        /// Returns true when the number of selected ids changed. The ranges of the last CountNodes
        /// entry are always removed first, so with the switch off nothing from that entry stays
        /// selected.
        /// </summary>
        bool DoUpdateMarginsSelection()
        {
            using var w = selectedCounts.WriteLock();
            var l = selectedCounts.Count;
            selectedCounts.Remove(CountNodes[^1].ranges);
            if (IncludeMarginsOfErrors) {
                var sel = new RangeList<int>();
                foreach (var id in selectedCounts) {
                    var c = Counts[id];
                    // Two lookups in order. "XK12" first looks for "XK12M". A key such as "B01E"
                    // falls back to "B01M". A key that matches neither rule is skipped. An "XK"
                    // key with no "M" partner still gets the fallback if it ends in "E".
                    if (!c.key.StartsWith("XK") || !CountMap.TryGetValue(c.key + "M", out var m)) {
                        if (!c.key.EndsWith("E"))
                            continue;
                        if (!CountMap.TryGetValue(c.key[0..^1] + "M", out m))
                            continue;
                    }
                    sel.Add(m.id);
                }
                // The partner ids are gathered in sel and added after the loop, so the loop only
                // walks the ids that were selected before the pass.
                selectedCounts.Add(sel);
            }
            // Only sizes are compared: if 3 ids were removed and 3 partners added, this reports no
            // change.
            return (selectedCounts.Count != l);
        }

        internal override void SelectAllCounts()
        {
            // With margins off, every count node except the last is selected, so the margin pass
            // has nothing to strip.
            if (IncludeMarginsOfErrors) {
                base.SelectAllCounts();
            } else {
                var lst = new RangeList<int>();
                foreach (var cnt in CountNodes.AsSpan()[..^1])
                    lst.Add(cnt.ranges);
                SelectCounts(lst, true);
            }
        }

        internal override void SelectCounts(int first, int last, bool select)
        {
            bool e;
            using (selectedCounts.WriteLock()) {
                var l = selectedCounts.Count;
                if (select)
                    selectedCounts.Add(first, last);
                else
                    selectedCounts.Remove(first, last);
                // The margin pass runs inside the same lock, and the change test covers both the
                // user's edit and the pass.
                DoUpdateMarginsSelection();
                e = (selectedCounts.Count != l);
            }
            if (e) {
                SubsetData.Invalidate();
                FireCountSelectionChanged();
            }
        }

        /// <summary>
        /// Unlike the (first, last) overload, this one invalidates and fires even when nothing
        /// changed.
        /// </summary>
        internal override void SelectCounts(RangeList<int> ranges, bool select)
        {
            using (selectedCounts.WriteLock()) {
                if (select)
                    selectedCounts.Add(ranges);
                else
                    selectedCounts.Remove(ranges);
                DoUpdateMarginsSelection();
                SubsetData.Invalidate();
            }
            FireCountSelectionChanged();
        }

        /// <summary>
        /// silently only suppresses the event; SubsetData is still invalidated. TableSource must be
        /// set before this is called.
        /// </summary>
        internal override void SelectDefaultCounts(bool silently)
        {
            using (selectedCounts.WriteLock()) {
                selectedCounts.Clear();
                selectedCounts.Add(TableSource!.defcnt);
                DoUpdateMarginsSelection();
                SubsetData.Invalidate();
            }
            if (!silently)
                FireCountSelectionChanged();
        }

        internal override void SelectCounts(RangeList<int> ranges)
        {
            using (selectedCounts.WriteLock()) {
                selectedCounts.Clear();
                selectedCounts.Add(ranges);
                DoUpdateMarginsSelection();
                SubsetData.Invalidate();
            }
            FireCountSelectionChanged();
        }

        [DynamicLocalization(ResourceName = "Report_Subtype_ACS")]
        public override string ShortName => "ACS";
    }

    [RequestHost("Demo-Default")]
    internal sealed class DefaultDemoRequestHost : DefaultRequestHost
    {
        public DefaultDemoRequestHost(string key) : base(key) { }

        public override sealed bool IsDemoMode => true;
    }

    /// <summary>
    /// Registered both as the default host and under the "Default" key.
    /// </summary>
    [DefaultRequestHost("Default")]
    [RequestHost("Default")]
    public class DefaultRequestHost : RequestHost
    {
        public DefaultRequestHost(string key) : base(key) { }

        protected override XtraForm CreateForm()
        {
            return new DefaultForm(this);
        }

        [DynamicLocalization(ResourceName = "Report_TableSourceDefault")]
        public override string ShortName => "Default";
    }
}
