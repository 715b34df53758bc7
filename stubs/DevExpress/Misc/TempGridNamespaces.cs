namespace DevExpress.XtraGrid.Columns { internal static class TempMarker { } }
namespace DevExpress.XtraGrid.Views.Grid { internal static class TempMarker { } }
