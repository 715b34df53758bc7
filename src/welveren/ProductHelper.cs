/*
 * Extension helpers for ProductVersion that find its local file through the registry settings and
 * classify that file's state. They also turn a state into display text, build a title from the
 * schema's edition name and tag, and list the version's keys. GetStatus drives the check: it
 * resolves the path with GetLocalPath, then hands it to InspectFile.
 */
using Lanvedor.Reports.Core;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace welveren;

static class ProductHelper
{   [Flags]
    internal enum ProductVersionStatus
    {   NotInstalled           = 0x0001,
        Missing                = 0x0002,
        BadFile                = 0x0004,
        UpToDate               = 0x0008,
        Obsolete               = 0x0010,
    }

    internal static string GetLocalPath(this ProductVersion ver)
    {   return Program.registrySettings.GetPath(ver.key);
    }

    internal static ProductVersionStatus GetStatus(this ProductVersion ver)
    {   string? file = ver.GetLocalPath();
        // A null path from the registry settings means the version is NotInstalled; no file check
        // is made.
        if(file == null) return ProductVersionStatus.NotInstalled;
        return InspectFile(file, ver);
    }

    static ProductVersionStatus InspectFile(string file, ProductVersion ver)
    {   try{
            if(!File.Exists(file)) return ProductVersionStatus.Missing;
            // Opening the file as a RAC archive and disposing it at once only proves it can be
            // read. Any exception here or in HasUpdates becomes BadFile.
            using(Lanvedor.Compression.Rac.RacFile2.OpenRead(file)) { }
            return InstallHelper.HasUpdates(ver) ? ProductVersionStatus.Obsolete : ProductVersionStatus.UpToDate;
        } catch { return ProductVersionStatus.BadFile; }
    }

    internal static string GetDisplayName(this ProductVersionStatus status)
    {   switch(status)
        {   case ProductVersionStatus.UpToDate : return "Up-to-date";
            case ProductVersionStatus.Missing : return "File not found";
            case ProductVersionStatus.BadFile : return "Invalid file";
            case ProductVersionStatus.Obsolete : return "Obsolete";
            // NotInstalled, and any value combining several flags, maps to an empty string.
            default : return string.Empty;
        }
    }

    internal static string Title(this ProductVersion ver)
    {   return Program.schema.ProductEditions[ver.editionKey].name + " - " + ver.tag;
    }

    internal static IEnumerable<string> EnumKeys(this ProductVersion ver)
    {   yield return ver.key;
        // The version key always comes first, followed by its summary levels. Distinct applies
        // only to the levels, so a level equal to the key is still yielded again.
        foreach(string lev in ver.GetSummaryLevels()) yield return lev;
    }

    internal static IEnumerable<string> GetSummaryLevels(this ProductVersion ver)
    {   return ver.datasets.SelectMany(ss => ss.parts).Select(p => p.summaryLevel).Distinct();
    }
}
