/*
 * Collects the settings for a regression model and exposes them through read-only properties once
 * the dialog closes. The target variable is picked from a tree in a popup container, and up to the
 * token editor's maximum of driver variables are picked from a second tree that serves as the
 * token editor's dropdown. The two change handlers keep the target out of the driver list, using
 * suppressEvents so that neither handler reacts to the other's change. Both handlers end by
 * re-checking whether Create is enabled. The period rows are shown only when the host has more
 * than one time-series entry.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraEditors.Popup;
using DevExpress.XtraTreeList.Columns;
using welveren.Controls;
using welveren.DataManagement;
using welveren.Model;
using Lanvedor.Reports;
using static Statistics.MultipleLinearRegression;

namespace welveren.Forms;

public partial class SetupModelForm : XtraForm {
    /// <summary>
    /// Set by the target tree's click callback and cleared whenever the popup opens, so closing the
    /// popup without clicking a node leaves the previous target in place.
    /// </summary>
    IVariable             selectedVariable;
    /// <summary>
    /// Raised while one selection handler edits the other control, so that the other handler
    /// returns at once instead of undoing the edit.
    /// </summary>
    bool                  suppressEvents;
    TreeListColumn        treeListColumn1;

    public SetupModelForm() {
        InitializeComponent();
        SetupVariablePopups();
        cbModelType.ToolTip = "<b>Model Type</b>\r\n\r\nSelect the statistical model for the analysis.\r\n    <b>Auto (Recommended)</b> will automatically test multiple models and select the best fit for your data.\r\n    You can also manually select a specific model: <b>OLS</b> is the standard for well-behaved data, while <b>LAD</b> \r\n    and <b>Huber</b> are robust alternatives that are less sensitive to outliers.";
        cbModelType.Properties.Items.AddRange(Enum.GetValues(typeof(SolverType)));
        cbModelType.SelectedIndex = 0;
        // Items are indexes into TimeSeries rather than the periods themselves, and the display
        // handlers turn them into text. With 3 periods the items are 0, 1 and 2, and both boxes
        // default to 2, the last. With no host or no series the list is empty, so each
        // SelectedIndex is set to -1.
        List<int> list = Enumerable.Range(0, RequestHost.Instance?.TimeSeries?.Length ?? 0).ToList();
        cbPeriodTV.ToolTip = "<b>Period of Target Variable</b>\r\n\r\nThis option appears only for Time Series products. It allows you to build a predictive model by setting a time lag.\r\n\r\n<b>Example:</b> To predict 2023 income based on 2022 drivers, set the 'Period of Potential Drivers' to 2022 and this period to 2023.";
        cbPeriodTV.Properties.Items.AddRange(list);
        cbPeriodTV.SelectedIndex = list.Count - 1;
        cbPeriodPD.ToolTip = "<b>Period of Potential Drivers</b>\r\n\r\nThis option appears only for Time Series products. It sets the time period for your selected 'Potential Drivers'. \r\nThis is the 'base' period that the model will use to explain or predict the outcome in the 'Period of Target Variable'.";
        cbPeriodPD.Properties.Items.AddRange(list);
        cbPeriodPD.SelectedIndex = list.Count - 1;
        // A single period leaves nothing to choose, so both rows stay hidden unless the host has
        // at least two entries.
        stackPanel3.Visible = stackPanel5.Visible = RequestHost.Instance is {
                                                                               TimeSeries.Length: > 1
                                                                           };
        // Adds MaxTokenCount placeholder tokens to the known token list without selecting them, so
        // they never appear in PotentialDrivers.
        for (int i = 0; i < tokenEdit1.Properties.MaxTokenCount; i++){
            tokenEdit1.Properties.Tokens.Add(new TokenEditToken("DUMMY_TOKEN_" + i));
        
        }
            
        // No target is set yet, so Create starts disabled.
        UpdateButtonState();
    }

    /// <summary>
    /// Restores a saved setup after the default constructor has built the form. The target is
    /// looked up by name, and each saved driver is added as a token and then selected. Period
    /// indexes are clamped to the last item: a saved PeriodPD of 5 with 3 items gives Math.Min(5,
    /// 2) = 2.
    /// </summary>
    internal SetupModelForm(RequestHost host, ModelSetupParameters setup) : this() {
        pcTargetVariable.EditValue = host.TryGetVariable(setup.TargetVariable);
        if (setup.PotentialDrivers != null){
            tokenEdit1.Properties.TokenPopulateMode = TokenEditTokenPopupateMode.Cancel;
            foreach (string potentialDriver in setup.PotentialDrivers){
                tokenEdit1.Properties.Tokens.Add(new TokenEditToken(potentialDriver));
                tokenEdit1.SelectItem(potentialDriver);
            }
        }
        cbPeriodPD.SelectedIndex = Math.Min(setup.PeriodPD, cbPeriodPD.Properties.Items.Count - 1);
        cbPeriodTV.SelectedIndex = Math.Min(setup.PeriodTV, cbPeriodTV.Properties.Items.Count - 1);
        cbModelType.EditValue    = setup.SolverType;
    }


    /// <summary>
    /// Clicking a node in the target tree stores the variable and closes the popup, and
    /// QueryResultValue then commits it. Clicking a node in the driver tree sets ResultValue to a
    /// token named after the variable's PropertyName. Each tree also receives a predicate that
    /// compares a node's variable with the current selection.
    /// </summary>
    void SetupVariablePopups() {
        var treeListContainerControl = new PopupContainerControl();
        var treeList = new DevExpress.XtraTreeList.TreeList();
        treeListContainerControl.Height = 240;
        treeListContainerControl.Controls.Add(treeList);
        Controls.Add(treeListContainerControl);
        pcTargetVariable.Properties.PopupControl                =  treeListContainerControl;
        pcTargetVariable.Popup                                  += pcTargetVariable_Popup;
        pcTargetVariable.QueryDisplayText                       += pcTargetVariable_QueryDisplayText;
        pcTargetVariable.QueryResultValue                       += pcTargetVariable_QueryResultValue;
        pcTargetVariable.ToolTip = "<b>Target Variable</b>\r\n\r\nThis is the primary outcome variable you want to understand or predict. The analysis will identify \r\nwhich of the 'Potential Drivers' have the strongest statistical influence on this variable.";
        var ptc = new PopupTreeControl { Visible = false };
        Controls.Add(ptc);
        tokenEdit1.Properties.CustomDropDownControl = ptc;
        // Turning off the text box means drivers can be added only through the tree popup, not by
        // typing.
        tokenEdit1.MaskBox.Enabled = false;
        PopupVariableTreeHelper.SetupTreeList(ptc.TreeList, v
        =>{
            ptc.ResultValue = new TokenEditToken(v.PropertyName);
            tokenEdit1.ClosePopup();
        }, v => tokenEdit1.SelectedItems.Select(t =>t.Value).Contains(v.PropertyName), false);
        PopupVariableTreeHelper.AddRootNodes(ptc.TreeList);
        PopupVariableTreeHelper.SetupTreeList(treeList, v
         =>{
            selectedVariable = v;
            pcTargetVariable.ClosePopup();
        }, v=>pcTargetVariable.EditValue == v, false);
        PopupVariableTreeHelper.AddRootNodes(treeList);
    }

    void pcTargetVariable_Popup(object sender, EventArgs e) {
        selectedVariable = null;
    }

    /// <summary>
    /// When no node was clicked during this popup session, e.Value is left unchanged and the old
    /// target remains.
    /// </summary>
    void pcTargetVariable_QueryResultValue(object sender, QueryResultValueEventArgs e) {
        if (selectedVariable != null) e.Value = selectedVariable;
    }

    void pcTargetVariable_QueryDisplayText(object sender, QueryDisplayTextEventArgs e) {
        if (e.EditValue is LibraryVariable lv)
            e.DisplayText = lv.PropertyName + ": " + lv.Name;
        else if (e.EditValue is CalculatedVariable cv)
            e.DisplayText = cv.PropertyName + ": " + cv.Expression;
    }

   
    /// <summary>
    /// Over a token whose value is a string, shows that variable's tooltip plus a hint about
    /// removing it, or nothing if the host doesn't know the name. Anywhere else on the editor,
    /// shows general guidance about choosing drivers.
    /// </summary>
    void toolTipController1_GetActiveObjectInfo(object sender, DevExpress.Utils.ToolTipControllerGetActiveObjectInfoEventArgs e) {
        
        if (e.SelectedControl is TokenEdit te){
            string varName = te.CalcHitInfo(e.ControlMousePosition).Token?.Value as string;
            if (varName != null){
                var v = RequestHost.Instance?.GetVariable(varName);
                if (v != null)
                    e.Info = new DevExpress.Utils.ToolTipControlInfo(
                        varName, v.ToolTip + "\r\n\r\nClick the 'x' on the token to remove this variable from the analysis.");
            } else 
                e.Info = new DevExpress.Utils.ToolTipControlInfo(
                    te, "<b>Potential Drivers.</b>\r\n\r\nClick to open the variable selector. Choose the numeric variables that you believe influence your target variable.\r\n\r\n<b>Pro Tip: Quality Over Quantity</b>\r\nFor the most meaningful results, focus on a handful of key variables (typically 3 to 7). Including too many variables \r\ncan make it harder to find meaningful relationships as the core signals get drowned out by statistical noise.");
        }
    }

    void OnModelTypeCustomDisplayText(object sender, CustomDisplayTextEventArgs e) {
        e.DisplayText = GetDisplayName(e.Value);
    }

    void OnModelTypeCustomItemDisplayText(object sender, CustomItemDisplayTextEventArgs e) {
        e.DisplayText = GetDisplayName(e.Value);
    }

    /// <summary>
    /// Maps each listed SolverType to its label. Any other value, or any non-SolverType value,
    /// gives null.
    /// </summary>
    static string GetDisplayName(object val) {
        return val is SolverType st
            ? st switch {
                  SolverType.Auto  => "Auto (Recommended)",
                  SolverType.OLS   => "Linear Regression (OLS)",
                  SolverType.LAD   => "Robust Regression (LAD)",
                  SolverType.Huber => "Robust Regression (Huber)",
                  _                => null
              }
            : null;
    }

    /// <summary>
    /// Needs a target and at least two drivers. The selection handlers keep the target out of the
    /// drivers, so the drivers counted here never include it.
    /// </summary>
    void UpdateButtonState() {
        btnCreate.Enabled = this.TargetVariable != null && this.PotentialDrivers.Count > 1;
    }

    /// <summary>
    /// The item value is an int index, so the display text is the TimeSeries entry at that index.
    /// It is null when there is no host or no series.
    /// </summary>
    void OnPeriodCustomDisplayText(object sender, CustomDisplayTextEventArgs e) {
        e.DisplayText = e.Value is int i ? RequestHost.Instance?.TimeSeries?[i] : null;
    }

    void OnPeriodCustomItemDisplayText(object sender, CustomItemDisplayTextEventArgs e) {
        e.DisplayText = e.Value is int i ? RequestHost.Instance?.TimeSeries?[i] : null;
    }

    /// <summary>
    /// If the new target is currently selected as a driver, makes sure a token for it exists and
    /// then deselects it. suppressEvents stops SelectedItemsChanged from reacting by clearing the
    /// target again, so this method updates the button state itself.
    /// </summary>
    void pcTargetVariable_EditValueChanged(object sender, EventArgs e) {
        if (suppressEvents) return;

        string newTarget = (pcTargetVariable.EditValue as IVariable)?.PropertyName;
        if (newTarget != null){
            bool isCurrentlyADriver = tokenEdit1.SelectedItems.Select(t => t.Value).Contains(newTarget);
            if (isCurrentlyADriver){
                suppressEvents = true;
                try{
                    var token = new TokenEditToken(newTarget);
                    if (!tokenEdit1.Properties.Tokens.Contains(token))
                        tokenEdit1.Properties.Tokens.Add(token);
                    tokenEdit1.RemoveItem(newTarget);
                } finally{
                    suppressEvents = false;
                }
            }
        }
        UpdateButtonState();
    }

    /// <summary>
    /// If the drivers now include the current target, the target is cleared. A null target matches
    /// only a token whose value is null.
    /// </summary>
    void tokenEdit1_Properties_SelectedItemsChanged(object sender, ListChangedEventArgs e) {
        if (suppressEvents) return;

        string target = (pcTargetVariable.EditValue as IVariable)?.PropertyName;
        if (tokenEdit1.SelectedItems.Select(t => t.Value).Contains(target)){
            suppressEvents = true;
            pcTargetVariable.EditValue = null;
            suppressEvents = false;
        }
        UpdateButtonState();
    }

    public string TargetVariable => (pcTargetVariable.EditValue as IVariable)?.PropertyName;

    /// <summary>
    /// Builds a new list on every call. Each token value is cast to string.
    /// </summary>
    public IReadOnlyList<string> PotentialDrivers =>
        tokenEdit1.SelectedItems.Select(t => (string)t.Value).ToList();

    /// <summary>
    /// Both periods are returned as indexes into TimeSeries, or -1 when nothing is selected.
    /// </summary>
    public int TargetVariablePeriod   => cbPeriodTV.SelectedIndex;
    public int PotentialDriversPeriod => cbPeriodPD.SelectedIndex;

    public SolverType ModelType => (SolverType)cbModelType.EditValue;
}
