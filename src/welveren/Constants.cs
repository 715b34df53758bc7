/*
 * Holds the application's user-facing text as compile-time constants: the window title, prompts
 * and status messages, one tooltip for each analysis panel, the welcome message with its settings,
 * UI version strings and the Details pane column tooltips. Most strings mix inline <b> tags with
 * explicit \r\n breaks and are wrapped by hand, and the long ones are joined with + so each stays
 * a single constant. Wording edits should keep that markup and wrapping intact.
 */
namespace welveren
{
    internal class Constants
    {
        /// <summary>
        /// Product title used as a caption string; the welcome text spells the brand separately, so
        /// changing it here does not change that text.
        /// </summary>
        internal const string TITLE = "TorneRen Data & Maps";

        /// <summary>
        /// Phrased as a yes-or-no question, so it fits a confirmation prompt rather than a plain
        /// notice.
        /// </summary>
        internal const string QUESTION_CANCEL_INSTALLATION = "Are you sure you want to cancel current installation?";
        /// <summary>
        /// Names the installer's 'Change' command by its label, so renaming that command leaves
        /// this text stale.
        /// </summary>
        internal const string MSG_NO_BOUNDARIES_INSTALLED = "Map data is not installed for the selected summary level. You can install additional maps by using 'Change' command in the installer window.";
        /// <summary>
        /// Covers summary levels that have no map data at all, as opposed to the previous case
        /// where data exists but isn't installed.
        /// </summary>
        internal const string MSG_NO_BOUNDARIES_AVAILABLE = "Map data is not available for the selected summary level.";
        /// <summary>
        /// The error case of uninstalling; the next constant is its error-free counterpart.
        /// </summary>
        internal const string MSG_PRODUCT_UNINSTALLED_WITH_ERRORS = "The product was uninstalled. Several errors occured during the process.";
        internal const string MSG_PRODUCT_UNINSTALLED = "The product was uninstalled";
        internal const string MSG_INSTALLATION_COMPLETE = "Installation complete.";
        internal const string MSG_INSTALLATION_CANCELED = "Installation canceled.";
        /// <summary>
        /// Both this and the update prompt end in a question, so they pair with yes-or-no prompts.
        /// </summary>
        internal const string MSG_PRODUCT_PART_ISNT_INSTALLED = "The requested part of the product is not installed. Do you want to install it now?";
        internal const string MSG_SOFTWARE_UPDATE_PROMPT = "A new software version is available. Do you want to update now?";
        /// <summary>
        /// Bold heading, blank line, then body, the same layout as the panel tooltips; the three
        /// literals are concatenated at compile time into one constant.
        /// </summary>
        internal const string MSG_ANOTHER_TASK_IN_PROGRESS = "<b>Another Task is in Progress</b>\r\n\r\n" +
            "Please wait for the current task to complete before starting a new one. \r\n" +
        "You can monitor its progress in the status bar at the bottom of the window.";

        /// <summary>
        /// Describes Shift-click range selection and a one-way highlight link from this list to the
        /// Map and Data table; the text must keep matching that behaviour if the list's selection
        /// handling changes.
        /// </summary>
        internal const string TOOLTIP_AREAS = "<b>The Areas Panel</b>\r\n" +
            "This panel is one of two primary ways to build your set of geographic territories for analysis. It provides a complete, \r\n" +
            "hierarchical list of all geographies available at the level you've chosen in the toolbar. You can also add or remove \r\n" +
            "geographies by clicking directly on the Map.\r\n" +
            "\r\n" +
            "<b>How to Use:</b>\r\n" +
            "You can expand any item (like a State) to see the geographies within it (like Counties). Check the box next to any geography \r\n" +
            "to add it to your selection; uncheck it to remove it. The Data table and Map will update instantly. To select a range of \r\n" +
            "geographies at once, click the first item, hold down the Shift key, and then click the last item. You can then check or \r\n" +
            "uncheck any box within the highlighted range to apply the change to all selected items.\r\n" +
            "\r\n" +
            "<b>Tip:</b>\r\n" +
            "Clicking a row in this list will highlight the corresponding geography on the Map and in the Data table, making this panel \r\n" +
            "a great tool for quickly locating a specific area. Note that highlighting an area on the Map or in the Data table will not \r\n" +
            "change the scroll position or selection in this list.";

        /// <summary>
        /// Escaped double quotes keep the quoted phrases inside the literal; the text promises live
        /// filtering and drag-to-Charts for Time Series products.
        /// </summary>
        internal const string TOOLTIP_COUNTS = "<b>The Counts Panel</b>\r\n" +
            "This panel is your complete library of all available variables (or \"counts\") within the current product. It's where you \r\n" +
            "answer the core question, \"WHAT data do I want to analyze?\".\r\n" +
            "\r\n" +
            "<b>How to Use:</b>\r\n" +
            "Expand any group (like 'Race' or 'Income') to see the detailed variables inside. Check the box next to a variable to instantly \r\n" +
            "add its corresponding column to the Data table. To find a specific metric in products with thousands of variables, just start \r\n" +
            "typing in the Filter box at the top—the list will update in real-time to show only matching items.\r\n" +
            "\r\n" +
            "<b>Tip:</b>\r\n" +
            "For Time Series products, you can drag any variable from this list directly onto the Charts panel to create a trend chart. For \r\n" +
            "quick selections, use the main Counts menu to perform actions like 'Select All' or 'Invert Selection'.";

        /// <summary>
        /// Documents Ctrl-click on a sorted header as the way to clear sorting, and cell clicks
        /// feeding the Details panel; both are statements about grid behaviour that this text has
        /// to keep matching.
        /// </summary>
        internal const string TOOLTIP_DATA = "<b>The Data Panel</b>\r\n" +
            "This is the central data grid where your selections from the Areas and Counts panels come to life. Each row represents a \r\n" +
            "selected geography, and each column represents a selected variable, giving you a powerful spreadsheet-like view of the data.\r\n" +
            "\r\n" +
            "<b>How to Use:</b>\r\n" +
            "Sort the data by clicking on any column header; click again to reverse the order. To remove the sort and return to the default \r\n" +
            "order, <b>Ctrl-click</b> the sorted column header. This is a powerful way to quickly find geographies with the highest or lowest \r\n" +
            "values for any metric. Clicking on any row will select that geography and highlight its corresponding feature on the Map, making \r\n" +
            "it easy to locate visually.\r\n" +
            "\r\n" +
            "<b>Tip:</b>\r\n" +
            "Clicking any individual data cell will instantly update the Details panel with that variable's full description and value. For \r\n" +
            "Time Series products, you can also drag a cell from this table directly onto the Charts panel to create a new trend chart.";

        /// <summary>
        /// Bold tags pick out the mode names Toggle, Radius, Bounds and Thematic Map; if modes are
        /// added or renamed in the map toolbar, this text needs the same change.
        /// </summary>
        internal const string TOOLTIP_MAP = "<b>The Map Panel</b>\r\n" +
            "This panel provides a powerful, interactive map for visualizing your selected geographies. It serves as both a presentation tool \r\n" +
            "and a primary way to interact with your data, allowing you to see spatial patterns and make selections directly.\r\n" +
            "\r\n" +
            "<b>How to Use:</b>\r\n" +
            "In the default 'Toggle' mode, you can <b>click</b> any geography to add it to your selection or <b>Ctrl-click</b> to remove it. Use the toolbar \r\n" +
            "above the map to switch to other selection modes, like <b>Radius</b> or <b>Bounds</b>, to select many geographies at once. The most powerful \r\n" +
            "feature is the <b>Thematic Map</b> mode, which allows you to color the map based on any variable from your data table, instantly revealing \r\n" +
            "geographic trends.\r\n" +
            "\r\n" +
            "<b>Tip:</b>\r\n" +
            "The Map and the Data table are deeply connected. Clicking a geography on the map will highlight its row in the table, and \r\n" +
            "clicking a row in the table will highlight its feature on the map. Use this two-way link to seamlessly switch between spatial \r\n" +
            "and tabular analysis.";

        /// <summary>
        /// The Time Series part gets its own bold heading instead of Tip, since it describes a
        /// different mode of the same panel.
        /// </summary>
        internal const string TOOLTIP_DETAILS = "<b>The Details Panel</b>\r\n" +
            "This panel acts as your data dictionary, providing in-depth information for the currently active geography. It's the best place to \r\n" +
            "understand the exact meaning of each variable and to explore historical trends.\r\n" +
            "\r\n" +
            "<b>How to Use:</b>\r\n" +
            "The panel displays a complete list of all available variables, grouped by topic. Clicking any data cell in the main <b>Data</b> table will \r\n" +
            "instantly update this panel to show that variable's full description and its precise value for the selected geography.\r\n" +
            "\r\n" +
            "<b>Time Series Feature:</b>\r\n" +
            "For Time Series products, this panel transforms into a powerful trend analysis tool. It displays the values for the active geography \r\n" +
            "across <b>all available time periods</b> in a single table. The column corresponding to the currently selected Period in the main toolbar \r\n" +
            "will be highlighted for easy reference.";

        /// <summary>
        /// The four metric lines are indented with four spaces to read as a list, as no list tag is
        /// used; the SUM entry relates to the Weight By tooltip below, which says SUM is switched
        /// off for weighted variables.
        /// </summary>
        internal const string TOOLTIP_SUMMARY = "<b>The Summary Panel</b>\r\n" +
            "This panel is your on-the-fly statistical calculator. It automatically computes summary statistics for any group of geographies you have \r\n" +
            "selected in the <b>Areas</b> panel, saving you the effort of exporting data for basic calculations.\r\n" +
            "\r\n" +
            "<b>How to Use:</b>\r\n" +
            "For every variable you've chosen in the <b>Counts</b> panel, this table instantly displays four key metrics calculated across all your selected geographies:\r\n" +
            "\r\n" +
            "    <b>SUM:</b> The total value.\r\n" +
            "    <b>AVG:</b> The average value.\r\n" +
            "    <b>MIN:</b> The minimum value found among the geographies.\r\n" +
            "    <b>MAX:</b> The maximum value found among the geographies.\r\n" +
            "\r\n" +
            "<b>Tip:</b>\r\n" +
            "Use this panel to get quick answers to big questions. For example, select several counties to instantly see their total combined population (SUM), \r\n" +
            "the average population per county (AVG), and the range between the smallest and largest county (MIN/MAX).";

        /// <summary>
        /// Gives the usual coefficient range from -1.0 to +1.0 and names Pearson as the default
        /// method, so changing the default coefficient means changing this text.
        /// </summary>
        internal const string TOOLTIP_CORRELATIONS = "<b>The Correlations Panel</b>\r\n" +
            "This powerful analytical tool allows you to explore the statistical relationship between multiple numeric variables across your selected geographies.\r\n" +
            "It displays the results in a correlation matrix, where each cell shows the calculated coefficient for a pair of variables. Values range \r\n" +
            "from -1.0 (a perfect negative correlation) to +1.0 (a perfect positive correlation), with a value near 0 indicating no linear relationship.\r\n" +
            "\r\n" +
            "<b>How to Use:</b>\r\n" +
            "Begin by clicking the Select Variables button to choose the variables you want to analyze from the list of currently active counts. \r\n" +
            "Next, use the Coefficient dropdown to select your desired statistical method (Pearson is the default). The matrix will update automatically by default. \r\n" +
            "You can toggle the Auto-Refresh switch to OFF if you are selecting many variables and prefer to update the matrix manually by clicking the Refresh button.\r\n" +
            "\r\n" +
            "<b>Tip:</b>\r\n" +
            "Use this panel as a discovery tool. High correlation values (either positive or negative) can suggest strong relationships between variables. This is \r\n" +
            "an excellent first step before building a predictive model or to better understand the underlying demographic structure of your selected geographies.";

        /// <summary>
        /// Lists three chart interactions on indented lines and describes Drill Down as unavailable
        /// on the outermost ring.
        /// </summary>
        internal const string TOOLTIP_CHARTS = "<b>The Charts Panel</b>\r\n" +
            "This panel brings your data to life with dynamic, interactive visualizations. We use powerful <b>Sunburst Charts</b>, which are designed \r\n" +
            "to let you explore hierarchical data (like race broken down into detailed sub-categories) in an intuitive way. Each chart automatically \r\n" +
            "updates to reflect the currently selected geography.\r\n" +
            "\r\n" +
            "<b>How to Use:</b>\r\n" +
            "Use the 'Chart Library' button to select and open the charts you want to see. These charts are fully interactive, allowing you to explore different levels of detail:\r\n" +
            "\r\n" +
            "    <b>Drill Down</b>: Click on any segment (except in the outermost ring) to zoom in and explore its sub-categories. This allows you to navigate deeper into your data.\r\n" +
            "    <b>Drill Up</b>: Click on the center circle of the chart to return one level up in the hierarchy.\r\n" +
            "    <b>View Details</b>: Hover over any segment to see a tooltip with its exact value and percentage.\r\n" +
            "\r\n" +
            "<b>Tip:</b>\r\n" +
            "Don't forget to use the toolbar buttons! You can 'Close All' charts at once or use 'Equalize Chart Sizes' to create a clean, uniform dashboard. \r\n" +
            "For Time Series products, this is also where you can create powerful trend charts to analyze changes over time.";

        /// <summary>
        /// Has no How to Use section; it explains how to read the cluster profiles and the side
        /// effects of a run, a Cluster ID column in the Data table and categorical colours on the
        /// Map.
        /// </summary>
        internal const string TOOLTIP_CLUSTERING = "<b>The Clustering Panel</b>\r\n" +
            "This powerful tool automatically groups your selected geographies into distinct clusters based on the data variables you choose. It's the perfect way to perform \r\n" +
            "market segmentation, identify different types of neighborhoods, and uncover the underlying structure of your data.\r\n" +
            "\r\n" +
            "<b>Interpreting the Results:</b>\r\n" +
            "After running the analysis, this panel displays the <b>profile of each cluster</b>. The table shows the average value of each variable for all geographies within\r\n" +
            "that cluster. Use this profile to understand the unique characteristics of each group (e.g., Cluster 1 might be characterized by high income and older age, while \r\n" +
            "Cluster 2 might have lower income but a younger population).\r\n" +
            "\r\n" +
            "Simultaneously, a new Cluster ID column is added to the Data table, and the Map is updated with categorical colors to show the spatial distribution of your newly \r\n" +
            "created segments.";

        /// <summary>
        /// Refers to the correlation matrix above it, and its last bullet ties point colours to an
        /// earlier cluster run, linking it to the clustering panel.
        /// </summary>
        internal const string TOOLTIP_CORRELATIONS_SCATTER_PLOT = "<b>Scatter Plot Visualization</b>\r\n" +
            "This chart provides a visual representation of the correlation between the two variables you selected in the matrix above. Each point on the plot represents one \r\n" +
            "of your selected geographies, allowing you to see the overall pattern, identify outliers, and assess the strength of the relationship visually.\r\n" +
            "\r\n" +
            "<b>How to Use:</b>\r\n" +
            "    Select a cell in the correlation matrix to display the corresponding scatter plot.\r\n" +
            "    Hover over any point to see a tooltip with the geography's name and its precise values.\r\n" +
            "    Click on any point to highlight that geography in the Data table and on the Map.\r\n" +
            "    If a cluster analysis has been performed, the points will be colored by their Cluster ID, allowing you to see how different segments behave within the correlation\r\n";

        /// <summary>
        /// Bullets use two-space indents rather than four, and the axis bullet's continuation line
        /// is indented further to show it belongs to the same point.
        /// </summary>
        internal const string TOOLTIP_CLUSTERING_SCATTER_PLOT = "<b>Cluster Visualization</b>\r\n" +
            "This scatter plot is a powerful tool for understanding and interpreting your cluster analysis. It allows you to visually inspect how your geographies are grouped \r\n" +
            "based on the variables you've chosen.\r\n" +
            "\r\n" +
            "<b>How to Use:</b>\r\n" +
            "  The plot automatically displays the distribution of your clusters. Each colored point represents a geography, belonging to the cluster of the same color in the profile table.\r\n" +
            "  Use the X Axis and Y Axis dropdowns at the top to dynamically change the variables on the plot. This allows you to explore how your clusters relate to each other across \r\n" +
            "    different demographic dimensions, not just the ones used for the analysis.\r\n" +
            "  Like other charts, you can hover over points for details and click to locate them in the main application.";

        /// <summary>
        /// Uses The Report and Next Steps headings in place of How to Use and Tip, and refers to
        /// toolbar buttons that add Prediction and Diagnostic columns to the Data table.
        /// </summary>
        internal const string TOOLTIP_KEYDRIVERS = "<b>The Key Drivers Panel</b>\r\n" +
            "This is your advanced modeling workbench for performing regression analysis. It helps you understand the statistical influence of various demographic factors on your chosen \r\n" +
            "outcome. For <b>Time Series</b> products, it also allows you to build and apply predictive models for forecasting.\r\n" +
            "\r\n" +
            "<b>The Report:</b>\r\n" +
            "After running an analysis, this panel displays a comprehensive report. It starts with an Executive Summary, showing the model's overall performance and a ranked list of the \r\n" +
            "key drivers. For deeper analysis, you can expand the Advanced Statistical Details section to see the full professional output.\r\n" +
            "\r\n" +
            "<b>Next Steps:</b>\r\n" +
            "Use the buttons on the toolbar to generate new columns in the Data table based on your model. You can create a Prediction Column to see the model's predicted values for each \r\n" +
            "geography or generate Diagnostic Columns (like residuals) to identify outliers and assess model fit.";

        /// <summary>
        /// Numeric identifier of the welcome message; the caption, text, button label and product
        /// code below form one group with it.
        /// </summary>
        internal const int WELCOME_MESSAGE_ID = 777777777;
        internal const string WELCOME_MESSAGE_CAPTION = "Welcome to the <b>TorneRen Library</b>";
        /// <summary>
        /// Unlike the other strings this one uses &lt;p&gt; paragraph tags along with \r\n, and
        /// escaped quotes around the product name; the dash inside is a literal character in the
        /// source.
        /// </summary>
        internal const string WELCOME_MESSAGE_TEXT = "<p>This is your new, unified library for all TorneRen data products. From here, you can install, manage, and run all your datasets—from historical census data to our latest proprietary projections.</p>\r\n\r\n" +
            "<p>To get started, we've made the \"Census 2020 Demographic Profile\" product available to you for free. Click the button below to begin!</p>";
        internal const string WELCOME_MESSAGE_BUTTON = "Get Started";
        /// <summary>
        /// Product code string grouped with the welcome message's button label.
        /// </summary>
        internal const string WELCOME_MESSAGE_TARGET_PRODUCT = "DP2020_US";

        /// <summary>
        /// Three separate version strings, one each for the BAR, DOCK and DOC UI, held as strings
        /// so each can be changed on its own.
        /// </summary>
        internal const string BAR_UI_VERSION = "1";
        internal const string DOCK_UI_VERSION = "1";
        internal const string DOC_UI_VERSION = "1";

        /// <summary>
        /// Header tooltips for the Details pane columns; each starts with the column name in bold,
        /// then a blank line, then the explanation.
        /// </summary>
        internal const string TOOLTIP_DETAILSPANE_COUNT = "<b>Count</b>\r\n\r\nThe unique identifier for each variable or group. This code is used when referencing the variable in formulas for calculated columns.";
        internal const string TOOLTIP_DETAILSPANE_DESCRIPTION = "<b>Description</b>\r\n\r\nThe full, unabbreviated description of the variable or group. This provides the complete context for the identifier in the 'Count' column.";
        /// <summary>
        /// The worked example, a percentage weighted by Total Population, shows why a simple
        /// average of rates misleads; the text also commits the Summary panel to hiding SUM for
        /// weighted variables.
        /// </summary>
        internal const string TOOLTIP_DETAILSPANE_WEIGHTBY = "<b>Weight By</b>\r\n\r\n" +
            "Specifies the weighting variable used to calculate a correct <b>weighted average</b> in the Summary panel. This is essential for variables\r\n" +
            "that are rates or percentages.\r\n" +
            "\r\n" +
            "<b>Example</b>: If you create a column for % of Population Under 18, its 'Weight By' column should be Total Population. This ensures that \r\n" +
            "the average percentage across multiple geographies is properly weighted by population size and not just a simple average of the percentages. \r\n" +
            "It also disables the meaningless SUM calculation for this variable.";
    }
}
