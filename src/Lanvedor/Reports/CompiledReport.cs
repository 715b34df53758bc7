using System.Collections.Concurrent;

using DataContainers;
using Lanvedor.Compression.Rac;
using Lanvedor.Reports.Core;
using Lanvedor.Reports.Core.Compiled;
using Lanvedor.Reports.Core.Compiled.Geometry;
using Lanvedor.Reports.Core.Dynamic;
using Lanvedor.Reports.Core.Defaults;
using Lanvedor.Reports.Core.Response;
using Search;
using MiscUtils;
using Lanvedor.Reports.Commands;
using System.Resources;
using welveren.Properties;
using DevExpress.XtraTreeList.Nodes;
using welveren;
using DevExpress.Skins.XtraForm;

namespace Lanvedor.Reports
{
}
