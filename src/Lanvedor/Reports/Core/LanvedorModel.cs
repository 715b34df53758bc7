/*
 * Immutable record types that describe data trees: summary-level hierarchies, geography nodes,
 * count nodes and chart definitions. Each record has a hand-written positional constructor that
 * assigns its properties through one tuple. It also has a matching Deconstruct, so instances can
 * be unpacked positionally. Several records nest arrays of their own type, which makes recursive
 * trees. With default System.Text.Json options, the lowercase property names serialize unchanged
 * as JSON member names.
 */
using System.Runtime.CompilerServices;
using System.Text.Json;
using System.Text.Json.Serialization;
using DataContainers;

namespace Lanvedor.Reports.Core;

/// <summary>
/// One node of a summary-level tree; subnodes holds child nodes of the same type, so the tree can
/// go to any depth. Record equality compares these array properties by reference, not element by
/// element.
/// </summary>
public sealed record SummaryLevelHierarchyNode
{
    public string summaryLevelId { get; init; }
    public string[] hierarchy { get; init; }
    public SummaryLevelHierarchyNode[] subnodes { get; init; }

    /// <summary>
    /// Arguments are stored as given, with no null or length checks, so a null array stays null.
    /// </summary>
    public SummaryLevelHierarchyNode(string summaryLevelId, string[] hierarchy, SummaryLevelHierarchyNode[] subnodes) =>
        (this.summaryLevelId, this.hierarchy, this.subnodes) = (summaryLevelId, hierarchy, subnodes);

    /// <summary>
    /// Allows positional unpacking such as var (id, path, children) = node, in constructor
    /// parameter order.
    /// </summary>
    public void Deconstruct(out string summaryLevelId, out string[] hierarchy, out SummaryLevelHierarchyNode[] subnodes) =>
        (summaryLevelId, hierarchy, subnodes) = (this.summaryLevelId, this.hierarchy, this.subnodes);
}

/// <summary>
/// Holds two separate root lists of the same node type, one under fullView and one under
/// simpleView.
/// </summary>
public sealed record SummaryLevelHierarchies
{
    public SummaryLevelHierarchyNode[] fullView { get; init; }
    public SummaryLevelHierarchyNode[] simpleView { get; init; }

    public SummaryLevelHierarchies(SummaryLevelHierarchyNode[] fullView, SummaryLevelHierarchyNode[] simpleView) =>
        (this.fullView, this.simpleView) = (fullView, simpleView);

    public void Deconstruct(out SummaryLevelHierarchyNode[] fullView, out SummaryLevelHierarchyNode[] simpleView) =>
        (fullView, simpleView) = (this.fullView, this.simpleView);
}

/// <summary>
/// The four int properties are stored exactly as passed; nothing here checks that a first value is
/// not greater than its matching last value.
/// </summary>
public sealed record GeographyHierarchyNodeInfo
{
    public string key { get; init; }
    public string name { get; init; }
    public int firstChild { get; init; }
    public int lastChild { get; init; }
    public int firstGrandchild { get; init; }
    public int lastGrandchild { get; init; }

    public GeographyHierarchyNodeInfo(string key, string name, int firstChild, int lastChild, int firstGrandchild, int lastGrandchild) =>
        (this.key, this.name, this.firstChild, this.lastChild, this.firstGrandchild, this.lastGrandchild) = (key, name, firstChild, lastChild, firstGrandchild, lastGrandchild);

    public void Deconstruct(out string key, out string name, out int firstChild, out int lastChild, out int firstGrandchild, out int lastGrandchild) =>
        (key, name, firstChild, lastChild, firstGrandchild, lastGrandchild) = (this.key, this.name, this.firstChild, this.lastChild, this.firstGrandchild, this.lastGrandchild);
}

/// <summary>
/// Pairs a key string with an int position and does no validation of either.
/// </summary>
public sealed record GeographyIndexEntry
{
    public string key { get; init; }
    public int position { get; init; }

    public GeographyIndexEntry(string key, int position) => (this.key, this.position) = (key, position);

    public void Deconstruct(out string key, out int position) => (key, position) = (this.key, this.position);
}

public sealed record CountNodeInformation
{
    public string key { get; init; }
    public string name { get; init; }
    /// <summary>
    /// Routes JSON reading and writing of this property through
    /// RangeList&lt;int&gt;.RangeListJsonConverter instead of the serializer's default handling.
    /// </summary>
    [JsonConverter(typeof(RangeList<int>.RangeListJsonConverter))]
    public RangeList<int> ranges { get; init; }
    /// <summary>
    /// counts carries this node's own entries, while subnodes recurses into child count nodes.
    /// </summary>
    public CountInformation[] counts { get; init; }
    public CountNodeInformation[] subnodes { get; init; }

    public CountNodeInformation(string key, string name, RangeList<int> ranges, CountInformation[] counts, CountNodeInformation[] subnodes) =>
        (this.key, this.name, this.ranges, this.counts, this.subnodes) = (key, name, ranges, counts, subnodes);

    public void Deconstruct(out string key, out string name, out RangeList<int> ranges, out CountInformation[] counts, out CountNodeInformation[] subnodes) =>
        (key, name, ranges, counts, subnodes) = (this.key, this.name, this.ranges, this.counts, this.subnodes);
}

/// <summary>
/// Unlike the other records here, this one is not sealed, so other records may derive from it.
/// </summary>
public record ChartInformation
{
    public string[] appliesTo { get; init; }
    public string shortName { get; init; }
    public string fullName { get; init; }
    public string textPattern { get; init; }
    public ChartItem[] chartItems { get; init; }

    public ChartInformation(string[] appliesTo, string shortName, string fullName, string textPattern, ChartItem[] chartItems) =>
        (this.appliesTo, this.shortName, this.fullName, this.textPattern, this.chartItems) = (appliesTo, shortName, fullName, textPattern, chartItems);

    public void Deconstruct(out string[] appliesTo, out string shortName, out string fullName, out string textPattern, out ChartItem[] chartItems) =>
        (appliesTo, shortName, fullName, textPattern, chartItems) = (this.appliesTo, this.shortName, this.fullName, this.textPattern, this.chartItems);
}

/// <summary>
/// subitems nests further chart items of the same type; countKey is a plain string that is not
/// checked against anything here.
/// </summary>
public sealed record ChartItem
{
    public string shortName { get; init; }
    public string fullName { get; init; }
    public string countKey { get; init; }
    public ChartItem[] subitems { get; init; }

    public ChartItem(string shortName, string fullName, string countKey, ChartItem[] subitems) =>
        (this.shortName, this.fullName, this.countKey, this.subitems) = (shortName, fullName, countKey, subitems);

    public void Deconstruct(out string shortName, out string fullName, out string countKey, out ChartItem[] subitems) =>
        (shortName, fullName, countKey, subitems) = (this.shortName, this.fullName, this.countKey, this.subitems);
}
