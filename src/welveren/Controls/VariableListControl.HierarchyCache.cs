/*
 * Two caches derived from a tree of CountNodeInformation nodes reached through their subnodes. One
 * pairs every node with the node FlattenWithParent gives alongside it, and the other finds the
 * node that holds a given count id.
 */
using Lanvedor.Reports.Core;
using Utils.Hierarchy;
using DataContainers;
using System.Collections.Generic;
using System.Linq;
using DevExpress.XtraEditors;

namespace welveren.Controls
{
	public class VariableListControl: XtraUserControl
	{
		protected ArgumentBasedCache<CountNodeInformation[], Dictionary<CountNodeInformation, CountNodeInformation>> _parents
			= new ArgumentBasedCache<CountNodeInformation[], Dictionary<CountNodeInformation, CountNodeInformation>>
			(countNodes =>
				countNodes
					.FlattenWithParent(n => n.subnodes)
					.ToDictionary(t => t.Item2, t => t.Item1));

		protected ArgumentBasedCache<CountNodeInformation[], Dictionary<int, CountNodeInformation>> _parents2
			= new ArgumentBasedCache<CountNodeInformation[], Dictionary<int, CountNodeInformation>>
			(countNodes =>
				countNodes
					.Flatten(n => n.subnodes)
					.SelectMany(node => node.counts.Select(count => (count.id, node)))
					.ToDictionary(t => t.id, t => t.node));

		public VariableListControl()
		{
		}
	}
}
