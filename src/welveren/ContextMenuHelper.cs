/*
 * Builds the application's right-click menus from a fixed set of command objects. Each command
 * inspects a list of context objects, such as geography indices, variables or map pushpins, and
 * the type of the pane that raised the menu. A static constructor finds every concrete nested
 * Command subclass by reflection, creates one instance of each and sorts them by category, scope
 * and priority. PopulateMenu walks that sorted array and asks each command through CanExecute
 * whether it applies and what its caption is. It adds an item for each command that applies, and
 * the item later passes the binding context returned by CanExecute to Execute. Most actual work is
 * delegated to RequestHost.Instance or MapPane.Instance.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using DataContainers;
using DevExpress.Utils.Menu;
using DevExpress.Utils.Svg;
using DevExpress.XtraMap;
using welveren.Controls;
using welveren.DataManagement;
using Lanvedor.Reports;
using Lanvedor.Reports.Core;
using MiscUtils;
using Utils.Hierarchy;

namespace welveren
{
    /// <summary>
    /// Holds the command catalogue and the single entry point PopulateMenu. The reflection scan in
    /// the static constructor looks only at types nested in this class, so a command takes part in
    /// menus only if it is declared here.
    /// </summary>
    static class ContextMenuHelper
    {
        /// <summary>
        /// Second sort key after CommandCategory. Within one category, scopes appear in the
        /// declared order: Variable, Geography, TimeSeries, Map. No command class here reports
        /// TimeSeries.
        /// </summary>
        internal enum CommandScope { Variable, Geography, TimeSeries, Map }

        /// <summary>
        /// Primary sort key for the menu. The declared order is the order of the menu sections. No
        /// command class here reports Export.
        /// </summary>
        internal enum CommandCategory { DataAndSelection, Analysis, Visualization, ObjectManagement, Export }

        /// <summary>
        /// Contract every menu entry implements. CanExecute runs each time a menu is built and must
        /// assign both out values on every path. When it returns true, name becomes the caption and
        /// bindingContext is the object later handed to Execute on click. Execute therefore
        /// receives that binding context rather than the raw context list, and most implementations
        /// type-test it before acting.
        /// </summary>
        abstract class Command
        {
            internal abstract void Execute(object? sender, object? context, Type? source);

            /// <summary>
            /// context holds whatever objects the calling pane supplied, in any order, and source
            /// is the pane type, possibly null. Implementations look for what they need with type
            /// tests, so unrelated objects in the list are ignored.
            /// </summary>
            internal abstract bool CanExecute(IReadOnlyList<object> context, Type? source, out string name, out object bindingContext);

            internal abstract CommandScope Scope { get; }

            internal abstract CommandCategory Category { get; }

            /// <summary>
            /// Third sort key, compared only among commands that share a category and a scope.
            /// Equal values occur and are allowed.
            /// </summary>
            internal abstract int Priority { get; }

            /// <summary>
            /// Null gives a menu item without an image; overrides return images from
            /// ResourceHelper.
            /// </summary>
            internal virtual SvgImage? Icon => null;
        }

        /// <summary>
        /// Shared CanExecute flow for commands that act on geographies. It finds the indices in the
        /// context, lets the subclass filter them, rejects an empty result, and picks the singular
        /// or plural caption. The integers are indices into the list returned by GetAreaList, and
        /// the subclasses read key, name or display text from that list by index.
        /// </summary>
        abstract class GeographyCommandBase : Command
        {
            protected abstract string GetCommandName(IReadOnlyList<int> geos);

            protected abstract string GetCommandName(int geo);

            internal override CommandScope Scope => CommandScope.Geography;

            /// <summary>
            /// Subclasses override this to narrow the list, for example to geographies not yet
            /// selected. Returning null or an empty list hides the command.
            /// </summary>
            protected virtual IReadOnlyList<int>? FindContext(IReadOnlyList<object> context)
            {
                return FindGeoContext(context);
            }

            /// <summary>
            /// An int list anywhere in the context takes precedence over a lone int, and a lone int
            /// is wrapped in a one-element array. For example, the context {"x", 7} gives [7],
            /// while {7, new[] {3, 4}} gives [3, 4]. The method returns null when neither is
            /// present. It is also used by the look-alike command, which does not derive from this
            /// class.
            /// </summary>
            internal static IReadOnlyList<int>? FindGeoContext(IReadOnlyList<object> context)
            {
                IReadOnlyList<int>? geoList = context.FirstOrDefault(obj => obj is IReadOnlyList<int>) as IReadOnlyList<int>;
                if (geoList == null)
                {
                    // FirstOrDefault yields null when no boxed int is present, and converting null
                    // to int? gives null instead of throwing.
                    int? g = (int?) context.FirstOrDefault(obj => obj is int);
                    if (g != null)
                        geoList = new[] {g.Value};
                }

                return geoList;
            }

            /// <summary>
            /// Both out values are assigned on the failure path as C# requires. The dummy object
            /// assigned there is never used, because PopulateMenu creates no item when this returns
            /// false.
            /// </summary>
            internal override bool CanExecute(IReadOnlyList<object> context, Type? source, out string name, out object bindingContext)
            {
                IReadOnlyList<int>? cont = FindContext(context);
                if (cont == null || !CanExecute(cont, source))
                {
                    name = string.Empty;
                    bindingContext = new object();
                    return false;
                }

                // A count of 1 chooses the singular caption, which usually looks the geography up
                // by index. Any larger count uses the plural caption, so three indices give "Copy
                // Geography Codes (3)".
                name = cont.Count == 1 ? GetCommandName(cont[0]) : GetCommandName(cont);
                // The filtered list, not the original context, becomes the click argument. Execute
                // therefore acts on exactly the items counted or named in the caption.
                bindingContext = cont;
                return true;
            }

            /// <summary>
            /// Default rule: at least one geography. Empty lists arise when a FindContext override
            /// filters everything out.
            /// </summary>
            protected virtual bool CanExecute(IReadOnlyList<int> geos, Type? source)
            {
                return geos.Count > 0;
            }

            /// <summary>
            /// Resolves the geography list for the current summary level. It takes the current
            /// summary level id from the host, flattens the dataset's summary-level hierarchy tree,
            /// finds the node with that id, and uses the last entry of the node's hierarchy path as
            /// the level name. That name selects both the area list and the display way, falling
            /// back to the dataset's default display when geoDisplay has no entry for it. It throws
            /// InvalidOperationException without a host, and First throws when no node carries the
            /// id. Every caption and every execution calls it afresh.
            /// </summary>
            internal static IReadOnlyList<GeographyHierarchyNodeInfo> GetAreaList(out EntityDisplayWay dw)
            {
                RequestHost? instance = RequestHost.Instance;
                if (instance == null)
                    throw new InvalidOperationException();
                string slid = instance.GetSummaryLevelInformation().id;
                Dataset ds = instance.GetDataset();
                string[] hier = ds.summaryLevelHierarchies.fullView
                    .Flatten(n => n.subnodes)
                    .First(item => item.summaryLevelId == slid)
                    .hierarchy;
                // The last path entry is the level used for lookups; for example, a path ending in
                // "Tract" asks the host for the "Tract" area list and the "Tract" display way.
                string name = hier[hier.Length - 1];
                IReadOnlyList<GeographyHierarchyNodeInfo> geoInfos = instance.GetAreaList(name);
                dw = ds.displayOptions.geoDisplay.TryGetValue(name, out EntityDisplayWay value) ? value : ds.displayOptions.defaultGeoDisplay;
                return geoInfos;
            }

            protected GeographyCommandBase()
            {
            }
        }

        /// <summary>
        /// Copies the key of each referenced geography to the clipboard as one comma-separated
        /// string, in the order of the binding list.
        /// </summary>
        sealed class GeographyCommandCopyKey : GeographyCommandBase
        {
            internal override CommandCategory Category => CommandCategory.DataAndSelection;
            internal override int Priority => 10;

            protected override string GetCommandName(IReadOnlyList<int> geos) => $"Copy Geography Codes ({geos.Count})";

            /// <summary>
            /// Looks the single geography's key up by index while the menu is being built, so any
            /// exception from GetAreaList surfaces at that point rather than on click.
            /// </summary>
            protected override string GetCommandName(int geo) => $"Copy Geography Code ('{GetAreaList(out _)[geo].key}')";

            internal override void Execute(object? sender, object? context, Type? source)
            {
                // The host is required here because GetAreaList throws without it. With no host
                // the click does nothing.
                if (context is IReadOnlyList<int> geos && RequestHost.Instance != null)
                {
                    IReadOnlyList<GeographyHierarchyNodeInfo> geoInfos = GetAreaList(out _);
                    // The clipboard is cleared first and then given the joined text. For example,
                    // indices [4, 9] whose keys are "A1" and "B2" produce "A1,B2".
                    System.Windows.Forms.Clipboard.Clear();
                    System.Windows.Forms.Clipboard.SetText(string.Join(",", geos.Select(geoIdx => geoInfos[geoIdx].key)));
                }
            }
        }

        /// <summary>
        /// Same flow as the key command, but joins the name field of each area.
        /// </summary>
        sealed class GeographyCommandCopyName : GeographyCommandBase
        {
            internal override CommandCategory Category => CommandCategory.DataAndSelection;
            internal override int Priority => 20;

            protected override string GetCommandName(IReadOnlyList<int> geos) => $"Copy Geography Names ({geos.Count})";

            protected override string GetCommandName(int geo) => $"Copy Geography Name ('{GetAreaList(out _)[geo].name}')";

            internal override void Execute(object? sender, object? context, Type? source)
            {
                if (context is IReadOnlyList<int> geos && RequestHost.Instance != null)
                {
                    IReadOnlyList<GeographyHierarchyNodeInfo> geoInfos = GetAreaList(out _);
                    System.Windows.Forms.Clipboard.Clear();
                    System.Windows.Forms.Clipboard.SetText(string.Join(",", geos.Select(geoIdx => geoInfos[geoIdx].name)));
                }
            }
        }

        /// <summary>
        /// Offers selection only for geographies not yet selected. The caption's count and the list
        /// passed to SelectGeographies therefore both exclude indices that are already selected.
        /// </summary>
        sealed class GeographyCommandAddToSelection : GeographyCommandBase
        {
            protected override IReadOnlyList<int>? FindContext(IReadOnlyList<object> context)
            {
                IReadOnlyList<int>? baseResult = base.FindContext(context);
                if (baseResult == null)
                    return null;
                // Comparing with == false drops every index when there is no host, because the
                // null-conditional result is then null. The resulting empty list makes CanExecute
                // return false.
                return baseResult.Where(geoIdx => RequestHost.Instance?.IsGeoSelected(geoIdx) == false).ToList();
            }

            internal override CommandCategory Category => CommandCategory.DataAndSelection;
            internal override int Priority => 30;

            protected override string GetCommandName(IReadOnlyList<int> geos) => $"Select Geographies ({geos.Count})";

            /// <summary>
            /// The caption uses the display form chosen by GetAreaList's display way rather than
            /// the raw key or name.
            /// </summary>
            protected override string GetCommandName(int geo)
            {
                IReadOnlyList<GeographyHierarchyNodeInfo> geoInfos = GetAreaList(out EntityDisplayWay dw);
                return $"Select Geography '{GeoPane.GetEntityDisplayName(geoInfos[geo], dw)}'";
            }

            internal override void Execute(object? sender, object? context, Type? source)
            {
                // true asks the host to add these indices to the selection; the deselect command
                // passes false for the same call.
                if (context is IReadOnlyList<int> geos)
                    RequestHost.Instance?.SelectGeographies(geos, true);
            }
        }

        /// <summary>
        /// Mirror of the add command. It keeps only indices the host reports as selected, and ==
        /// true makes a missing host empty the list as well.
        /// </summary>
        sealed class GeographyCommandRemoveFromSelection : GeographyCommandBase
        {
            protected override IReadOnlyList<int>? FindContext(IReadOnlyList<object> context)
            {
                IReadOnlyList<int>? baseResult = base.FindContext(context);
                if (baseResult == null)
                    return null;
                return baseResult.Where(geoIdx => RequestHost.Instance?.IsGeoSelected(geoIdx) == true).ToList();
            }

            internal override CommandCategory Category => CommandCategory.DataAndSelection;
            internal override int Priority => 40;

            protected override string GetCommandName(IReadOnlyList<int> geos) => $"Deselect Geographies ({geos.Count})";

            protected override string GetCommandName(int geo)
            {
                IReadOnlyList<GeographyHierarchyNodeInfo> geoInfos = GetAreaList(out EntityDisplayWay dw);
                return $"Deselect Geography '{GeoPane.GetEntityDisplayName(geoInfos[geo], dw)}'";
            }

            internal override void Execute(object? sender, object? context, Type? source)
            {
                if (context is IReadOnlyList<int> geos)
                    RequestHost.Instance?.SelectGeographies(geos, false);
            }
        }

        /// <summary>
        /// Derives from Command directly because it needs both a geography and any variables
        /// present in the context. It is offered only when exactly one geography index is found;
        /// variables are optional.
        /// </summary>
        sealed class GeographyCommandFindLookAlikes : Command
        {
            internal override CommandCategory Category => CommandCategory.Analysis;

            internal override int Priority => 10;

            internal override CommandScope Scope => CommandScope.Geography;

            internal override void Execute(object? sender, object? context, Type? source)
            {
                // Only the Context record built in CanExecute is acted on; any other object is
                // ignored.
                if (context is Context ctxt)
                    RequestHost.Instance?.FindLookAlikes(ctxt.geo, ctxt.vars);
            }

            internal override bool CanExecute(IReadOnlyList<object> context, Type? source, out string name, out object bindingContext)
            {
                name = string.Empty;
                bindingContext = new object();
                IReadOnlyList<int>? geoList = GeographyCommandBase.FindGeoContext(context);
                IReadOnlyList<IVariable>? varList = VariableCommandBase.FindVarContext(context);
                // Two or more geographies, or none, hide the command. A missing variable list
                // becomes an empty array, so the record never holds null variables.
                if (geoList != null && geoList.Count == 1)
                {
                    IReadOnlyList<GeographyHierarchyNodeInfo> geoInfos = GeographyCommandBase.GetAreaList(out EntityDisplayWay dw);
                    name = $"Find Look-Alikes for '{GeoPane.GetEntityDisplayName(geoInfos[geoList[0]], dw)}'...";
                    bindingContext = new Context(geoList[0], varList ?? Array.Empty<IVariable>());
                    return true;
                }
                return false;
            }

            /// <summary>
            /// Binding context pairing the single geography index with the variables found
            /// alongside it.
            /// </summary>
            sealed record Context(int geo, IReadOnlyList<IVariable> vars);
        }

        /// <summary>
        /// Places map commands in the Map scope, which sorts after Variable and Geography within
        /// each category.
        /// </summary>
        abstract class MapCommandBase : Command
        {
            internal override CommandScope Scope => CommandScope.Map;
        }

        /// <summary>
        /// Offered on any menu raised from MapPane, whatever the context holds. Execute passes null
        /// for both FindAddress arguments.
        /// </summary>
        sealed class MapCommandFindAddess : MapCommandBase
        {
            internal override CommandCategory Category => CommandCategory.ObjectManagement;
            internal override int Priority => 10;

            internal override bool CanExecute(IReadOnlyList<object> context, Type? source, out string name, out object bindingContext)
            {
                name = "Find Address...";
                bindingContext = new object();
                // This is an exact type comparison, so a pane type derived from MapPane or a null
                // source does not match.
                return source == typeof(MapPane);
            }

            internal override void Execute(object? sender, object? context, Type? source)
            {
                RequestHost.Instance?.FindAddress(null, null);
            }

            internal override SvgImage Icon => ResourceHelper.FindAddress;
        }

        /// <summary>
        /// Acts on the first MapPushpin in the context and copies its Text.
        /// </summary>
        sealed class MapCommandCopyAddress : MapCommandBase
        {
            internal override CommandCategory Category => CommandCategory.ObjectManagement;
            internal override int Priority => 13;

            internal override bool CanExecute(IReadOnlyList<object> context, Type? source, out string name, out object bindingContext)
            {
                MapPushpin? pin = (MapPushpin?) context.FirstOrDefault(item => item is MapPushpin);
                // Caption and binding text are built even with no pushpin, which gives an
                // empty-quoted caption, but the false return keeps them unused.
                name = $"Copy Address '{pin?.Text}'";
                bindingContext = pin?.Text ?? string.Empty;
                return pin != null;
            }

            internal override void Execute(object? sender, object? context, Type? source)
            {
                // The text captured in CanExecute is what gets copied; the pushpin itself is not
                // consulted again at click time.
                if (context is string addressKey)
                {
                    System.Windows.Forms.Clipboard.Clear();
                    System.Windows.Forms.Clipboard.SetText(addressKey);
                }
            }
        }

        /// <summary>
        /// Removes a marker using the pushpin's text as the key passed to RemoveAddress.
        /// </summary>
        sealed class MapCommandRemoveMarker : MapCommandBase
        {
            internal override CommandCategory Category => CommandCategory.ObjectManagement;
            internal override int Priority => 15;

            internal override bool CanExecute(IReadOnlyList<object> context, Type? source, out string name, out object bindingContext)
            {
                MapPushpin? pin = (MapPushpin?) context.FirstOrDefault(item => item is MapPushpin);
                name = $"Remove '{pin?.Text}'";
                bindingContext = pin?.Text ?? string.Empty;
                return pin != null;
            }

            internal override void Execute(object? sender, object? context, Type? source)
            {
                if (context is string addressKey)
                    RequestHost.Instance?.RemoveAddress(addressKey);
            }
        }

        sealed class MapCommandClearMarkers : MapCommandBase
        {
            internal override CommandCategory Category => CommandCategory.ObjectManagement;

            internal override int Priority => 20;

            internal override bool CanExecute(IReadOnlyList<object> context, Type? source, out string name, out object bindingContext)
            {
                name = "Clear Markers";
                bindingContext = new object();
                // Shown only from MapPane and only when at least one address exists. With no host,
                // the lifted comparison null > 0 is false, which hides the item.
                return source == typeof(MapPane) && RequestHost.Instance?.Addresses.Count > 0;
            }

            internal override void Execute(object? sender, object? context, Type? source)
            {
                RequestHost.Instance?.RemoveAllAddresses();
            }

            internal override SvgImage Icon => ResourceHelper.ClearMarkers;
        }

        /// <summary>
        /// The five map-mode and coordinate-tool commands share one rule: they are shown only from
        /// MapPane and only when the host reports a map as available. This one switches the map to
        /// simple selection.
        /// </summary>
        class MapCommandModeToggle : MapCommandBase
        {
            internal override CommandCategory Category => CommandCategory.DataAndSelection;
            internal override int Priority => 30;

            internal override bool CanExecute(IReadOnlyList<object> context, Type? source, out string name, out object bindingContext)
            {
                name = "Toggle";
                bindingContext = new object();
                if (source == typeof(MapPane))
                {
                    // == true turns a missing host, whose result is null, into false.
                    return RequestHost.Instance?.IsMapAvailable == true;
                }

                return false;
            }

            internal override void Execute(object? sender, object? context, Type? source)
            {
                // Sets the mode on the MapPane singleton; nothing happens if no map pane exists.
                if (MapPane.Instance != null)
                    MapPane.Instance.Mode = WelveRenMapControl.MapMode.SimpleSelection;
            }

            internal override SvgImage Icon => ResourceHelper.MapModeToggle;
        }

        /// <summary>
        /// Same availability rule, switching the map to circle selection.
        /// </summary>
        class MapCommandModeRadius : MapCommandBase
        {
            internal override CommandCategory Category => CommandCategory.DataAndSelection;
            internal override int Priority => 40;

            internal override bool CanExecute(IReadOnlyList<object> context, Type? source, out string name, out object bindingContext)
            {
                name = "Radius";
                bindingContext = new object();
                if (source == typeof(MapPane))
                {
                    return RequestHost.Instance?.IsMapAvailable == true;
                }

                return false;
            }

            internal override void Execute(object? sender, object? context, Type? source)
            {
                if (MapPane.Instance != null)
                    MapPane.Instance.Mode = WelveRenMapControl.MapMode.CircleSelection;
            }

            internal override SvgImage Icon => ResourceHelper.MapModeRadius;
        }

        /// <summary>
        /// Same availability rule, switching the map to rectangular selection.
        /// </summary>
        class MapCommandModeBounds : MapCommandBase
        {
            internal override CommandCategory Category => CommandCategory.DataAndSelection;
            internal override int Priority => 50;

            internal override bool CanExecute(IReadOnlyList<object> context, Type? source, out string name, out object bindingContext)
            {
                name = "Bounds";
                bindingContext = new object();
                if (source == typeof(MapPane))
                {
                    return RequestHost.Instance?.IsMapAvailable == true;
                }

                return false;
            }

            internal override void Execute(object? sender, object? context, Type? source)
            {
                if (MapPane.Instance != null)
                    MapPane.Instance.Mode = WelveRenMapControl.MapMode.RectangularSelection;
            }

            internal override SvgImage Icon => ResourceHelper.MapModeBounds;
        }

        /// <summary>
        /// Opens a tool on the map pane instead of setting a mode. It differs from the
        /// bounds-by-coordinates command only in the second ShowTool argument.
        /// </summary>
        class MapCommandModeRadiusByCoordinates : MapCommandBase
        {
            internal override CommandCategory Category => CommandCategory.DataAndSelection;
            internal override int Priority => 60;

            internal override bool CanExecute(IReadOnlyList<object> context, Type? source, out string name, out object bindingContext)
            {
                name = "Radius by Coordinates";
                bindingContext = new object();
                if (source == typeof(MapPane))
                {
                    return RequestHost.Instance?.IsMapAvailable == true;
                }

                return false;
            }

            internal override void Execute(object? sender, object? context, Type? source)
            {
                MapPane.Instance?.ShowTool(true, true);
            }

            internal override SvgImage Icon => ResourceHelper.MapModeRadiusByCoordinates;
        }

        /// <summary>
        /// Counterpart of the radius tool, passing false as the second ShowTool argument.
        /// </summary>
        class MapCommandModeBoundsByCoordinates : MapCommandBase
        {
            internal override CommandCategory Category => CommandCategory.DataAndSelection;
            internal override int Priority => 70;

            internal override bool CanExecute(IReadOnlyList<object> context, Type? source, out string name, out object bindingContext)
            {
                name = "Bounds by Coordinates";
                bindingContext = new object();
                if (source == typeof(MapPane))
                {
                    return RequestHost.Instance?.IsMapAvailable == true;
                }

                return false;
            }

            internal override void Execute(object? sender, object? context, Type? source)
            {
                MapPane.Instance?.ShowTool(true, false);
            }

            internal override SvgImage Icon => ResourceHelper.MapModeBoundsByCoordinates;
        }

        /// <summary>
        /// Puts the map pane into thematic map mode. This differs from the Variable-scope thematic
        /// map command, which requests a map for one chosen variable.
        /// </summary>
        class MapCommandModeThematicMap : MapCommandBase
        {
            internal override CommandCategory Category => CommandCategory.DataAndSelection;
            internal override int Priority => 80;

            internal override bool CanExecute(IReadOnlyList<object> context, Type? source, out string name, out object bindingContext)
            {
                name = "Thematic Map";
                bindingContext = new object();
                if (source == typeof(MapPane))
                {
                    return RequestHost.Instance?.IsMapAvailable == true;
                }

                return false;
            }

            internal override void Execute(object? sender, object? context, Type? source)
            {
                if (MapPane.Instance != null)
                    MapPane.Instance.Mode = WelveRenMapControl.MapMode.ThematicMap;
            }

            internal override SvgImage Icon => ResourceHelper.ThematicMap;
        }

        /// <summary>
        /// Variable counterpart of GeographyCommandBase. It uses the same find, filter, count check
        /// and singular-or-plural caption choice, applied to IVariable instances instead of
        /// geography indices.
        /// </summary>
        abstract class VariableCommandBase : Command
        {
            protected abstract string GetCommandName(IReadOnlyList<IVariable> vars);

            protected abstract string GetCommandName(IVariable v);

            internal override CommandScope Scope => CommandScope.Variable;

            protected virtual IReadOnlyList<IVariable>? FindContext(IReadOnlyList<object> context)
            {
                return FindVarContext(context);
            }

            /// <summary>
            /// A variable list in the context wins over a single variable, which is wrapped in a
            /// one-element array. The method returns null when neither is present. It is shared
            /// with the look-alike command.
            /// </summary>
            internal static IReadOnlyList<IVariable>? FindVarContext(IReadOnlyList<object> context)
            {
                IReadOnlyList<IVariable>? varList = context.FirstOrDefault(obj => obj is IReadOnlyList<IVariable>) as IReadOnlyList<IVariable>;
                if (varList == null)
                {
                    IVariable? variable = (IVariable?) context.FirstOrDefault(obj => obj is IVariable);
                    if (variable != null)
                        varList = new[] {variable};
                }

                return varList;
            }

            internal override bool CanExecute(IReadOnlyList<object> context, Type? source, out string name, out object bindingContext)
            {
                IReadOnlyList<IVariable>? cont = FindContext(context);
                if (cont == null || !CanExecute(cont, source))
                {
                    name = string.Empty;
                    bindingContext = new object();
                    return false;
                }

                // Subclasses whose rule demands more than one variable never reach the singular
                // overload. Those demanding exactly one never reach the plural overload, which is
                // why several of them throw there.
                name = cont.Count == 1 ? GetCommandName(cont[0]) : GetCommandName(cont);
                bindingContext = cont;
                return true;
            }

            protected virtual bool CanExecute(IReadOnlyList<IVariable> vars, Type? source)
            {
                return vars.Count > 0;
            }
        }

        /// <summary>
        /// Copies PropertyName values, comma-separated; for example, two variables with
        /// PropertyName "POP" and "HH" give "POP,HH".
        /// </summary>
        sealed class VariableCommandCopyKey : VariableCommandBase
        {
            internal override int Priority => 10;

            internal override CommandCategory Category => CommandCategory.DataAndSelection;

            protected override string GetCommandName(IReadOnlyList<IVariable> vars) => $"Copy Variable Codes ({vars.Count})";

            protected override string GetCommandName(IVariable v) => $"Copy Variable Code ('{v.PropertyName}')";

            internal override void Execute(object? sender, object? context, Type? source)
            {
                if (context is IReadOnlyList<IVariable> vars)
                {
                    System.Windows.Forms.Clipboard.Clear();
                    System.Windows.Forms.Clipboard.SetText(string.Join(",", vars.Select(v => v.PropertyName)));
                }
            }
        }

        /// <summary>
        /// Copies each variable's Name instead of its PropertyName, joined the same way.
        /// </summary>
        sealed class VariableCommandCopyName : VariableCommandBase
        {
            internal override int Priority => 20;

            internal override CommandCategory Category => CommandCategory.DataAndSelection;

            protected override string GetCommandName(IReadOnlyList<IVariable> vars) => $"Copy Variable Names ({vars.Count})";

            protected override string GetCommandName(IVariable v) => $"Copy Variable Name ('{v.Name}')";

            internal override void Execute(object? sender, object? context, Type? source)
            {
                if (context is IReadOnlyList<IVariable> vars)
                {
                    System.Windows.Forms.Clipboard.Clear();
                    System.Windows.Forms.Clipboard.SetText(string.Join(",", vars.Select(v => v.Name)));
                }
            }
        }

        /// <summary>
        /// Keeps only library variables that are not yet selected, so calculated and special
        /// variables never qualify.
        /// </summary>
        sealed class VariableCommandAddToSelection : VariableCommandBase
        {
            protected override IReadOnlyList<IVariable>? FindContext(IReadOnlyList<object> context)
            {
                IReadOnlyList<IVariable>? varList = base.FindContext(context);
                if (varList == null)
                    return null;
                return varList
                    .Where(v => v.Kind == VariableKind.Library && RequestHost.Instance?.IsVariableSelected(v) == false)
                    .ToList();
            }

            internal override CommandCategory Category => CommandCategory.DataAndSelection;

            internal override int Priority => 30;

            protected override string GetCommandName(IReadOnlyList<IVariable> vars) => $"Select Variables ({vars.Count})";

            protected override string GetCommandName(IVariable v) => $"Select Variable '{v.PropertyName}'";

            internal override void Execute(object? sender, object? context, Type? source)
            {
                if (context is IReadOnlyList<IVariable> varList)
                {
                    // Cast<LibraryVariable> expects every element to be a LibraryVariable. The
                    // list comes from FindContext above, which keeps only Library-kind variables.
                    // Each variable's count id goes into a RangeList<int> for SelectCounts, where
                    // true means add.
                    RangeList<int> idList = new(varList.Cast<LibraryVariable>().Select(v => v.CountInformation.id));
                    RequestHost.Instance?.SelectCounts(idList, true);
                }
            }
        }

        /// <summary>
        /// Mirror of the add command for library variables that are currently selected; it passes
        /// false to SelectCounts.
        /// </summary>
        sealed class VariableCommandRemoveFromSelection : VariableCommandBase
        {
            protected override IReadOnlyList<IVariable>? FindContext(IReadOnlyList<object> context)
            {
                IReadOnlyList<IVariable>? varList = base.FindContext(context);
                if (varList == null)
                    return null;
                return varList
                    .Where(v => v.Kind == VariableKind.Library && RequestHost.Instance?.IsVariableSelected(v) == true)
                    .ToList();
            }

            internal override CommandCategory Category => CommandCategory.DataAndSelection;

            internal override int Priority => 40;

            protected override string GetCommandName(IReadOnlyList<IVariable> vars) => $"Deselect Variables ({vars.Count})";

            protected override string GetCommandName(IVariable v) => $"Deselect Variable '{v.PropertyName}'";

            internal override void Execute(object? sender, object? context, Type? source)
            {
                if (context is IReadOnlyList<IVariable> varList)
                {
                    RangeList<int> idList = new(varList.Cast<LibraryVariable>().Select(v => v.CountInformation.id));
                    RequestHost.Instance?.SelectCounts(idList, false);
                }
            }
        }

        /// <summary>
        /// Accepts numeric, non-special variables, and only between one and nine of them. With ten
        /// or more matching variables the item is hidden rather than applied to a subset.
        /// </summary>
        sealed class VariableCommandAddToCorrelationMatrix : VariableCommandBase
        {
            protected override IReadOnlyList<IVariable>? FindContext(IReadOnlyList<object> context)
            {
                IReadOnlyList<IVariable>? varList = base.FindContext(context);
                if (varList == null)
                    return null;
                return varList.Where(v => v.Kind != VariableKind.Special && Util.IsNumeric(v.Type)).ToList();
            }

            protected override bool CanExecute(IReadOnlyList<IVariable> vars, Type? source)
            {
                // The upper bound is exclusive: nine variables pass and ten fail.
                return vars.Count > 0 && vars.Count < 10;
            }

            internal override int Priority => 50;

            internal override CommandCategory Category => CommandCategory.Analysis;

            protected override string GetCommandName(IReadOnlyList<IVariable> vars) => $"Add {vars.Count} Variables to Correlation Matrix";

            protected override string GetCommandName(IVariable v) => $"Add '{v.PropertyName}' to Correlation Matrix";

            internal override void Execute(object? sender, object? context, Type? source)
            {
                // When called from the menu, context is the filtered list from CanExecute, so this
                // cast matches what was bound.
                RequestHost.Instance?.NotifyAddToCorrelationMatrixRequested((IReadOnlyList<IVariable>) context!);
            }

            internal override SvgImage Icon => ResourceHelper.Correlations;
        }

        /// <summary>
        /// Same filter and one-to-nine limit as the correlation command, sent to the cluster
        /// analysis request instead.
        /// </summary>
        sealed class VariableCommandAddToClusteringAnalysis : VariableCommandBase
        {
            protected override IReadOnlyList<IVariable>? FindContext(IReadOnlyList<object> context)
            {
                IReadOnlyList<IVariable>? varList = base.FindContext(context);
                if (varList == null)
                    return null;
                return varList.Where(v => v.Kind != VariableKind.Special && Util.IsNumeric(v.Type)).ToList();
            }

            protected override bool CanExecute(IReadOnlyList<IVariable> vars, Type? source)
            {
                return vars.Count > 0 && vars.Count < 10;
            }

            internal override int Priority => 60;

            internal override CommandCategory Category => CommandCategory.Analysis;

            protected override string GetCommandName(IReadOnlyList<IVariable> vars) => $"Add {vars.Count} Variables to Clustering Analysis";

            protected override string GetCommandName(IVariable v) => $"Add '{v.PropertyName}' to Clustering Analysis";

            internal override void Execute(object? sender, object? context, Type? source)
            {
                RequestHost.Instance?.NotifyAddToClusterAnalysisRequested((IReadOnlyList<IVariable>) context!);
            }

            internal override SvgImage Icon => ResourceHelper.Clustering;
        }

        /// <summary>
        /// Base for commands that create a calculated variable from the currently selected numeric,
        /// non-special variables. Subclasses supply the availability rule and CreateExpression, and
        /// Execute hands the built expression string to AddCalculatedVariable. Expressions refer to
        /// variables as [PropertyName].
        /// </summary>
        abstract class VariableCommandAddCalculatedColumn : VariableCommandBase
        {
            protected override IReadOnlyList<IVariable>? FindContext(IReadOnlyList<object> context)
            {
                IReadOnlyList<IVariable>? varList = base.FindContext(context);
                if (varList == null)
                    return null;
                // Only selected variables count, so a caption such as "Calculate Sum of 3
                // Variables" counts the selected ones among those in the context.
                return varList
                    .Where(v => RequestHost.Instance?.IsVariableSelected(v) == true && v.Kind != VariableKind.Special && Util.IsNumeric(v.Type))
                    .ToList();
            }

            internal override CommandCategory Category => CommandCategory.Analysis;

            internal override void Execute(object? sender, object? context, Type? source)
            {
                if (context is IReadOnlyList<IVariable> varList)
                {
                    RequestHost.Instance?.AddCalculatedVariable(CreateExpression(varList));
                }
            }

            internal override SvgImage Icon => ResourceHelper.CalcCol;

            protected abstract string CreateExpression(IReadOnlyList<IVariable> variables);

            /// <summary>
            /// One variable gives "[a]" without parentheses. Several give "([a] + [b] + [c])", and
            /// the parentheses keep the sum intact when the average and percent builders append an
            /// operator after it.
            /// </summary>
            protected static string CreateSumExpression(IReadOnlyList<IVariable> vars)
            {
                return vars.Count != 1
                    ? $"({string.Join(" + ", vars.Select(v => $"[{v.PropertyName}]"))})"
                    : $"[{vars[0].PropertyName}]";
            }

            protected static string CreateAvgExpression(IReadOnlyList<IVariable> vars)
            {
                // For example, three variables give "([a] + [b] + [c]) / 3.0", with the count
                // written as a literal that has a decimal part. The average command requires more
                // than one variable.
                return $"{CreateSumExpression(vars)} / {vars.Count}.0";
            }

            /// <summary>
            /// Builds a balanced tree of two-argument func calls by pairing neighbours in place
            /// until one term remains. With five variables and "Min", round one gives [Min([a],
            /// [b]), Min([c], [d]), [e]]. Round two gives [Min(Min([a], [b]), Min([c], [d])), [e]].
            /// Round three leaves Min(Min(Min([a], [b]), Min([c], [d])), [e]). Nesting depth grows
            /// with the logarithm of the count.
            /// </summary>
            protected static string CreateMinMaxExpression(IReadOnlyList<IVariable> vars, string func)
            {
                List<string> expressionBits = vars.Select(c => $"[{c.PropertyName}]").ToList();
                // The do-while runs at least once; with a single variable the pass copies slot 0
                // onto itself and returns "[a]". The final read of slot 0 needs a non-empty list,
                // and the min and max commands pass two or more variables.
                do
                {
                    // (Count + 1) / 2 is the number of pairs rounded up, so five terms give three
                    // slots.
                    foreach (int i in Enumerable.Range(0, (expressionBits.Count + 1) / 2))
                    {
                        int baseIndex = i * 2;
                        if (baseIndex + 1 < expressionBits.Count)
                        {
                            // Writing slot i in place does not disturb later pairs, because i is
                            // at most baseIndex. The two inputs read here are therefore still this
                            // round's values.
                            expressionBits[i] = $"{func}({expressionBits[baseIndex]}, {expressionBits[baseIndex + 1]})";
                        }
                        else
                        {
                            // An odd term at the end is carried into the next round unchanged.
                            expressionBits[i] = expressionBits[baseIndex];
                        }
                    }

                    int remaining = (expressionBits.Count + 1) / 2;
                    // Drops the consumed tail, leaving exactly the slots written in this round.
                    expressionBits.RemoveRange(remaining, expressionBits.Count - remaining);
                } while (expressionBits.Count > 1);

                return expressionBits[0];
            }

            /// <summary>
            /// For example, [a] and [b] with total "T" give "([a] + [b]) * 100.0 / [T]". The total
            /// is a column name that this method wraps in brackets.
            /// </summary>
            protected static string CreatePercentExpression(IReadOnlyList<IVariable> vars, string total)
            {
                return CreateSumExpression(vars) + $" * 100.0 / [{total}]";
            }

            /// <summary>
            /// Works out where the variables sit in their count table's indent hierarchy. sameTable
            /// needs every variable to be a LibraryVariable from the first one's table. Only when
            /// they also share one indent above zero is the table looked up in CountNodeMap. There,
            /// grandTotal is the key of the table's first count if that count has indent 0, and
            /// parentTotal is the key of the parent of the first tree node whose key matches a
            /// variable's PropertyName. Every output starts as false or null and keeps that value
            /// when a condition fails.
            /// </summary>
            protected static void InspectVariableHierarchy(
                IReadOnlyList<IVariable> vars, out bool sameTable, out bool sameIndent, out bool sameParent, out string? parentTotal,
                out string? grandTotal)
            {
                sameTable = sameIndent = sameParent = false;
                parentTotal = null;
                grandTotal = null;
                RequestHost? instance = RequestHost.Instance;
                if (instance != null)
                {
                    // Callers reject empty lists before calling, because the indent check below
                    // reads vars[0].
                    sameTable = vars.All(v => v is LibraryVariable variable && variable.CountInformation.table == (vars[0] as LibraryVariable)?.CountInformation.table);
                    // The Cast runs only when sameTable holds, so every element is a
                    // LibraryVariable at that point. Indent 0 is excluded, so top-level counts get
                    // neither total.
                    if (sameTable && vars.Cast<LibraryVariable>().All(c => c.CountInformation.indent == (vars[0] as LibraryVariable)?.CountInformation.indent)
                                  && vars[0] is LibraryVariable lv && lv.CountInformation.indent > 0)
                    {
                        sameIndent = true;
                        if (instance.CountNodeMap.TryGetValue((vars[0] as LibraryVariable)?.CountInformation.table ?? string.Empty, out CountNodeInformation cni))
                        {
                            // The table's first count is taken as the grand total only when it
                            // sits at indent 0; otherwise grandTotal stays null.
                            grandTotal = Util.Transform(cni.counts[0], c => c.indent != 0 ? null : c.key);
                            // Exceptions from the block below, such as reading items[0] when no
                            // key matches, are caught and ignored. In that case parentTotal stays
                            // null and sameParent stays false.
                            try
                            {
                                // Builds a tree from the counts' indent values, flattens it, and
                                // keeps the nodes whose key equals one of the variables'
                                // PropertyName values. IntersectBy keeps each distinct key once,
                                // in tree order.
                                List<IHierarchyItem<CountInformation>> items = cni.counts.BuildHierarchy(c => c.indent).Flatten(c => c.Children)
                                    .IntersectBy(vars.Select(c => c.PropertyName), t => t.Item.key).ToList();
                                // If the tree places counts Men(1) and Women(1) under Total(0) and
                                // both are selected, parentTotal and grandTotal both become
                                // "Total". The percentage commands use that equality to choose
                                // between parent-total and grand-total wording.
                                parentTotal = items[0].Parent?.Item.key;
                                sameParent = parentTotal != null && items.All(t => t.Parent == items[0].Parent);
                            }
                            catch
                            {
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Needs two or more selected numeric variables, so the singular caption is never
        /// requested.
        /// </summary>
        sealed class VariableCommandCalcMin : VariableCommandAddCalculatedColumn
        {
            protected override bool CanExecute(IReadOnlyList<IVariable> vars, Type? source)
            {
                return base.CanExecute(vars, source) && vars.Count > 1;
            }

            internal override int Priority => 70;

            protected override string GetCommandName(IReadOnlyList<IVariable> vars) => $"Calculate Min of {vars.Count} Variables...";

            /// <summary>
            /// Unreachable through the base CanExecute, which asks for the singular caption only
            /// when the count is 1.
            /// </summary>
            protected override string GetCommandName(IVariable v) => throw new InvalidOperationException();

            protected override string CreateExpression(IReadOnlyList<IVariable> variables)
            {
                return CreateMinMaxExpression(variables, "Min");
            }
        }

        /// <summary>
        /// Same rule as the min command, building nested Max calls instead.
        /// </summary>
        sealed class VariableCommandCalcMax : VariableCommandAddCalculatedColumn
        {
            protected override bool CanExecute(IReadOnlyList<IVariable> vars, Type? source)
            {
                return base.CanExecute(vars, source) && vars.Count > 1;
            }

            internal override int Priority => 80;

            protected override string GetCommandName(IReadOnlyList<IVariable> vars) => $"Calculate Max of {vars.Count} Variables...";

            protected override string GetCommandName(IVariable v) => throw new InvalidOperationException();

            protected override string CreateExpression(IReadOnlyList<IVariable> variables)
            {
                return CreateMinMaxExpression(variables, "Max");
            }
        }

        /// <summary>
        /// Same two-or-more rule, producing a plain sum of the selected variables.
        /// </summary>
        sealed class VariableCommandCalcSum : VariableCommandAddCalculatedColumn
        {
            protected override bool CanExecute(IReadOnlyList<IVariable> vars, Type? source)
            {
                return base.CanExecute(vars, source) && vars.Count > 1;
            }

            internal override int Priority => 90;

            protected override string GetCommandName(IReadOnlyList<IVariable> vars) => $"Calculate Sum of {vars.Count} Variables...";

            protected override string GetCommandName(IVariable v) => throw new InvalidOperationException();

            protected override string CreateExpression(IReadOnlyList<IVariable> variables)
            {
                return CreateSumExpression(variables);
            }
        }

        /// <summary>
        /// Same two-or-more rule, dividing the sum by the number of variables.
        /// </summary>
        sealed class VariableCommandCalcAverage : VariableCommandAddCalculatedColumn
        {
            protected override bool CanExecute(IReadOnlyList<IVariable> vars, Type? source)
            {
                return base.CanExecute(vars, source) && vars.Count > 1;
            }

            internal override int Priority => 100;

            protected override string GetCommandName(IReadOnlyList<IVariable> vars) => $"Calculate Average of {vars.Count} Variables...";

            protected override string GetCommandName(IVariable v) => throw new InvalidOperationException();

            protected override string CreateExpression(IReadOnlyList<IVariable> variables)
            {
                return CreateAvgExpression(variables);
            }
        }

        /// <summary>
        /// Offered when both the variables' parent total and the table's grand total are found and
        /// they differ, meaning the variables sit below an intermediate count. It does not call the
        /// base rule, so a single selected variable is enough.
        /// </summary>
        sealed class VariableCommandCalcPercentageOfParentTotal : VariableCommandAddCalculatedColumn
        {
            private const string COMMAND_TEXT = "Calculate Percent of Parent Total...";

            protected override bool CanExecute(IReadOnlyList<IVariable> vars, Type? source)
            {
                if (RequestHost.Instance == null || vars.Count == 0)
                    return false;
                InspectVariableHierarchy(vars, out _, out _, out _, out string? parentTotal, out string? grandTotal);
                return parentTotal != null && grandTotal != null && parentTotal != grandTotal;
            }

            internal override int Priority => 110;

            protected override string GetCommandName(IReadOnlyList<IVariable> vars) => COMMAND_TEXT;

            protected override string GetCommandName(IVariable v) => COMMAND_TEXT;

            protected override string CreateExpression(IReadOnlyList<IVariable> variables)
            {
                // The hierarchy is inspected again at click time, because the binding context
                // carries only the variables and not the totals.
                InspectVariableHierarchy(variables, out bool _, out bool _, out _, out string? parentTotal, out _);
                return CreatePercentExpression(variables, parentTotal ?? throw new InvalidOperationException());
            }
        }

        /// <summary>
        /// Same availability rule as the parent-total command, so both items appear together; this
        /// one divides by the table's grand total.
        /// </summary>
        sealed class VariableCommandCalcPercentageOfGrandTotal : VariableCommandAddCalculatedColumn
        {
            private const string COMMAND_TEXT = "Calculate Percent of Grand Total...";

            protected override bool CanExecute(IReadOnlyList<IVariable> vars, Type? source)
            {
                if (RequestHost.Instance == null || vars.Count == 0)
                    return false;
                InspectVariableHierarchy(vars, out bool _, out bool _, out _, out string? parentTotal, out string? grandTotal);
                return parentTotal != null && grandTotal != null && parentTotal != grandTotal;
            }

            internal override int Priority => 120;

            protected override string GetCommandName(IReadOnlyList<IVariable> vars) => COMMAND_TEXT;

            protected override string GetCommandName(IVariable v) => COMMAND_TEXT;

            protected override string CreateExpression(IReadOnlyList<IVariable> variables)
            {
                InspectVariableHierarchy(variables, out bool _, out bool _, out _, out _, out string? grandTotal);
                return CreatePercentExpression(variables, grandTotal ?? throw new InvalidOperationException());
            }
        }

        /// <summary>
        /// Offered when the parent total found is the grand total itself, for example counts
        /// directly under the top-level count. It then stands in for the two separate items above.
        /// </summary>
        sealed class VariableCommandCalcPercentageOfTotal : VariableCommandAddCalculatedColumn
        {
            private const string COMMAND_TEXT = "Calculate Percent of Total...";

            protected override bool CanExecute(IReadOnlyList<IVariable> vars, Type? source)
            {
                if (RequestHost.Instance == null || vars.Count == 0)
                    return false;
                InspectVariableHierarchy(vars, out _, out _, out _, out string? parentTotal, out string? grandTotal);
                return parentTotal != null && grandTotal != null && parentTotal == grandTotal;
            }

            internal override int Priority => 130;

            protected override string GetCommandName(IReadOnlyList<IVariable> vars) => COMMAND_TEXT;

            protected override string GetCommandName(IVariable v) => COMMAND_TEXT;

            protected override string CreateExpression(IReadOnlyList<IVariable> variables)
            {
                InspectVariableHierarchy(variables, out bool _, out bool _, out _, out string? parentTotal, out _);
                return CreatePercentExpression(variables, parentTotal ?? throw new InvalidOperationException());
            }
        }

        /// <summary>
        /// Offered when neither total was found, such as for variables from different tables or at
        /// indent 0. When exactly one of the two totals is found, none of the four percentage
        /// commands applies.
        /// </summary>
        sealed class VariableCommandCalcPercentageOfCustomTotal : VariableCommandAddCalculatedColumn
        {
            private const string COMMAND_TEXT = "Calculate Custom Percentage...";

            protected override bool CanExecute(IReadOnlyList<IVariable> vars, Type? source)
            {
                if (RequestHost.Instance == null || vars.Count == 0)
                    return false;
                InspectVariableHierarchy(vars, out bool _, out bool _, out _, out string? parentTotal, out string? grandTotal);
                return parentTotal == null && grandTotal == null;
            }

            internal override int Priority => 140;

            protected override string GetCommandName(IReadOnlyList<IVariable> vars) => COMMAND_TEXT;

            protected override string GetCommandName(IVariable v) => COMMAND_TEXT;

            protected override string CreateExpression(IReadOnlyList<IVariable> variables)
            {
                // The divisor written into the expression is the literal text "Select Total
                // Column" in brackets; no variable is looked up for it.
                return CreatePercentExpression(variables, "Select Total Column");
            }
        }

        /// <summary>
        /// Base for commands on calculated variables. It keeps only Calculated-kind variables and
        /// requires exactly one, so only the singular caption is ever used.
        /// </summary>
        abstract class CalculatedVariableCommandBase : VariableCommandBase
        {
            protected override IReadOnlyList<IVariable>? FindContext(IReadOnlyList<object> context)
            {
                IReadOnlyList<IVariable>? varList = base.FindContext(context);
                if (varList == null)
                    return null;
                return varList.Where(v => v.Kind == VariableKind.Calculated).ToList();
            }

            protected override bool CanExecute(IReadOnlyList<IVariable> vars, Type? source)
            {
                return vars.Count == 1;
            }

            internal override CommandCategory Category => CommandCategory.ObjectManagement;
        }

        /// <summary>
        /// Rename is offered for one calculated variable. On click, the single-item check is
        /// repeated and the element must actually be a CalculatedVariable.
        /// </summary>
        sealed class CalculatedVariableCommandRename : CalculatedVariableCommandBase
        {
            internal override int Priority => 150;

            protected override string GetCommandName(IReadOnlyList<IVariable> vars) => throw new InvalidOperationException();

            protected override string GetCommandName(IVariable v) => $"Rename '{v.PropertyName}' ...";

            internal override void Execute(object? sender, object? context, Type? source)
            {
                if (context is IReadOnlyList<IVariable> varList && varList.Count == 1)
                {
                    if (varList[0] is CalculatedVariable cv)
                        RequestHost.Instance?.RenameCalculatedVariable(cv);
                }
            }
        }

        /// <summary>
        /// Same checks as rename, opening the expression change for the variable.
        /// </summary>
        sealed class CalculatedVariableCommandEditExpression : CalculatedVariableCommandBase
        {
            internal override int Priority => 160;

            protected override string GetCommandName(IReadOnlyList<IVariable> vars) => throw new InvalidOperationException();

            protected override string GetCommandName(IVariable v) => $"Edit Expression for '{v.PropertyName}' ...";

            internal override void Execute(object? sender, object? context, Type? source)
            {
                if (context is IReadOnlyList<IVariable> varList && varList.Count == 1)
                {
                    if (varList[0] is CalculatedVariable cv)
                        RequestHost.Instance?.ChangeCalculatedVariable(cv);
                }
            }
        }

        /// <summary>
        /// Same checks as rename, asking the host to delete the variable.
        /// </summary>
        sealed class CalculatedVariableCommandRemove : CalculatedVariableCommandBase
        {
            internal override int Priority => 170;

            protected override string GetCommandName(IReadOnlyList<IVariable> vars) => throw new InvalidOperationException();

            protected override string GetCommandName(IVariable v) => $"Remove '{v.PropertyName}' ...";

            internal override void Execute(object? sender, object? context, Type? source)
            {
                if (context is IReadOnlyList<IVariable> varList && varList.Count == 1)
                {
                    if (varList[0] is CalculatedVariable cv)
                        RequestHost.Instance?.DeleteCalculatedVariable(cv);
                }
            }
        }

        /// <summary>
        /// Requests a thematic map for exactly one numeric, non-special variable; two or more
        /// matching variables hide the item.
        /// </summary>
        sealed class VariableCommandShowThematicMap : VariableCommandBase
        {
            protected override IReadOnlyList<IVariable>? FindContext(IReadOnlyList<object> context)
            {
                IReadOnlyList<IVariable>? varList = base.FindContext(context);
                if (varList == null)
                    return null;
                return varList.Where(v => v.Kind != VariableKind.Special && Util.IsNumeric(v.Type)).ToList();
            }

            protected override bool CanExecute(IReadOnlyList<IVariable> vars, Type? source)
            {
                return vars.Count == 1;
            }

            internal override CommandCategory Category => CommandCategory.Visualization;

            internal override int Priority => 180;

            protected override string GetCommandName(IReadOnlyList<IVariable> vars) => throw new InvalidOperationException();

            protected override string GetCommandName(IVariable v) => "Show Thematic Map";

            internal override void Execute(object? sender, object? context, Type? source)
            {
                if (context is IReadOnlyList<IVariable> varList && varList.Count == 1)
                    RequestHost.Instance?.ThematicMapCreationRequested(varList[0]);
            }

            internal override SvgImage Icon => ResourceHelper.ThematicMap;
        }

        /// <summary>
        /// Keeps numeric, non-special, multivalued variables and passes all of them in one request.
        /// The caption does not change with the count.
        /// </summary>
        sealed class VariableCommandShowTimeSeriesChart : VariableCommandBase
        {
            private const string COMMAND_TEXT = "Show Time Series Chart";

            protected override IReadOnlyList<IVariable>? FindContext(IReadOnlyList<object> context)
            {
                IReadOnlyList<IVariable>? varList = base.FindContext(context);
                if (varList == null)
                    return null;
                return varList.Where(v => v.Kind != VariableKind.Special && Util.IsNumeric(v.Type) && v.IsMultivalued).ToList();
            }

            internal override CommandCategory Category => CommandCategory.Visualization;

            internal override int Priority => 190;

            protected override string GetCommandName(IReadOnlyList<IVariable> vars) => COMMAND_TEXT;

            protected override string GetCommandName(IVariable v) => COMMAND_TEXT;

            internal override void Execute(object? sender, object? context, Type? source)
            {
                if (context is IReadOnlyList<IVariable> varList)
                    RequestHost.Instance?.TimeSeriesDiagramCreationRequested(varList);
            }

            internal override SvgImage Icon => ResourceHelper.AddTsDiagram;
        }

        /// <summary>
        /// Uses the same filter as the time series command, and both have Priority 190 in the same
        /// category and scope. LINQ OrderBy keeps equal keys in input order, and that input order
        /// comes from GetNestedTypes, which does not promise one.
        /// </summary>
        sealed class VariableCommandToggleSparkline : VariableCommandBase
        {
            private const string COMMAND_TEXT = "Show/Hide Sparklines";

            protected override IReadOnlyList<IVariable>? FindContext(IReadOnlyList<object> context)
            {
                IReadOnlyList<IVariable>? varList = base.FindContext(context);
                if (varList == null)
                    return null;
                return varList.Where(v => v.Kind != VariableKind.Special && Util.IsNumeric(v.Type) && v.IsMultivalued).ToList();
            }

            internal override CommandCategory Category => CommandCategory.Visualization;

            internal override int Priority => 190;

            protected override string GetCommandName(IReadOnlyList<IVariable> vars) => COMMAND_TEXT;

            protected override string GetCommandName(IVariable v) => COMMAND_TEXT;

            internal override void Execute(object? sender, object? context, Type? source)
            {
                if (context is IReadOnlyList<IVariable> varList)
                    RequestHost.Instance?.ToggleSparklineRequested(varList);
            }

            internal override SvgImage Icon => ResourceHelper.ShowSparklines;
        }

        /// <summary>
        /// Built once by the static constructor and shared by every menu. The command objects keep
        /// no per-menu state, because all data travels through CanExecute's out values.
        /// </summary>
        static readonly Command[] commands;

        /// <summary>
        /// Creates one instance per concrete nested Command subclass through
        /// Activator.CreateInstance, which needs a public parameterless constructor. The sort
        /// orders sections by CommandCategory, then by scope, then by Priority. For example, the
        /// Data and Selection section lists the variable copy-code (10), copy-name (20), select
        /// (30) and deselect (40) commands, then the geography commands 10 to 40, then the map
        /// modes 30 to 80.
        /// </summary>
        static ContextMenuHelper()
        {
            commands = typeof(ContextMenuHelper)
                .GetNestedTypes(System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)
                .Where(t => t.IsSubclassOf(typeof(Command)) && !t.IsAbstract)
                .Select(t => Activator.CreateInstance(t) as Command)
                .Where(c => c != null)
                .Cast<Command>()
                .OrderBy(c => c.Category)
                .ThenBy(c => c.Scope)
                .ThenBy(c => c.Priority)
                .ToArray();
        }

        /// <summary>
        /// Appends items to the given menu without clearing it. A separator group starts at the
        /// first command of each category and scope pair in the sorted array. That flag is decided
        /// before CanExecute, so when the first command of a pair is not offered, the next shown
        /// item of that pair gets no separator.
        /// </summary>
        internal static void PopulateMenu(DXPopupMenu menu, IReadOnlyList<object> context, Type? source)
        {
            // -1 matches no declared member, so the first command in the array always opens a
            // group.
            CommandScope currentScope = (CommandScope) (-1);
            CommandCategory currentCategory = (CommandCategory) (-1);
            foreach (Command cmd in commands!)
            {
                bool beginGroup = false;
                if (cmd.Scope != currentScope || cmd.Category != currentCategory)
                {
                    beginGroup = true;
                    currentCategory = cmd.Category;
                    currentScope = cmd.Scope;
                }

                if (cmd.CanExecute(context, source, out string name, out object bindingContext))
                {
                    // Captions longer than 50 characters are cut to 47 characters plus "...",
                    // exactly 50; a 60-character caption keeps its first 47.
                    if (name.Length > 50)
                        name = name.Substring(0, 47) + "...";
                    // The lambda captures this iteration's cmd and bindingContext; foreach gives
                    // each iteration its own variables. Each item therefore calls its own command
                    // with the context computed now, not at click time, and the menu item's sender
                    // is passed on to Execute.
                    DXMenuItem item = new(name, (sender, _) => cmd.Execute(sender, bindingContext, source), cmd.Icon) {BeginGroup = beginGroup};
                    menu.Items.Add(item);
                }
            }
        }
    }
}
