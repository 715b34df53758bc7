#nullable enable
namespace Lanvedor.Reports.Core
{
    //used for storing names and subitems
    public sealed record CharacteristicIterationInformation( string key, string name, CharacteristicIterationInformation[] subitems);
}
