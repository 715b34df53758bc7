/*
 * Immutable record describing one dataset: its name, its default summary level, component,
 * iteration and time series strings, and its table sources, hierarchies, dictionaries, charts and
 * display options.
 */
namespace Lanvedor.Reports.Core
{
    public sealed record Dataset
        (string name, string defaultSummaryLevel, string defaultGeographicComponent, string defaultCharacteristicIteration,
        TableSourceInformation[] tableSources, SummaryLevelHierarchies summaryLevelHierarchies, GeographicComponentInformation[] geographicComponents,
        CharacteristicIterationInformation[] characteristicIterations, DataDictionary[] dataDictionaries, ChartInformation[] charts, DisplayOptions displayOptions,
        string[] timeSeries, string defaultTimeSeries);
}
