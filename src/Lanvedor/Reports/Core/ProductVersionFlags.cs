using System;

namespace Lanvedor.Reports.Core;

/// <summary>
/// Display restrictions for a specific product version.
/// </summary>
[Flags]
public enum ProductVersionFlags
{
    /// <summary>
    /// Bit flags that can be combined; for example Free | Demo is 0x0009. None (0) marks no
    /// restriction bits, and HasFlag(None) is always true, so test for it by equality.
    /// </summary>
    None = 0,
    
    /// <summary>
    /// Report parts will be available for "free" customers.
    /// </summary>
    Free = 0x0001,


    /// <summary>
    /// Report parts will be displayed in "State" version.
    /// </summary>
    State = 0x0002,

    /// <summary>
    /// Report parts will be displayed in "Nation" version.
    /// </summary>
    Nation = 0x0004,

    /// <summary>
    /// Report parts will be displayed in "Demo" version.
    /// </summary>
    Demo = 0x0008
}
