/*
 * Holds the product editions, their versions and the summary levels read from the cache JSON, and
 * serves key lookups over them. Load deserializes the file with System.Text.Json through the
 * single public constructor. That constructor rejects nulls and builds the flattened version list,
 * which is never read from JSON. The three lookup dictionaries are built from the arrays on first
 * access and then reused, so later changes to the arrays do not reach them.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using System.Text.Json.Serialization;
using System.Text.Json.Serialization.Metadata;
using Lanvedor.Reports;
using Lanvedor.Reports.Core;
using MiscUtils;
using Spatial;

namespace Lanvedor.Reports {
    public sealed class SchemaCache {
        public SchemaCache(string version, ProductEdition[] _productEditions, SummaryLevelInformation[] _summaryLevels) {
            this.Version = version ?? throw new ArgumentNullException(nameof(version));
            this._SummaryLevels = _summaryLevels ?? throw new ArgumentNullException(nameof(_summaryLevels));
            this._ProductEditions = _productEditions ?? throw new ArgumentNullException(nameof(_productEditions));
            // Versions of all editions in edition order, so a version key must be unique across
            // editions.
            this._ProductVersions = _productEditions.SelectMany(pe => pe.versions).ToArray();
        }

#nullable enable
        public string Version { get; set; } 
#nullable disable
        [JsonPropertyName("SummaryLevels")] public SummaryLevelInformation[] _SummaryLevels { get; init; }
        [JsonPropertyName("ProductEditions")] public ProductEdition[] _ProductEditions { get; init; }
        [JsonIgnore] public ProductVersion[] _ProductVersions { get; init; }

        [JsonIgnore] private Dictionary<string, ProductEdition> _productDict;
        [JsonIgnore] private Dictionary<string, ProductVersion> _versionsDict;
        [JsonIgnore] private Dictionary<string, SummaryLevelInformation> _sumlevsDict; 


        /// <summary>
        /// ToDictionary throws on a duplicate key, and it does so on first access rather than at
        /// load.
        /// </summary>
        [JsonIgnore]
        public Dictionary<string, ProductVersion> ProductVersions =>
            _versionsDict ?? (_versionsDict = _ProductVersions.ToDictionary(v => v.key));

        [JsonIgnore]
        public Dictionary<string, SummaryLevelInformation> SummaryLevels =>
            _sumlevsDict ?? (this._sumlevsDict = this._SummaryLevels.ToDictionary(sl => sl.id));

        [JsonIgnore]
        public Dictionary<string, ProductEdition> ProductEditions =>
            _productDict ?? (_productDict = _ProductEditions.ToDictionary(pf => pf.key));


        public static SchemaCache Load(string cacheFileName) {
            var json = File.ReadAllText(cacheFileName);
            // A file containing JSON null yields a null result, which is turned into an exception.
            return JsonSerializer.Deserialize<SchemaCache>(json) ?? throw new Exception();
        }

        /// <summary>
        /// File names of the schema cache and the news feed.
        /// </summary>
        public const string FILENAME_CACHE = "cache.json";
        public const string FILENAME_NEWS = "news.json";
    }
}
