using System.Net.Http;

namespace System;

/// <summary>
/// Calls of newer .NET that net48 lacks, for the code written against them.
/// </summary>
internal static class NetFrameworkCompat
{
    internal static IO.Stream ReadAsStream(this HttpContent content) => content.ReadAsStreamAsync().GetAwaiter().GetResult();
}
