namespace Lanvedor.Reports.Core;

/// <summary>
/// How to display the entity in the user interface.
/// </summary>
public enum EntityDisplayWay
{
    /// <summary>
    /// Key and name separated by dash. 
    /// </summary>
    KeyAndName,

    /// <summary>
    /// Preferred key, or when absent - key.
    /// </summary>
    PreferredKey,

    /// <summary>
    /// Preferred name, or when absent - name.
    /// </summary>
    PreferredName,

    /// <summary>
    /// Shows the key alone, with no fall back to a preferred key.
    /// </summary>
    KeyOnly,
    /// <summary>
    /// Shows the name alone, with no fall back to a preferred name.
    /// </summary>
    NameOnly
}
