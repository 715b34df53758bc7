/*
 * Exposes SVG icons stored in the resources of two designer classes so other code can show the
 * same images without its own designer entries. Two resource managers are created lazily on first
 * use: one reads DefaultForm's resources and the other reads ChartPane's. Each icon property looks
 * up a fixed resource key on one of them and casts the result to SvgImage. No image is cached
 * here, so each property read performs a new lookup.
 */
using DevExpress.Utils.Svg;

namespace welveren {
    internal static class ResourceHelper {

        /// <summary>
        /// Backing field for ResourceManager; it stays null until that property is first read.
        /// </summary>
        private static System.ComponentModel.ComponentResourceManager mgr;
        private static System.ComponentModel.ComponentResourceManager mgr2;

        internal static System.ComponentModel.ComponentResourceManager ResourceManager {
            get {
                // The ??= assignment builds the manager only on first access and returns the same
                // instance afterwards. The type argument decides which resource set it reads, here
                // DefaultForm's.
                return mgr ??= new(typeof(DefaultForm));
            }
        }

        internal static System.ComponentModel.ComponentResourceManager ResourceManager2 {
            get {
                // Same lazy pattern, but reading the resources attached to ChartPane, which is
                // where the AddTsDiagram and Clear icons are looked up.
                return mgr2 ??= new(typeof(welveren.Controls.ChartPane));
            }
        }

        internal static DevExpress.Utils.Svg.SvgImage CalcCol {
            get {
                // Keys follow the designer pattern of control name plus ImageOptions.SvgImage. If
                // a key is absent, GetObject returns null and the cast yields null, while an entry
                // of another type makes the cast throw InvalidCastException.
                return ((DevExpress.Utils.Svg.SvgImage)(ResourceManager.GetObject("barButtonCalcCol.ImageOptions.SvgImage")));
            }
        }

        internal static DevExpress.Utils.Svg.SvgImage ShowSparklines {
            get {
                return ((DevExpress.Utils.Svg.SvgImage)(ResourceManager.GetObject("btnToggleSparklines.ImageOptions.SvgImage")));
            }
        }

        internal static DevExpress.Utils.Svg.SvgImage Correlations {
            get {
                return ((DevExpress.Utils.Svg.SvgImage)(ResourceManager.GetObject("btnCorrelations.ImageOptions.SvgImage")));
            }
        }

        internal static DevExpress.Utils.Svg.SvgImage Clustering {
            get {
                return ((DevExpress.Utils.Svg.SvgImage)(ResourceManager.GetObject("btnClustering.ImageOptions.SvgImage")));
            }
        }

        internal static DevExpress.Utils.Svg.SvgImage ThematicMap {
            get {
                return ((DevExpress.Utils.Svg.SvgImage)(ResourceManager.GetObject("barThematicMap.ImageOptions.SvgImage")));
            }
        }

        internal static DevExpress.Utils.Svg.SvgImage AddTsDiagram {
            get {
                // Uses ResourceManager2, so this key must exist in ChartPane's resources, not
                // DefaultForm's.
                return ((DevExpress.Utils.Svg.SvgImage)(ResourceManager2.GetObject("btnAddTsDiagram.ImageOptions.SvgImage")));
            }
        }

        internal static DevExpress.Utils.Svg.SvgImage Clear {
            get {
                return ((DevExpress.Utils.Svg.SvgImage)(ResourceManager2.GetObject("btnSelectNone.ImageOptions.SvgImage")));
            }
        }

        public static SvgImage FindAddress {
            get {
                return ((DevExpress.Utils.Svg.SvgImage)(ResourceManager.GetObject("btnFindAddress.ImageOptions.SvgImage")));
            }
        }

        public static SvgImage ClearMarkers {
            get {
                return ((DevExpress.Utils.Svg.SvgImage)(ResourceManager.GetObject("btnClearMarkers.ImageOptions.SvgImage")));
            }
        }

        public static SvgImage MapModeToggle {
            get {
                return ((DevExpress.Utils.Svg.SvgImage)(ResourceManager.GetObject("btnSelectionModeToggle.ImageOptions.SvgImage")));
            }
        }

        public static SvgImage MapModeRadius {
            get {
                return ((DevExpress.Utils.Svg.SvgImage)(ResourceManager.GetObject("btnSelectionModeRadius.ImageOptions.SvgImage")));
            }
        }

        public static SvgImage MapModeBounds {
            get {
                return ((DevExpress.Utils.Svg.SvgImage)(ResourceManager.GetObject("btnSelectionModeBounds.ImageOptions.SvgImage")));
            }
        }

        public static SvgImage MapModeRadiusByCoordinates {
            get {
                return ((DevExpress.Utils.Svg.SvgImage)(ResourceManager.GetObject("barSelectionToolRadius.ImageOptions.SvgImage")));
            }
        }

        public static SvgImage MapModeBoundsByCoordinates {
            get {
                return ((DevExpress.Utils.Svg.SvgImage)(ResourceManager.GetObject("barSelectionToolBounds.ImageOptions.SvgImage")));
            }
        }
    }
}
