#nullable disable

namespace welveren.DataManagement;

/// <summary>
/// Result of clustering the subset; columns may differ from the ones the user requested.
/// </summary>
internal sealed record ClusteringInformation(
    string[] columns,                       // используемый для кластеризации столбцы (могут отличаться от тех, что были запрошенны пользователем)
    Dictionary<int, int> labels,            // индекс галактики =>  номер кластера (нумация с 0)
    double?[,] centroids,                   // столбец - переменная, строка - центроиды (центры кластеров)
    double?[][] snapshot,                   // snapshot использованых данных
    int[] geos                              // идентификаторы галактик
);
