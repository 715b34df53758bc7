/*
 * A toolbar pane that lets the user set up a regression model, builds it through a global
 * background task on the host's task manager, shows the result in the report control, and can turn
 * the fitted model into calculated columns in the host's table. Task events are posted to the UI
 * thread and filtered to CreateModelTask by type id. Every path that drops a model (table change,
 * task start, failure, cancellation, clear) nulls _model, clears the report and calls
 * updateButtons, so button state always follows _model. The expression builders assume the caller
 * has already checked _model and its coefficients.
 */
using System.ComponentModel;
using System.Globalization;
using System.Windows.Forms;
using BackgroundTasks;
using BackgroundTasks.Abstractions;
using BackgroundTasks.Events;
using BackgroundTasks.Exceptions;
using BackgroundTasks.Models;
using DevExpress.Utils.Extensions;
using DevExpress.XtraEditors;
using welveren.Forms;
using welveren.Model;
using welveren.Tasks;
using Lanvedor.Reports;
using Statistics;

namespace welveren.Controls;

public class KeyDriversPane : XtraUserControl
{
    private RequestHost? host;

    /// <summary>
    /// Holds the finished task result (setup parameters, an int handed to the report, the fitted
    /// regression); null whenever no completed model is shown.
    /// </summary>
    private (ModelSetupParameters, int, MultipleLinearRegression)? _model;

    private IContainer components;

    private DevExpress.XtraEditors.Repository.RepositoryItemComboBox repositoryItemComboBox1;

    private DevExpress.XtraEditors.Repository.RepositoryItemTokenEdit repositoryItemTokenEdit1;

    private DevExpress.XtraBars.Bar bar1;

    private DevExpress.XtraBars.BarDockControl barDockControlTop;

    private DevExpress.XtraBars.BarManager barManager1;

    private DevExpress.XtraBars.BarDockControl barDockControlBottom;

    private DevExpress.XtraBars.BarDockControl barDockControlLeft;

    private DevExpress.XtraBars.BarDockControl barDockControlRight;

    private ModelReportControl modelReportControl1;

    private DevExpress.XtraBars.BarButtonItem btnSetupModel;

    private DevExpress.XtraBars.BarButtonItem btnClearModel;

    private DevExpress.XtraBars.BarButtonItem btnAddColumns;

    private DevExpress.XtraBars.PopupMenu popupMenu1;

    private DevExpress.XtraBars.BarButtonItem btnAddPredictionColumn;

    private DevExpress.XtraBars.BarButtonItem btnAddResidualsColumn;

    private DevExpress.XtraBars.BarButtonItem btnAddStdResidualsColumn;

    private DevExpress.XtraBars.BarButtonItem btnAddAllColumns;
    
    public KeyDriversPane()
    {
        InitializeComponent();
        
        // _model starts null, so Clear and Add Columns begin disabled.
        updateButtons();
    }

    internal RequestHost? Host
    {
        get => host;
        set
        {
            host = value;

            if (host != null)
            {
                // Handlers are re-posted with SafeBeginInvoke so the controls are only touched on
                // this control's thread.
                host.TaskManager.TaskStarted += (s, e) => this.SafeBeginInvoke(_ => OnTaskStarted(s, e));
                host.TaskManager.TaskCancellationRequested += (s, e) => this.SafeBeginInvoke(_ => OnTaskCancellationRequested(s, e));
                host.TaskManager.TaskCompleted += (s, e) => this.SafeBeginInvoke(_ => OnTaskCompleted(s, e));
                host.TaskManager.TaskFailed += (s, e) => this.SafeBeginInvoke(_ => OnTaskFailed(s, e));
                
                host.TableSourceChanged += OnTableSourceChanged;
            }
        }
    }

    private void OnTableSourceChanged(object? sender, RequestHost.TableSourceChangedEventArgs e)
    {
        // A model fitted on the previous table source no longer applies, so it is dropped.
        _model = null;
        
        modelReportControl1.ClearModel();
        
        updateButtons();
    }

    private void OnTaskFailed(object? sender, TaskFailedEventArgs e)
    {
        // Events from other task types pass through untouched.
        if (e.Metadata.TypeId != CreateModelTask.TYPE_GUID)
            return;
        
        _model = null;
        
        modelReportControl1.ClearModel();
        
        updateButtons();
    }

    private void OnTaskCompleted(object? sender, TaskCompletedEventArgs e)
    {
        if (e.Metadata.TypeId != CreateModelTask.TYPE_GUID)
            return;

        // The task result must be boxed as exactly this tuple type for the unboxing cast to
        // succeed.
        _model = ((ModelSetupParameters, int, MultipleLinearRegression)?)e.Metadata.Result;

        modelReportControl1.SetModel(_model!.Value.Item1.TargetVariable, _model.Value.Item1.PotentialDrivers, _model.Value.Item2, _model.Value.Item3);
        
        updateButtons();
    }

    private void OnTaskCancellationRequested(object? sender, TaskCancellationRequestedEventArgs e)
    {
        if (e.Metadata.TypeId != CreateModelTask.TYPE_GUID)
            return;
        
        _model = null;
        
        modelReportControl1.ClearModel();
        
        updateButtons();
    }

    private void OnTaskStarted(object? sender, TaskStartedEventArgs e)
    {
        if (e.Metadata.TypeId != CreateModelTask.TYPE_GUID)
            return;
        
        _model = null;
        
        modelReportControl1.ClearModel();
        // Status is set after ClearModel so the report shows the creating state instead of an
        // empty one.
        modelReportControl1.Status = ModelReportControl.ModelStatus.Creating;
        
        updateButtons();
    }

    private void OnSetupModel(object? sender, DevExpress.XtraBars.ItemClickEventArgs e)
    {
        if (host == null)
            return;
        
        try
        {
            // With an existing model the form opens pre-filled with its parameters. In the RunTask
            // call below, a negative period from the form falls back to host.SelectedTimeSeries.
            var form = _model != null ? new SetupModelForm(host, _model.Value.Item1) : new SetupModelForm();
            
            // Show the form as a modal dialog
            if (form.ShowDialog(RequestHost.Instance?.Form) == DialogResult.OK && form.TargetVariable != null)
            {
                // Start the model creation background task
                host.TaskManager.RunTask(new CreateModelTask(host, new ModelSetupParameters(form.TargetVariable, form.PotentialDrivers, form.ModelType, form.TargetVariablePeriod < 0 ? host.SelectedTimeSeries : form.TargetVariablePeriod, form.PotentialDriversPeriod < 0 ? host.SelectedTimeSeries : form.PotentialDriversPeriod), host.CopySelectedGeographies()), new TaskRunOptions
                {
                    IsGlobal = true
                });
            }        
        }
        catch(GlobalTaskConflictException ex)
        {
            // The task runs with IsGlobal set, so a conflicting global task makes RunTask throw;
            // the host is notified and no model task is started.
            host.FireBackgroundTaskConflict();
        }
    }

    private void OnClearModel(object? sender, DevExpress.XtraBars.ItemClickEventArgs e)
    {
        // Cancels any model task first, then clears state directly, so the pane resets even with
        // no host or no running task.
        Host?.TaskManager.CancelAll(CreateModelTask.TYPE_GUID);

        _model = null;

        modelReportControl1.ClearModel();
        
        updateButtons();
    }

    private void updateButtons()
    {
        // Setup Model stays enabled at all times; only Clear and the Add Columns dropdown depend
        // on a model.
        btnClearModel.Enabled = btnAddColumns.Enabled = _model != null;
    }

    private void OnAddPredictionColumn(object? sender, DevExpress.XtraBars.ItemClickEventArgs e)
    {
        // Each add handler repeats this guard because the expression builders dereference _model
        // and Coefficients with null-forgiving operators.
        if (host == null || !_model.HasValue || _model.Value.Item3.Coefficients == null)
            return;

        host.AddCalculatedVariable(GetPredictionExpr(), host.GetUniqueVariableName("PRD"));
    }

    private void OnAddResidualsColumn(object? sender, DevExpress.XtraBars.ItemClickEventArgs e)
    {
        if (host == null || !_model.HasValue || _model.Value.Item3.Coefficients == null)
            return;
        
        host.AddCalculatedVariable(GetResidualsExpr(), host.GetUniqueVariableName("RSD"));
    }

    private void OnAddStdResidualsColumn(object? sender, DevExpress.XtraBars.ItemClickEventArgs e)
    {
        if (host == null || !_model.HasValue || _model.Value.Item3.Coefficients == null)
            return;
        
        host.AddCalculatedVariable(GetStdResidualsExpr(), host.GetUniqueVariableName("STDR"));
    }

    private void OnAddAllColumns(object? sender, DevExpress.XtraBars.ItemClickEventArgs e)
    {
        if (host == null || !_model.HasValue || _model.Value.Item3.Coefficients == null)
            return;
        
        // Each column gets its own unique name; the residual expressions embed the prediction text
        // rather than referring to the PRD column.
        host.AddCalculatedVariable(GetPredictionExpr(), host.GetUniqueVariableName("PRD"));
        host.AddCalculatedVariable(GetResidualsExpr(), host.GetUniqueVariableName("RSD"));
        host.AddCalculatedVariable(GetStdResidualsExpr(), host.GetUniqueVariableName("STDR"));
    }

    /// <summary>
    /// Pairs each weight with the driver at the same index, formats it invariantly to two decimals,
    /// appends Coefficients[0] as the intercept and joins with " + ". With drivers A, B, weights
    /// 1.234 and -0.5 and intercept -3 this gives "[A] * 1.23 + [B] * -0.50 + -3.00", and the
    /// Replace turns the last part into " - 3.00"; negative weights keep their "* -" form.
    /// </summary>
    private string GetPredictionExpr()
        => string.Join(" + ", _model!.Value.Item3.Weights.Select((coef, n) => FormattableString.Invariant($"[{_model!.Value.Item1.PotentialDrivers[n]}] * {coef:F2}"))
            .Append(_model.Value.Item3.Coefficients![0].ToString("F2", CultureInfo.InvariantCulture)))
            .Replace(" + -", " - ");

    /// <summary>
    /// The prediction is wrapped in parentheses so its intercept sign is not flipped by the
    /// subtraction.
    /// </summary>
    private string GetResidualsExpr()
        => $"[{_model!.Value.Item1.TargetVariable}] - ({GetPredictionExpr()})";

    /// <summary>
    /// This divides by the standard deviation of the residuals, as evaluated by the host's
    /// StDev function.
    /// </summary>
    private string GetStdResidualsExpr()
        => $"({GetResidualsExpr()}) / StDev({GetResidualsExpr()})";

    /// <summary>
    /// Clean up any resources being used.
    /// </summary>
    /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
    protected override void Dispose(bool disposing)
    {
        // components owns popupMenu1 and barManager1, which were constructed with it.
        if (disposing && (components != null))
        {
            components.Dispose();
        }
        base.Dispose(disposing);
    }

    /// <summary>
    /// Builds a top toolbar with Setup, Clear and an Add Columns dropdown whose popup holds the
    /// three column items plus All in a separate group; the report control fills the remaining
    /// area.
    /// </summary>
    private void InitializeComponent()
    {
        components = new Container();
        ComponentResourceManager resources = new ComponentResourceManager(typeof(KeyDriversPane));
        repositoryItemComboBox1 = new DevExpress.XtraEditors.Repository.RepositoryItemComboBox();
        repositoryItemTokenEdit1 = new DevExpress.XtraEditors.Repository.RepositoryItemTokenEdit();
        bar1 = new DevExpress.XtraBars.Bar();
        btnSetupModel = new DevExpress.XtraBars.BarButtonItem();
        btnClearModel = new DevExpress.XtraBars.BarButtonItem();
        btnAddColumns = new DevExpress.XtraBars.BarButtonItem();
        popupMenu1 = new DevExpress.XtraBars.PopupMenu(components);
        btnAddPredictionColumn = new DevExpress.XtraBars.BarButtonItem();
        btnAddResidualsColumn = new DevExpress.XtraBars.BarButtonItem();
        btnAddStdResidualsColumn = new DevExpress.XtraBars.BarButtonItem();
        btnAddAllColumns = new DevExpress.XtraBars.BarButtonItem();
        barManager1 = new DevExpress.XtraBars.BarManager(components);
        barDockControlTop = new DevExpress.XtraBars.BarDockControl();
        barDockControlBottom = new DevExpress.XtraBars.BarDockControl();
        barDockControlLeft = new DevExpress.XtraBars.BarDockControl();
        barDockControlRight = new DevExpress.XtraBars.BarDockControl();
        modelReportControl1 = new welveren.Controls.ModelReportControl();
        ((System.ComponentModel.ISupportInitialize)repositoryItemComboBox1).BeginInit();
        ((System.ComponentModel.ISupportInitialize)repositoryItemTokenEdit1).BeginInit();
        ((System.ComponentModel.ISupportInitialize)popupMenu1).BeginInit();
        ((System.ComponentModel.ISupportInitialize)barManager1).BeginInit();
        base.SuspendLayout();
        // repositoryItemComboBox1
        repositoryItemComboBox1.AutoHeight = false;
        repositoryItemComboBox1.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[1]
        {
            new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)
        });
        repositoryItemComboBox1.Name = "repositoryItemComboBox1";
        // repositoryItemTokenEdit1
        repositoryItemTokenEdit1.CheckMode = DevExpress.XtraEditors.TokenEditCheckMode.Multiple;
        repositoryItemTokenEdit1.EditMode = DevExpress.XtraEditors.TokenEditMode.Manual;
        repositoryItemTokenEdit1.Name = "repositoryItemTokenEdit1";
        // bar1
        bar1.BarName = "Tools";
        bar1.CanDockStyle = DevExpress.XtraBars.BarCanDockStyle.Top;
        bar1.DockCol = 0;
        bar1.DockRow = 0;
        bar1.DockStyle = DevExpress.XtraBars.BarDockStyle.Top;
        bar1.LinksPersistInfo.AddRange(new DevExpress.XtraBars.LinkPersistInfo[3]
        {
            new DevExpress.XtraBars.LinkPersistInfo(btnSetupModel),
            new DevExpress.XtraBars.LinkPersistInfo(btnClearModel),
            new DevExpress.XtraBars.LinkPersistInfo(btnAddColumns, true)
        });
        bar1.OptionsBar.AllowQuickCustomization = false;
        bar1.OptionsBar.DisableClose = true;
        bar1.OptionsBar.DisableCustomization = true;
        bar1.OptionsBar.DrawDragBorder = false;
        bar1.OptionsBar.UseWholeRow = true;
        bar1.Text = "Tools";
        // btnSetupModel
        btnSetupModel.Caption = "Setup Model";
        btnSetupModel.Hint = "Open the model setup window to create a new analysis or edit the current one. Here you will select your target variable, potential drivers, and the model type.";
        btnSetupModel.Id = 3;
        btnSetupModel.ImageOptions.SvgImage = ((DevExpress.Utils.Svg.SvgImage)resources.GetObject("btnSetupModel.ImageOptions.SvgImage"));
        btnSetupModel.Name = "btnSetupModel";
        btnSetupModel.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(OnSetupModel);
        // btnClearModel
        btnClearModel.Caption = "Clear Model";
        btnClearModel.Hint = "Clears the current model and resets the panel. This removes the report and allows you to create a new analysis from scratch.";
        btnClearModel.Id = 4;
        btnClearModel.ImageOptions.SvgImage = ((DevExpress.Utils.Svg.SvgImage)resources.GetObject("btnClearModel.ImageOptions.SvgImage"));
        btnClearModel.Name = "btnClearModel";
        btnClearModel.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(OnClearModel);
        // btnAddColumns
        btnAddColumns.ActAsDropDown = true;
        btnAddColumns.ButtonStyle = DevExpress.XtraBars.BarButtonStyle.DropDown;
        btnAddColumns.Caption = "Add Columns";
        btnAddColumns.DropDownControl = popupMenu1;
        btnAddColumns.Hint = "Generate new columns in the Data table based on the results of your current model. Click the dropdown arrow to choose which type of column to add.";
        btnAddColumns.Id = 5;
        btnAddColumns.ImageOptions.SvgImage = ((DevExpress.Utils.Svg.SvgImage)resources.GetObject("btnAddColumns.ImageOptions.SvgImage"));
        btnAddColumns.Name = "btnAddColumns";
        // popupMenu1
        popupMenu1.LinksPersistInfo.AddRange(new DevExpress.XtraBars.LinkPersistInfo[4]
        {
            new DevExpress.XtraBars.LinkPersistInfo(btnAddPredictionColumn),
            new DevExpress.XtraBars.LinkPersistInfo(btnAddResidualsColumn),
            new DevExpress.XtraBars.LinkPersistInfo(btnAddStdResidualsColumn),
            new DevExpress.XtraBars.LinkPersistInfo(btnAddAllColumns, true)
        });
        popupMenu1.Manager = barManager1;
        popupMenu1.Name = "popupMenu1";
        // btnAddPredictionColumn
        btnAddPredictionColumn.Caption = "Prediction Column";
        btnAddPredictionColumn.Hint = "Adds a new column containing the predicted values for your target variable, as calculated by the model for each geography.";
        btnAddPredictionColumn.Id = 6;
        btnAddPredictionColumn.ImageOptions.SvgImage = ((DevExpress.Utils.Svg.SvgImage)resources.GetObject("btnAddPredictionColumn.ImageOptions.SvgImage"));
        btnAddPredictionColumn.Name = "btnAddPredictionColumn";
        btnAddPredictionColumn.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(OnAddPredictionColumn);
        // btnAddResidualsColumn
        btnAddResidualsColumn.Caption = "Residuals (Actual - Predicted)";
        btnAddResidualsColumn.Hint = "Adds a new column containing the residuals (the difference between the actual and predicted values). This shows the absolute error of the model for each geography.";
        btnAddResidualsColumn.Id = 7;
        btnAddResidualsColumn.ImageOptions.SvgImage = ((DevExpress.Utils.Svg.SvgImage)resources.GetObject("btnAddResidualsColumn.ImageOptions.SvgImage"));
        btnAddResidualsColumn.Name = "btnAddResidualsColumn";
        btnAddResidualsColumn.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(OnAddResidualsColumn);
        // btnAddStdResidualsColumn
        btnAddStdResidualsColumn.Caption = "Standardized Residuals";
        btnAddStdResidualsColumn.Hint = resources.GetString("btnAddStdResidualsColumn.Hint");
        btnAddStdResidualsColumn.Id = 8;
        btnAddStdResidualsColumn.ImageOptions.SvgImage = ((DevExpress.Utils.Svg.SvgImage)resources.GetObject("btnAddStdResidualsColumn.ImageOptions.SvgImage"));
        btnAddStdResidualsColumn.Name = "btnAddStdResidualsColumn";
        btnAddStdResidualsColumn.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(OnAddStdResidualsColumn);
        // btnAddAllColumns
        btnAddAllColumns.Caption = "All";
        btnAddAllColumns.Hint = "Adds all three of the above columns (Prediction, Residuals, and Standardized Residuals) to the Data table at once.";
        btnAddAllColumns.Id = 12;
        btnAddAllColumns.Name = "btnAddAllColumns";
        btnAddAllColumns.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(OnAddAllColumns);
        // barManager1
        barManager1.Bars.AddRange(new DevExpress.XtraBars.Bar[1] { bar1 });
        barManager1.DockControls.Add(barDockControlTop);
        barManager1.DockControls.Add(barDockControlBottom);
        barManager1.DockControls.Add(barDockControlLeft);
        barManager1.DockControls.Add(barDockControlRight);
        barManager1.Form = this;
        barManager1.Items.AddRange(
            [btnSetupModel, btnClearModel, btnAddColumns, btnAddPredictionColumn, btnAddResidualsColumn, btnAddStdResidualsColumn, btnAddAllColumns]);
        barManager1.MaxItemId = 24;
        barManager1.RepositoryItems.AddRange(new DevExpress.XtraEditors.Repository.RepositoryItem[2] { repositoryItemComboBox1, repositoryItemTokenEdit1 });
        barManager1.ShowScreenTipsInMenus = true;
        // barDockControlTop
        barDockControlTop.CausesValidation = false;
        barDockControlTop.Dock = System.Windows.Forms.DockStyle.Top;
        barDockControlTop.Location = new System.Drawing.Point(0, 0);
        barDockControlTop.Manager = barManager1;
        barDockControlTop.Size = new System.Drawing.Size(526, 24);
        // barDockControlBottom
        barDockControlBottom.CausesValidation = false;
        barDockControlBottom.Dock = System.Windows.Forms.DockStyle.Bottom;
        barDockControlBottom.Location = new System.Drawing.Point(0, 397);
        barDockControlBottom.Manager = barManager1;
        barDockControlBottom.Size = new System.Drawing.Size(526, 0);
        // barDockControlLeft
        barDockControlLeft.CausesValidation = false;
        barDockControlLeft.Dock = System.Windows.Forms.DockStyle.Left;
        barDockControlLeft.Location = new System.Drawing.Point(0, 24);
        barDockControlLeft.Manager = barManager1;
        barDockControlLeft.Size = new System.Drawing.Size(0, 373);
        // barDockControlRight
        barDockControlRight.CausesValidation = false;
        barDockControlRight.Dock = System.Windows.Forms.DockStyle.Right;
        barDockControlRight.Location = new System.Drawing.Point(526, 24);
        barDockControlRight.Manager = barManager1;
        barDockControlRight.Size = new System.Drawing.Size(0, 373);
        // modelReportControl1
        modelReportControl1.Appearance.BackColor = System.Drawing.Color.FromArgb(255, 255, 255);
        modelReportControl1.Appearance.Options.UseBackColor = true;
        modelReportControl1.Dock = System.Windows.Forms.DockStyle.Fill;
        modelReportControl1.Location = new System.Drawing.Point(0, 24);
        modelReportControl1.Name = "modelReportControl1";
        modelReportControl1.Size = new System.Drawing.Size(526, 373);
        modelReportControl1.Status = welveren.Controls.ModelReportControl.ModelStatus.None;
        modelReportControl1.TabIndex = 4;
        // KeyDriversPane
        base.AutoScaleDimensions = new System.Drawing.SizeF(6f, 13f);
        base.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
        base.Controls.Add(modelReportControl1);
        base.Controls.Add(barDockControlLeft);
        base.Controls.Add(barDockControlRight);
        base.Controls.Add(barDockControlBottom);
        base.Controls.Add(barDockControlTop);
        base.Name = "KeyDriversPane";
        base.Size = new System.Drawing.Size(526, 397);
        ((System.ComponentModel.ISupportInitialize)repositoryItemComboBox1).EndInit();
        ((System.ComponentModel.ISupportInitialize)repositoryItemTokenEdit1).EndInit();
        ((System.ComponentModel.ISupportInitialize)popupMenu1).EndInit();
        ((System.ComponentModel.ISupportInitialize)barManager1).EndInit();
        base.ResumeLayout(false);
        base.PerformLayout();
    }
}
