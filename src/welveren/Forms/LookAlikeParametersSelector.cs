/*
 * Collects the parameters for a look-alike analysis: a source geography chosen from the currently
 * selected geographies, a set of variables picked from a popup tree into a token editor, and a
 * result count. The constructor finds the geography level for the current summary level, takes a
 * snapshot of the selected geography ids and binds a list of their display names to the lookup, so
 * lookup positions match positions in that snapshot. UpdateButtonState runs at construction and on
 * every token change, and gates the Find button. The caller reads GetParameters after the dialog
 * closes, which relies on a geography being chosen.
 */
using DevExpress.XtraEditors;
using welveren.Controls;
using System;
using System.Collections.Generic;
using System.Linq;
using DevExpress.Utils;
using welveren.DataManagement;
using Lanvedor.Reports;
using Lanvedor.Reports.Core;
using Search;
using Utils.Hierarchy;

namespace welveren.Forms;

public partial class LookAlikeParametersSelector : XtraForm
{
    /// <summary>
    /// Snapshot of selected geography ids taken at construction; the lookup's ItemIndex is a
    /// position in this list, and GetParameters returns the same list.
    /// </summary>
    private readonly IReadOnlyList<int> selectedGeographies;


    /// <summary>
    /// Builds only the designer layout; no data source is bound and selectedGeographies stays null.
    /// </summary>
    public LookAlikeParametersSelector()
    {
        InitializeComponent();
    }


    public LookAlikeParametersSelector(int geo, IEnumerable<IVariable> variables)
    {
        InitializeComponent();

        var sliId = RequestHost.Instance.GetSummaryLevelInformation().id;
        var dataset = RequestHost.Instance.GetDataset();

        // First throws if no hierarchy node matches the current summary level id.
        var hierarchy = dataset.summaryLevelHierarchies.fullView
                               .Flatten(n => n.subnodes)
                               .First(item => item.summaryLevelId == sliId)
                               .hierarchy;

        // The last entry of the matched hierarchy sets the level whose area list and display
        // format are used for names.
        var geoHierarchy = hierarchy.Last();
        var geoEntities  = RequestHost.Instance.GetAreaList(geoHierarchy);
        // Uses the level's own display format when one is configured, otherwise the dataset
        // default.
        var dw = dataset.displayOptions.geoDisplay.TryGetValue(geoHierarchy, out var displayWay)
                     ? displayWay
                     : dataset.displayOptions.defaultGeoDisplay;

        selectedGeographies = RequestHost.Instance.CopySelectedGeographies();
        leGeographies.Properties.DataSource = new GeographyDataSource(selectedGeographies, geoEntities, dw);
        leGeographies.Properties.ForceInitialize();

        // The subtraction comparer orders ids ascending, so the snapshot must be sorted for the
        // search to find geo. A negative result leaves no item selected, and UpdateButtonState
        // then keeps Find disabled.
        var ind = selectedGeographies.BinarySearch(geo, (a, b) => a - b, false);
        leGeographies.ItemIndex = ind;

        leGeographies.ToolTip = "<b>Source Geography</b>\r\n\r\n" +
                                "This is the reference geography for the analysis. \r\n" +
                                "The application will find other geographies that are demographically most similar to this one.";

        seResults.ToolTip =
            "<b>Number of Results to Find</b>\r\n\r\n" +
            "Specify the number of \"look-alike\" geographies you want the analysis to return. \r\n" +
            "The final selection will include this number of results plus the source geography itself.";

        // 2) variables
        var popup = new PopupTreeControl() { Visible = false };
        Controls.Add(popup);
        teVariables.Properties.CustomDropDownControl = popup;
        // Typing into the token editor is switched off, leaving the popup tree as the way to add
        // tokens.
        teVariables.MaskBox.Enabled                  = false;

        // The first callback handles a picked variable; the second tells the tree which variables
        // already have a token, matched by reference.
        PopupVariableTreeHelper.SetupTreeList(popup.TreeList, 
                                              v =>
                                                  {
                                                      if (IsVariableAlreadySelected(v))
                                                          // The IsVariableSelected function prevents the control
                                                          // from closing by clicking on an already selected variable
                                                          // so we don't need to do anything here besides returning
                                                          return;

                                                      // Setting ResultValue before ClosePopup is what adds
                                                      // the token, labelled with the variable's
                                                      // PropertyName.
                                                      popup.ResultValue = new TokenEditToken(v.PropertyName, v);
                                                      teVariables.ClosePopup();
                                                  },
                                              v => teVariables.SelectedItems.Any(t => t.Value == v));

        PopupVariableTreeHelper.AddRootNodes(popup.TreeList);

        UpdateButtonState();
    }


    private bool IsVariableAlreadySelected(IVariable v)
    {
        // Matches by PropertyName, so a different instance of the same variable still counts as
        // selected; null token values never match.
        return teVariables.SelectedItems.Select(t => (IVariable)t.Value)
                          .Any(v1 => v1?.PropertyName == v.PropertyName);
    }


    private void UpdateButtonState()
    {
        // With values 10 and a chosen geography, two tokens enable Find and one disables it. This
        // reruns only from the constructor and on token changes, not when the spin value or
        // geography changes.
        btnFind.Enabled =
            teVariables.SelectedItems.Count() >= 2 &&
            seResults.Value > 0 &&
            leGeographies.ItemIndex >= 0;
    }


    public (IReadOnlyList<int> selectedGeographies, 
            int               targetGeography, 
            IReadOnlyList<IVariable> variables, 
            int               geographiesBack) GetParameters()
    {
        // ItemIndex must be non-negative here; variables come back in token order and the count is
        // truncated to int.
        return (
            selectedGeographies,
            selectedGeographies[leGeographies.ItemIndex],
            teVariables.SelectedItems.Select(t => (IVariable)t.Value)
                       .ToList(),
            (int)seResults.Value
        );
    }


    private void toolTipController1_GetActiveObjectInfo(object sender, ToolTipControllerGetActiveObjectInfoEventArgs e)
    {
        if (e.SelectedControl is TokenEdit te)
        {
            // Hit info reports which token, if any, lies under the mouse.
            var hi = te.CalcHitInfo(e.ControlMousePosition);

            // We're clicking over a token
            if (hi.Token?.Value is IVariable variable)
            {
                // The variable is the tooltip's object, so moving between tokens produces a new
                // tooltip.
                e.Info = new ToolTipControlInfo(variable, 
                                                variable.ToolTip + "\r\n\r\n" +
                                                "Click the 'x' on the token to remove this variable from the analysis.");
            }
            else
            {
                e.Info = new ToolTipControlInfo(te, 
                                                "<b>Based on Variables</b>\r\n\r\n" +
                                                "Click to open the variable selector. Choose the numeric variables that will be used to measure the demographic similarity between geographies.\r\n\r\n" +
                                                "<b>Pro Tip: Quality Over Quantity</b>\r\n" +
                                                "For the most meaningful results, focus on a handful of key variables (typically 3 to 7) that you believe truly define similarity. When too many variables \r\n" +
                                                "are included, the analysis can lose focus. Meaningful differences in your key characteristics can be drowned out by statistical noise from less important \r\n" +
                                                "variables, making all geographies appear equally dissimilar.\r\n");
            }
        }
    }

    private void teVariables_SelectedItemsChanged(object sender, System.ComponentModel.ListChangedEventArgs e)
    {
        UpdateButtonState();
    }

    #region Inner classes

    /// <summary>
    /// Read-only list of display names: position i names the geography whose id is selectedGeos[i],
    /// used as an index into allGeos. For example, selectedGeos [4, 17] gives Count 2 and this[1]
    /// is the name of allGeos[17].
    /// </summary>
    private sealed class GeographyDataSource : IReadOnlyList<string>
    {
        private IReadOnlyList<GeographyHierarchyNodeInfo> allGeos;
        private IReadOnlyList<int>                        selectedGeos;
        private EntityDisplayWay                          dw;


        public GeographyDataSource(IReadOnlyList<int> selectedGeos, 
                                   IReadOnlyList<GeographyHierarchyNodeInfo> allGeos,
                                   EntityDisplayWay dw)
        {
            this.selectedGeos = selectedGeos;
            this.allGeos = allGeos ?? throw new ArgumentNullException(nameof(allGeos));
            this.dw      = dw;
        }


        public string this[int index] => GeoPane.GetEntityDisplayName(allGeos[selectedGeos[index]], dw);

        public int Count => selectedGeos.Count;

        /// <summary>
        /// Names are built on demand through the indexer, one per position.
        /// </summary>
        public IEnumerator<string> GetEnumerator()
        {
            foreach (var k in Enumerable.Range(0, Count))
            {
                yield return this[k];
            }
        }


        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }

    #endregion

}
