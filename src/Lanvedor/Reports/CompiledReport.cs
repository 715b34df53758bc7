using System.Collections.Concurrent;

using DataContainers;
using Lanvedor.Compression.Rac;
using Lanvedor.Reports.Core;
using Search;
using MiscUtils;
using System.Resources;
using welveren.Properties;
using DevExpress.XtraTreeList.Nodes;
using welveren;
using DevExpress.Skins.XtraForm;

namespace Lanvedor.Reports
{
}
