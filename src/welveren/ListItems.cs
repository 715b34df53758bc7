using Lanvedor.Reports.Core;

namespace welveren
{
    /// <summary>
    /// An item of the Data Control's summary level combo: the level's name, indented by its depth
    /// in the dataset's hierarchy.
    /// </summary>
    internal sealed class SummaryLevelListItem(SummaryLevelInformation info, SummaryLevelHierarchyNode node, int level)
    {
        internal readonly SummaryLevelInformation info = info;
        internal readonly SummaryLevelHierarchyNode node = node;

        public override string ToString() => new string(' ', 4 * level) + info.name;
    }

    /// <summary>
    /// An item of the geographic component combo.
    /// </summary>
    internal sealed class GeographicComponentListItem(GeographicComponentInformation geoComp)
    {
        internal readonly GeographicComponentInformation geoComp = geoComp;

        public override string ToString() => geoComp.name;
    }

    /// <summary>
    /// An item of the characteristic iteration combo, indented by its depth among the iterations.
    /// </summary>
    internal sealed class CharacteristicIterationListItem(CharacteristicIterationInformation charIter, int level)
    {
        internal readonly CharacteristicIterationInformation charIter = charIter;

        public override string ToString() => new string(' ', 4 * level) + charIter.name;
    }
}
