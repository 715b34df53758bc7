/*
 * Sets up a document window around the DefaultRequestHost it is given, after the chained
 * parameterless constructor has run. Map selection buttons, map shortcuts and the map tool toggles
 * are wired only when the host supports mapping; otherwise `buttonModePairs` is empty. Toolbar
 * buttons are paired with dock panels in `uiElems`, pane help texts go into `toolTips` under two
 * keys each, and keyboard shortcuts are registered. When a host is present, its task manager's
 * global task events drive the status bar through SafeBeginInvoke. The dataset combo is then
 * filled from the manifest, and its change handlers are attached after the initial value is set.
 */
using System;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using BackgroundTasks.Events;
using DevExpress.Utils.Extensions;
using DevExpress.XtraBars;
using DevExpress.XtraBars.Customization;
using DevExpress.XtraBars.ToolbarForm;
using Lanvedor.Reports;
using Lanvedor.Reports.Core;
using welveren.Controls;
using MiscUtils;


namespace welveren;


public partial class DefaultForm : ToolbarForm, IProductForm
{


    /// <summary>
    /// Chains to the parameterless constructor first, because every statement below dereferences
    /// fields that name bar items, panes and dock panels.
    /// </summary>
    public DefaultForm(DefaultRequestHost host) : this()
    {
        // Stored before any other setup. The mapping check further down reads `Host` rather than
        // the parameter.
        Host = host;


        // Nothing on the map toolbar gets a handler unless the host reports mapping support. In
        // that case the map buttons stay inert and no map shortcuts are registered.
        if(host.IsMappingSupported)
        {
            // Each entry ties a toolbar button to the map mode it selects. The click handler below
            // finds the clicked item with `Single()`, so each button must appear exactly once. A
            // duplicate entry would make that lookup throw, and a missing one would match nothing
            // and also throw.
            buttonModePairs = new (BarButtonItem, WelveRenMapControl.MapMode)[] {
                (btnSelectionModeToggle, WelveRenMapControl.MapMode.SimpleSelection),
                (btnSelectionModeRadius, WelveRenMapControl.MapMode.CircleSelection),
                (btnSelectionModeBounds, WelveRenMapControl.MapMode.RectangularSelection),
                (barThematicMap, WelveRenMapControl.MapMode.ThematicMap)
            };

            // Handle selecting a new map mode
            foreach(var btn in buttonModePairs.Select(p => p.Item1))
                if(btn is not null)
                    btn.ItemClick += (_, e) => mapPane.Mode = buttonModePairs.Where(pair => pair.Item1 == e.Item).Single().Item2;

            // Toggle showing the map selection counters
            barSelectionToolRadius.ItemClick += (_, _) => mapPane.ShowTool(barSelectionToolRadius.Down, isRadiusTool: true);
            // isRadiusTool selects the shape of the counter tool. True gives the radius version and
            // false gives the rectangular bounds version, matching the button that was toggled.
            barSelectionToolBounds.ItemClick += (_, _) => mapPane.ShowTool(barSelectionToolBounds.Down, isRadiusTool: false);

            // Make sure we still have a custom customization window with the correct icon
            barManager1.CreateCustomizationForm += (_, e) => e.CustomizationForm = new CustomizationForm().Callback(f =>
            {
                // Copies this form's icon and image onto the customization window the bar manager
                // creates, so the two windows look alike.
                f.IconOptions.Icon = IconOptions.Icon;
                f.IconOptions.Image = IconOptions.Image;
            });

            // Enable/disable map mode toggles as needed
            mapPane.ToolbarUpdateRequired += (_, _) => UpdateToolbar();
        }
        else
        {
            // Assigned in both branches, so the field is never null after construction. When
            // mapping is unsupported, code that walks it simply finds no pairs.
            buttonModePairs = [];
        }

        // Update dockpanel buttons when the visibility is changed
        uiElems = [
            (btnAreas, dockPanelAreas),
            (btnCounts, dockPanelCounts),
            (btnMap, dockPanelMap),
            (btnTable, dockPanelTable),
            (btnCharts, dockPanelCharts),
            (btnDetails, dockPanelDetails),
            (btnSummary, dockPanelSummary),
            (btnCorrelations, dockPanelCorrelations),
            (btnClustering, dockPanelClustering),
            (btnKeyDrivers, dockPanelKeyDrivers),
        ];

        // Entries whose dock panel is null are skipped. Every panel that does exist reports its
        // visibility changes to one shared handler, which keeps the paired toolbar button in step.
        foreach(var dp in uiElems.Select(ui => ui.Item2).Where(dp => dp is not null))
            dp.VisibilityChanged += OnDockPanelVisibilityChanged;

        // Prevent the closing of the last open tab
        tabbedView1.DocumentClosing += OnTabbedViewDocumentClosing;
        // Paired with the closing handler above. Documents added later pass through this handler
        // too.
        tabbedView1.DocumentAdded += OnTabbedViewDocumentAdded;

        // Ctrl-S to save (Ctrl-O to restore)
        barButtonSaveSelection.ItemClick += OnSaveSelection;
        // These click handlers are also reused by the Ctrl+S and Ctrl+O shortcuts further down, so
        // keyboard and toolbar actions stay the same.
        barButtonRestoreSelection.ItemClick += OnRestoreSelection;

        // Update the counts+details with the current grid layout
        dataPane.GridLayoutChanged += OnDataPaneGridLayoutChanged;

        // Let the countspane know about changes in the grid filter
        dataPane.FilterChanged += OnDataPaneFilterChanged;

        // Keep track of how many forms are open, so we can exit the app when the last one closes
        Interlocked.Increment(ref Program.openForms);

        // Each help text is registered twice: once under the pane's type and once under the dock
        // panel that hosts it, so a lookup by either key finds the same text. The verbatim literal
        // keeps its line breaks as part of the text, and the `<b>` tags are plain characters that
        // the display side must interpret.
        toolTips.Add(typeof(DataPane),
@"<b>The Data Panel</b>
This is the central data grid where your selections from the Areas and Counts panels come to life. Each row represents a 
selected geography, and each column represents a selected variable, giving you a powerful spreadsheet-like view of the data.

<b>How to Use:</b>
Sort the data by clicking on any column header; click again to reverse the order. To remove the sort and return to the default 
order, <b>Ctrl-click</b> the sorted column header. This is a powerful way to quickly find geographies with the highest or lowest 
values for any metric. Clicking on any row will select that geography and highlight its corresponding feature on the Map, making 
it easy to locate visually.

<b>Tip:</b>
Clicking any individual data cell will instantly update the Details panel with that variable's full description and value. For 
Time Series products, you can also drag a cell from this table directly onto the Charts panel to create a new trend chart.");

        // This text must stay word for word the same as the one registered under
        // `typeof(DataPane)`. Editing only one copy would make the help differ depending on which
        // key is used.
        toolTips.Add(dockPanelTable,
@"<b>The Data Panel</b>
This is the central data grid where your selections from the Areas and Counts panels come to life. Each row represents a 
selected geography, and each column represents a selected variable, giving you a powerful spreadsheet-like view of the data.

<b>How to Use:</b>
Sort the data by clicking on any column header; click again to reverse the order. To remove the sort and return to the default 
order, <b>Ctrl-click</b> the sorted column header. This is a powerful way to quickly find geographies with the highest or lowest 
values for any metric. Clicking on any row will select that geography and highlight its corresponding feature on the Map, making 
it easy to locate visually.

<b>Tip:</b>
Clicking any individual data cell will instantly update the Details panel with that variable's full description and value. For 
Time Series products, you can also drag a cell from this table directly onto the Charts panel to create a new trend chart.");

        // Registered even when the host has no mapping support, because help registration is not
        // inside the mapping branch.
        toolTips.Add(typeof(MapPane),
@"<b>The Map Panel</b>
This panel provides a powerful, interactive map for visualizing your selected geographies. It serves as both a presentation tool 
and a primary way to interact with your data, allowing you to see spatial patterns and make selections directly.

<b>How to Use:</b>
In the default 'Toggle' mode, you can <b>click</b> any geography to add it to your selection or <b>Ctrl-click</b> to remove it. Use the toolbar 
above the map to switch to other selection modes, like <b>Radius</b> or <b>Bounds</b>, to select many geographies at once. The most powerful 
feature is the <b>Thematic Map</b> mode, which allows you to color the map based on any variable from your data table, instantly revealing 
geographic trends.

<b>Tip:</b>
The Map and the Data table are deeply connected. Clicking a geography on the map will highlight its row in the table, and 
clicking a row in the table will highlight its feature on the map. Use this two-way link to seamlessly switch between spatial 
and tabular analysis.");

        // This is the dock-panel copy of the map help. It must match the text under
        // `typeof(MapPane)` exactly.
        toolTips.Add(dockPanelMap,
@"<b>The Map Panel</b>
This panel provides a powerful, interactive map for visualizing your selected geographies. It serves as both a presentation tool 
and a primary way to interact with your data, allowing you to see spatial patterns and make selections directly.

<b>How to Use:</b>
In the default 'Toggle' mode, you can <b>click</b> any geography to add it to your selection or <b>Ctrl-click</b> to remove it. Use the toolbar 
above the map to switch to other selection modes, like <b>Radius</b> or <b>Bounds</b>, to select many geographies at once. The most powerful 
feature is the <b>Thematic Map</b> mode, which allows you to color the map based on any variable from your data table, instantly revealing 
geographic trends.

<b>Tip:</b>
The Map and the Data table are deeply connected. Clicking a geography on the map will highlight its row in the table, and 
clicking a row in the table will highlight its feature on the map. Use this two-way link to seamlessly switch between spatial 
and tabular analysis.");

        // This is the help for the areas pane, registered under its type. The same text follows
        // under `dockPanelAreas`.
        toolTips.Add(typeof(GeoPane),
@"<b>The Areas Panel</b>
This panel is one of two primary ways to build your set of geographic territories for analysis. It provides a complete, 
hierarchical list of all geographies available at the level you've chosen in the toolbar. You can also add or remove 
geographies by clicking directly on the Map.

<b>How to Use:</b>
You can expand any item (like a State) to see the geographies within it (like Counties). Check the box next to any geography 
to add it to your selection; uncheck it to remove it. The Data table and Map will update instantly. To select a range of 
geographies at once, click the first item, hold down the Shift key, and then click the last item. You can then check or 
uncheck any box within the highlighted range to apply the change to all selected items.

<b>Tip:</b>
Clicking a row in this list will highlight the corresponding geography on the Map and in the Data table, making this panel 
a great tool for quickly locating a specific area. Note that highlighting an area on the Map or in the Data table will not 
change the scroll position or selection in this list.");

        // This is the dock-panel copy of the areas help. Keep it identical to the entry above.
        toolTips.Add(dockPanelAreas,
@"<b>The Areas Panel</b>
This panel is one of two primary ways to build your set of geographic territories for analysis. It provides a complete, 
hierarchical list of all geographies available at the level you've chosen in the toolbar. You can also add or remove 
geographies by clicking directly on the Map.

<b>How to Use:</b>
You can expand any item (like a State) to see the geographies within it (like Counties). Check the box next to any geography 
to add it to your selection; uncheck it to remove it. The Data table and Map will update instantly. To select a range of 
geographies at once, click the first item, hold down the Shift key, and then click the last item. You can then check or 
uncheck any box within the highlighted range to apply the change to all selected items.

<b>Tip:</b>
Clicking a row in this list will highlight the corresponding geography on the Map and in the Data table, making this panel 
a great tool for quickly locating a specific area. Note that highlighting an area on the Map or in the Data table will not 
change the scroll position or selection in this list.");

        // In a verbatim literal, a doubled quote yields one quote character. `""counts""`
        // therefore shows as "counts" in the stored text.
        toolTips.Add(typeof(CountsPane),
@"<b>The Counts Panel</b>
This panel is your complete library of all available variables (or ""counts"") within the current product. It's where you 
answer the core question, ""WHAT data do I want to analyze?"".

<b>How to Use:</b>
Expand any group (like 'Race' or 'Income') to see the detailed variables inside. Check the box next to a variable to instantly 
add its corresponding column to the Data table. To find a specific metric in products with thousands of variables, just start 
typing in the Filter box at the top—the list will update in real-time to show only matching items.

<b>Tip:</b>
For Time Series products, you can drag any variable from this list directly onto the Charts panel to create a trend chart. For 
quick selections, use the main Counts menu to perform actions like 'Select All' or 'Invert Selection'.");

        // This is the dock-panel copy of the counts help. The doubled quotes and the line breaks
        // must match the type-keyed entry.
        toolTips.Add(dockPanelCounts,
@"<b>The Counts Panel</b>
This panel is your complete library of all available variables (or ""counts"") within the current product. It's where you 
answer the core question, ""WHAT data do I want to analyze?"".

<b>How to Use:</b>
Expand any group (like 'Race' or 'Income') to see the detailed variables inside. Check the box next to a variable to instantly 
add its corresponding column to the Data table. To find a specific metric in products with thousands of variables, just start 
typing in the Filter box at the top—the list will update in real-time to show only matching items.

<b>Tip:</b>
For Time Series products, you can drag any variable from this list directly onto the Charts panel to create a trend chart. For 
quick selections, use the main Counts menu to perform actions like 'Select All' or 'Invert Selection'.");

        // This is the help for the details pane, keyed by type. Its dock-panel duplicate follows.
        toolTips.Add(typeof(GeoDetailsPane),
@"<b>The Details Panel</b>
This panel acts as your data dictionary, providing in-depth information for the currently active geography. It's the best place to 
understand the exact meaning of each variable and to explore historical trends.

<b>How to Use:</b>
The panel displays a complete list of all available variables, grouped by topic. Clicking any data cell in the main <b>Data</b> table will 
instantly update this panel to show that variable's full description and its precise value for the selected geography.

<b>Time Series Feature:</b>
For Time Series products, this panel transforms into a powerful trend analysis tool. It displays the values for the active geography 
across <b>all available time periods</b> in a single table. The column corresponding to the currently selected Period in the main toolbar 
will be highlighted for easy reference.");

        // This is the dock-panel copy of the details help. Keep it in sync with the
        // `typeof(GeoDetailsPane)` entry.
        toolTips.Add(dockPanelDetails,
@"<b>The Details Panel</b>
This panel acts as your data dictionary, providing in-depth information for the currently active geography. It's the best place to 
understand the exact meaning of each variable and to explore historical trends.

<b>How to Use:</b>
The panel displays a complete list of all available variables, grouped by topic. Clicking any data cell in the main <b>Data</b> table will 
instantly update this panel to show that variable's full description and its precise value for the selected geography.

<b>Time Series Feature:</b>
For Time Series products, this panel transforms into a powerful trend analysis tool. It displays the values for the active geography 
across <b>all available time periods</b> in a single table. The column corresponding to the currently selected Period in the main toolbar 
will be highlighted for easy reference.");

        // The indented SUM, AVG, MIN and MAX lines keep their leading spaces, because the verbatim
        // literal preserves all whitespace inside it.
        toolTips.Add(typeof(SummaryPane),
@"<b>The Summary Panel</b>
This panel is your on-the-fly statistical calculator. It automatically computes summary statistics for any group of geographies you have 
selected in the <b>Areas</b> panel, saving you the effort of exporting data for basic calculations.

<b>How to Use:</b>
For every variable you've chosen in the <b>Counts</b> panel, this table instantly displays four key metrics calculated across all your selected geographies:

    <b>SUM:</b> The total value.
    <b>AVG:</b> The average value.
    <b>MIN:</b> The minimum value found among the geographies.
    <b>MAX:</b> The maximum value found among the geographies.

<b>Tip:</b>
Use this panel to get quick answers to big questions. For example, select several counties to instantly see their total combined population (SUM), 
the average population per county (AVG), and the range between the smallest and largest county (MIN/MAX).");

        // This is the dock-panel copy of the summary help, including the same indented lines.
        toolTips.Add(dockPanelSummary,
@"<b>The Summary Panel</b>
This panel is your on-the-fly statistical calculator. It automatically computes summary statistics for any group of geographies you have 
selected in the <b>Areas</b> panel, saving you the effort of exporting data for basic calculations.

<b>How to Use:</b>
For every variable you've chosen in the <b>Counts</b> panel, this table instantly displays four key metrics calculated across all your selected geographies:

    <b>SUM:</b> The total value.
    <b>AVG:</b> The average value.
    <b>MIN:</b> The minimum value found among the geographies.
    <b>MAX:</b> The maximum value found among the geographies.

<b>Tip:</b>
Use this panel to get quick answers to big questions. For example, select several counties to instantly see their total combined population (SUM), 
the average population per county (AVG), and the range between the smallest and largest county (MIN/MAX).");

        // This is the help for the correlations pane, keyed by type. The same text is repeated
        // under `dockPanelCorrelations`.
        toolTips.Add(typeof(CorrelationsPane),
@"<b>The Correlations Panel</b>
This powerful analytical tool allows you to explore the statistical relationship between multiple numeric variables across your selected geographies.
It displays the results in a correlation matrix, where each cell shows the calculated coefficient for a pair of variables. Values range 
from -1.0 (a perfect negative correlation) to +1.0 (a perfect positive correlation), with a value near 0 indicating no linear relationship.

<b>How to Use:</b>
Begin by clicking the Select Variables button to choose the variables you want to analyze from the list of currently active counts. 
Next, use the Coefficient dropdown to select your desired statistical method (Pearson is the default). The matrix will update automatically by default. 
You can toggle the Auto-Refresh switch to OFF if you are selecting many variables and prefer to update the matrix manually by clicking the Refresh button.

<b>Tip:</b>
Use this panel as a discovery tool. High correlation values (either positive or negative) can suggest strong relationships between variables. This is 
an excellent first step before building a predictive model or to better understand the underlying demographic structure of your selected geographies.");

        // This is the dock-panel copy of the correlations help. It must match the entry above
        // exactly.
        toolTips.Add(dockPanelCorrelations,
@"<b>The Correlations Panel</b>
This powerful analytical tool allows you to explore the statistical relationship between multiple numeric variables across your selected geographies.
It displays the results in a correlation matrix, where each cell shows the calculated coefficient for a pair of variables. Values range 
from -1.0 (a perfect negative correlation) to +1.0 (a perfect positive correlation), with a value near 0 indicating no linear relationship.

<b>How to Use:</b>
Begin by clicking the Select Variables button to choose the variables you want to analyze from the list of currently active counts. 
Next, use the Coefficient dropdown to select your desired statistical method (Pearson is the default). The matrix will update automatically by default. 
You can toggle the Auto-Refresh switch to OFF if you are selecting many variables and prefer to update the matrix manually by clicking the Refresh button.

<b>Tip:</b>
Use this panel as a discovery tool. High correlation values (either positive or negative) can suggest strong relationships between variables. This is 
an excellent first step before building a predictive model or to better understand the underlying demographic structure of your selected geographies.");

        // This is the help for the clustering pane, keyed by type. Its duplicate under
        // `dockPanelClustering` follows.
        toolTips.Add(typeof(ClusteringPane),
@"<b>The Clustering Panel</b>
This powerful tool automatically groups your selected geographies into distinct clusters based on the data variables you choose. It's the perfect way to perform 
market segmentation, identify different types of neighborhoods, and uncover the underlying structure of your data.

<b>Interpreting the Results:</b>
After running the analysis, this panel displays the <b>profile of each cluster</b>. The table shows the average value of each variable for all geographies within
that cluster. Use this profile to understand the unique characteristics of each group (e.g., Cluster 1 might be characterized by high income and older age, while 
Cluster 2 might have lower income but a younger population).

Simultaneously, a new Cluster ID column is added to the Data table, and the Map is updated with categorical colors to show the spatial distribution of your newly 
created segments.");

        // This is the dock-panel copy of the clustering help. Keep it identical to the type-keyed
        // entry.
        toolTips.Add(dockPanelClustering,
@"<b>The Clustering Panel</b>
This powerful tool automatically groups your selected geographies into distinct clusters based on the data variables you choose. It's the perfect way to perform 
market segmentation, identify different types of neighborhoods, and uncover the underlying structure of your data.

<b>Interpreting the Results:</b>
After running the analysis, this panel displays the <b>profile of each cluster</b>. The table shows the average value of each variable for all geographies within
that cluster. Use this profile to understand the unique characteristics of each group (e.g., Cluster 1 might be characterized by high income and older age, while 
Cluster 2 might have lower income but a younger population).

Simultaneously, a new Cluster ID column is added to the Data table, and the Map is updated with categorical colors to show the spatial distribution of your newly 
created segments.");

        // This is the help for the chart pane, keyed by type. The same text is stored again under
        // `dockPanelCharts`.
        toolTips.Add(typeof(ChartPane),
@"<b>The Charts Panel</b>
This panel brings your data to life with dynamic, interactive visualizations. We use powerful <b>Sunburst Charts</b>, which are designed 
to let you explore hierarchical data (like race broken down into detailed sub-categories) in an intuitive way. Each chart automatically 
updates to reflect the currently selected geography.

<b>How to Use:</b>
Use the 'Chart Library' button to select and open the charts you want to see. These charts are fully interactive, allowing you to explore different levels of detail:

    <b>Drill Down</b>: Click on any segment (except in the outermost ring) to zoom in and explore its sub-categories. This allows you to navigate deeper into your data.
    <b>Drill Up</b>: Click on the center circle of the chart to return one level up in the hierarchy.
    <b>View Details</b>: Hover over any segment to see a tooltip with its exact value and percentage.

<b>Tip:</b>
Don't forget to use the toolbar buttons! You can 'Close All' charts at once or use 'Equalize Chart Sizes' to create a clean, uniform dashboard. 
For Time Series products, this is also where you can create powerful trend charts to analyze changes over time.");

        // This is the dock-panel copy of the charts help. It must match the `typeof(ChartPane)`
        // entry.
        toolTips.Add(dockPanelCharts,
@"<b>The Charts Panel</b>
This panel brings your data to life with dynamic, interactive visualizations. We use powerful <b>Sunburst Charts</b>, which are designed 
to let you explore hierarchical data (like race broken down into detailed sub-categories) in an intuitive way. Each chart automatically 
updates to reflect the currently selected geography.

<b>How to Use:</b>
Use the 'Chart Library' button to select and open the charts you want to see. These charts are fully interactive, allowing you to explore different levels of detail:

    <b>Drill Down</b>: Click on any segment (except in the outermost ring) to zoom in and explore its sub-categories. This allows you to navigate deeper into your data.
    <b>Drill Up</b>: Click on the center circle of the chart to return one level up in the hierarchy.
    <b>View Details</b>: Hover over any segment to see a tooltip with its exact value and percentage.

<b>Tip:</b>
Don't forget to use the toolbar buttons! You can 'Close All' charts at once or use 'Equalize Chart Sizes' to create a clean, uniform dashboard. 
For Time Series products, this is also where you can create powerful trend charts to analyze changes over time.");

        // This is the help for the key drivers pane, keyed by type. Its dock-panel duplicate is
        // the last registration.
        toolTips.Add(typeof(KeyDriversPane),
@"<b>The Key Drivers Panel</b>
This is your advanced modeling workbench for performing regression analysis. It helps you understand the statistical influence of various demographic factors on your chosen 
outcome. For <b>Time Series</b> products, it also allows you to build and apply predictive models for forecasting.

<b>The Report:</b>
After running an analysis, this panel displays a comprehensive report. It starts with an Executive Summary, showing the model's overall performance and a ranked list of the 
key drivers. For deeper analysis, you can expand the Advanced Statistical Details section to see the full professional output.

<b>Next Steps:</b>
Use the buttons on the toolbar to generate new columns in the Data table based on your model. You can create a Prediction Column to see the model's predicted values for each 
geography or generate Diagnostic Columns (like residuals) to identify outliers and assess model fit.");

        // This is the last help registration. Together with the entries above it gives ten pane
        // types and ten dock panels, the same ten panels listed in `uiElems`.
        toolTips.Add(dockPanelKeyDrivers,
@"<b>The Key Drivers Panel</b>
This is your advanced modeling workbench for performing regression analysis. It helps you understand the statistical influence of various demographic factors on your chosen 
outcome. For <b>Time Series</b> products, it also allows you to build and apply predictive models for forecasting.

<b>The Report:</b>
After running an analysis, this panel displays a comprehensive report. It starts with an Executive Summary, showing the model's overall performance and a ranked list of the 
key drivers. For deeper analysis, you can expand the Advanced Statistical Details section to see the full professional output.

<b>Next Steps:</b>
Use the buttons on the toolbar to generate new columns in the Data table based on your model. You can create a Prediction Column to see the model's predicted values for each 
geography or generate Diagnostic Columns (like residuals) to identify outliers and assess model fit.");

        // Ctrl+E, Ctrl+S and Ctrl+O each get an action built from the same handler and button that
        // the toolbar click uses. The shortcut and the button therefore lead to the same handler.
        RegisterShortcut(Shortcut.CtrlE, CreateActivationButtonAction(OnExport, barButtonExport));
        RegisterShortcut(Shortcut.CtrlS, CreateActivationButtonAction(OnSaveSelection, barButtonSaveSelection));
        RegisterShortcut(Shortcut.CtrlO, CreateActivationButtonAction(OnRestoreSelection, barButtonRestoreSelection));
        // F1 calls the help handler directly and builds its event arguments with `btnViewHelp` as
        // the item. The handler then receives the same item a real click on that button would
        // pass.
        RegisterShortcut(Shortcut.F1, () => OnViewHelp(this, new(btnViewHelp, null)));
        // F2 through F11 each toggle one dock panel button. F5, the map panel, is left out here
        // and registered only inside the mapping branch below.
        RegisterShortcut(Shortcut.F2, CreateActivationToggleButtonAction(btnAreas));
        RegisterShortcut(Shortcut.F3, CreateActivationToggleButtonAction(btnCounts));
        RegisterShortcut(Shortcut.F4, CreateActivationToggleButtonAction(btnTable));
        RegisterShortcut(Shortcut.F6, CreateActivationToggleButtonAction(btnDetails));
        RegisterShortcut(Shortcut.F7, CreateActivationToggleButtonAction(btnSummary));
        RegisterShortcut(Shortcut.F8, CreateActivationToggleButtonAction(btnCorrelations));
        RegisterShortcut(Shortcut.F9, CreateActivationToggleButtonAction(btnClustering));
        RegisterShortcut(Shortcut.F10, CreateActivationToggleButtonAction(btnCharts));
        RegisterShortcut(Shortcut.F11, CreateActivationToggleButtonAction(btnKeyDrivers));

        // Reads the stored `Host`, which was assigned from the parameter at the start, so it is
        // the same object as `host`.
        if(Host.IsMappingSupported)
        {
            // F5 for the map panel exists only when mapping is supported. Without mapping,
            // pressing F5 is not registered here.
            RegisterShortcut(Shortcut.F5, CreateActivationToggleButtonAction(btnMap));
            // These shortcuts set the map mode directly instead of going through the mode buttons,
            // so the `buttonModePairs` lookup is not involved. Ctrl+G gives simple selection,
            // Ctrl+R circle, Ctrl+B rectangle, and Ctrl+T, further down, thematic.
            RegisterShortcut(Shortcut.CtrlG, () => mapPane.Mode = WelveRenMapControl.MapMode.SimpleSelection);
            RegisterShortcut(Shortcut.CtrlR, () => mapPane.Mode = WelveRenMapControl.MapMode.CircleSelection);
            RegisterShortcut(Shortcut.CtrlB, () => mapPane.Mode = WelveRenMapControl.MapMode.RectangularSelection);
            // No click happens here, so the shortcut flips `Down` itself and then passes the new
            // state on. For example, if the radius tool was up, `Down` becomes true and the radius
            // counter is shown, and the button and the tool stay in step.
            RegisterShortcut(Shortcut.CtrlShiftR, () =>
            {
                barSelectionToolRadius.Down = !barSelectionToolRadius.Down;
                mapPane.ShowTool(barSelectionToolRadius.Down, isRadiusTool: true);
            });
            // This mirrors the radius shortcut but with `isRadiusTool` false, so the bounds
            // counter is shown or hidden to match the bounds button.
            RegisterShortcut(Shortcut.CtrlShiftB, () =>
            {
                barSelectionToolBounds.Down = !barSelectionToolBounds.Down;
                mapPane.ShowTool(barSelectionToolBounds.Down, isRadiusTool: false);
            });
            RegisterShortcut(Shortcut.CtrlT, () => mapPane.Mode = WelveRenMapControl.MapMode.ThematicMap);
            // The shortcut flips the map images button first and then calls its click handler with
            // that button as the item. The handler therefore sees the already toggled `Down`
            // state.
            RegisterShortcut(Shortcut.CtrlM, () =>
            {
                btnMapImages.Down = !btnMapImages.Down;
                OnButtonMapImagesClick(this, new(btnMapImages, null));
            });
        }
        // Everything below needs the host's task manager, manifest and events, so it runs only
        // when a host was given.
        if(host is not null)
        {
            // Only tasks whose options mark them as global affect the status bar; all other tasks
            // are ignored here. The UI changes are queued through SafeBeginInvoke instead of being
            // applied inside the event handler.
            host.TaskManager.TaskStarted += (_, e) =>
            {
                if(e.Metadata.Options.IsGlobal)
                    this.SafeBeginInvoke(_ =>
                    {
                        // At task start the status text is hidden, and the caption and progress
                        // are cleared to empty and 0. This keeps a previous task's message and
                        // percentage from showing before the first progress report arrives.
                        statusText.Visibility = BarItemVisibility.Never;
                        taskName.Caption = string.Empty;
                        barProgress.EditValue = 0;
                        // The chained assignment gives all four items the same visibility. The
                        // task name, progress bar, cancel button and filler are therefore shown or
                        // hidden together.
                        taskName.Visibility = barProgress.Visibility = barButtonCancel.Visibility = barFiller.Visibility = BarItemVisibility.OnlyInRuntime;
                    });
            };

            // Completion, cancellation and failure all restore the same layout: the status text is
            // visible and the four task items are hidden. A change to one of these handlers should
            // be made to all three.
            host.TaskManager.TaskCompleted += (_, e) =>
            {
                if(e.Metadata.Options.IsGlobal)
                    this.SafeBeginInvoke(_ =>
                    {
                        // This brings back the status text that the start handler hid.
                        statusText.Visibility = BarItemVisibility.OnlyInRuntime;
                        taskName.Visibility = barProgress.Visibility = barButtonCancel.Visibility = barFiller.Visibility = BarItemVisibility.Never;
                    });
            };

            // A cancelled global task leaves the status bar the same way a completed one does.
            host.TaskManager.TaskCancelled += (_, e) =>
            {
                if(e.Metadata.Options.IsGlobal)
                    this.SafeBeginInvoke(_ =>
                    {
                        statusText.Visibility = BarItemVisibility.OnlyInRuntime;
                        taskName.Visibility = barProgress.Visibility = barButtonCancel.Visibility = barFiller.Visibility = BarItemVisibility.Never;
                    });
            };

            // A failed global task restores the status bar and also shows an error to the user.
            host.TaskManager.TaskFailed += (_, e) =>
            {
                if(e.Metadata.Options.IsGlobal)
                    this.SafeBeginInvoke(_ =>
                    {
                        statusText.Visibility = BarItemVisibility.OnlyInRuntime;
                        taskName.Visibility = barProgress.Visibility = barButtonCancel.Visibility = barFiller.Visibility = BarItemVisibility.Never;
                        // If the failure carries no exception, the message falls back to
                        // "Unexpected Error", so an error box is still shown with some text.
                        Program.ShowErrorMessage(this, e.Metadata.Exception?.Message ?? "Unexpected Error");
                    });
            };

            // Progress reports from global tasks replace the caption and the bar value each time.
            // Only the latest report is shown.
            host.TaskManager.TaskProgressChanged += (_, e) =>
            {
                if(e.Metadata.Options.IsGlobal)
                    this.SafeBeginInvoke(_ =>
                    {
                        // These are the values the start handler reset to an empty caption and 0.
                        taskName.Caption = e.Progress.Message;
                        barProgress.EditValue = e.Progress.Percentage;
                    });
            };

            // When the host reports a background task conflict, a hint is shown on the form. This
            // is queued through SafeBeginInvoke like the task handlers.
            host.BackgroundTaskConflict += (_, _) => this.SafeBeginInvoke(_ => ShowTaskInProgressHint());
            // These host events keep the form in step with host-side changes to the table source,
            // the time series and the map image mode.
            host.TableSourceChanged += OnHostTableSourceChanged;
            host.SelectedTimeSeriesChanged += OnHostSelectedTimeSeriesChanged;
            host.DisplayMapImagesModeChanged += (_, _) => UpdateToolbar();
            // When the host asks to add to the correlation matrix or the cluster analysis, the
            // matching dock panel is shown.
            host.AddToCorrelationMatrixRequested += (_, _) => dockPanelCorrelations.Show();
            host.AddToClusterAnalysisRequested += (_, _) => dockPanelClustering.Show();

            // The dataset names are added in manifest order, so the combo lists datasets in the
            // same sequence as `datasets`.
            repComboDataset.Items.AddRange(host.Manifest.datasets.Select(ds => ds.name).ToArray());
            // The current dataset is selected before the change handler is attached further down,
            // so setting this initial value does not run `OnBarComboDatasetEditValueChanged`.
            barComboDataset.EditValue = host.DatasetName;

            // The combo is enabled only when the manifest has more than one dataset. With one
            // dataset it is disabled and visible only while customizing; with three it is enabled
            // and always visible.
            var showComboDataset = host.Manifest.datasets.Length > 1;
            barComboDataset.Enabled = showComboDataset;
            barComboDataset.Visibility = showComboDataset ? BarItemVisibility.Always : BarItemVisibility.OnlyInCustomizing;

            // All combo and check handlers are attached only now, after the initial values are
            // set. Moving these lines above the assignments would let setup itself trigger them.
            barComboDataset.EditValueChanged += OnBarComboDatasetEditValueChanged;
            // The changing handler and the custom item drawing apply to the dataset combo's
            // repository editor, while the changed handler above is on the bar item.
            repComboDataset.EditValueChanging += OnRepComboDatasetEditValueChanging;
            repComboDataset.DrawItem += OnRepComboDatasetDrawItem;
            barComboGeoComp.EditValueChanged += OnBarComboGeoCompEditValueChanged;
            barComboCharIter.EditValueChanged += OnBarComboCharIterEditValueChanged;
            barCheckView.EditValueChanged += OnBarCheckViewEditValueChanged;
            // The sum level combo follows the same split: changing and drawing on the repository
            // editor, changed on the bar item.
            repComboSumLevel.EditValueChanging += OnRepComboSumLevelEditValueChanging;
            repComboSumLevel.DrawItem += OnRepComboSumLevel_DrawItem;
            barComboSumLevel.EditValueChanged += OnBarComboSumLevelEditValueChanged;
            barComboTimeSeries.EditValueChanged += OnBarComboTimeSeriesEditValueChanged;

            // The window title comes from the host, and the status bar starts with the default
            // text.
            Text = host.Title;
            StatusText = DEFAULT_STATUSBAR_TEXT;
        }
    }
}
