using System.Text.Json;
using System.Text.Json.Serialization;

namespace Lanvedor.Reports.Core
{
    /// <summary>
    /// Describes a specific product edition - a product SKU that exposes one of more versions
    /// that correspond to data and even configuration updates (such as periods, patching to
    /// data changes and others).
    /// </summary>
    /// <param name="key">
    /// The code name for this product edition (such as 'FatCat')
    /// </param>
    /// <param name="name">
    /// The full, externally visible symbol for this product
    /// </param>
    public sealed record ProductEdition
    (
        string key, 
        string name, 
        string description, 
        string group, 
        string purchaseLink,
        ProductVersion[] versions
    );

    /// <summary>
    /// Describes one version of a product edition, holding its release data and the datasets it
    /// offers. Nothing here checks that editionKey matches the key of the edition whose versions
    /// array holds this record, or that defaultDataset names one of the entries in datasets. Both
    /// links rest on whoever builds the data. The releaseDate is kept as a plain string, so
    /// deserialization neither parses nor validates it. Its format is whatever the payload carries.
    /// With no JsonPropertyName attributes, the JSON keys follow the declared names, such as
    /// "editionKey", unless the serializer options set a naming policy.
    /// </summary>
    public sealed record ProductVersion(
        string key,
        string editionKey,
        string tag,
        ProductVersionFlags flags,
        string releaseDate,
        string defaultDataset,
        DatasetSummary[] datasets
    );

    /// <summary>
    /// Identifies a specific component of a product version.
    /// </summary>
    /// <param name="name">
    /// The public name for this subset (such as 'EOD' or 'Platinum')
    /// </param>
    /// <param name="defaultSummaryLevel">
    /// The key for the summary level that is to be displayed by default for the products
    /// that lack the ability to switch between levels (such as 'ST')
    /// </param>
    /// <param name="parts">
    /// Each subset has one or more archive parts that comprise the whole.
    /// </param>
    public sealed record DatasetSummary
    (
        string name,
        string defaultSummaryLevel,
        DatasetPart[] parts
    );

    /// <summary>
    /// Identifies a specific archive that is part of the subset archive family
    /// </summary>
    /// <param name="summaryLevel">
    /// The symbolic code for the summary level that this archive represents (such as 'ST')
    /// </param>
    /// <param name="compressedSize">
    /// The actual bytes that this archive takes
    /// </param>
    public sealed record DatasetPart(
        [property: JsonPropertyName("sl")]
        string summaryLevel,
        [property: JsonPropertyName("c")]
        long compressedSize
    );

    /// <summary>
    /// A product manifest is used to explain to clients the correct
    /// flavor of data to utilize.
    /// </summary>
    public sealed record ProductManifest
    (
        string versionKey,
        string versionName,
        string releaseDate,
        string typeName,
        
        [property: JsonPropertyName("defaultSubset")]

        string defaultDataset,

        [property: JsonPropertyName("subsets")]
        Dataset[] datasets
    );
}
