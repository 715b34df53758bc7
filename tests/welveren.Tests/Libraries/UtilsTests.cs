/*
 * Tests the hierarchy helpers on a small Node class: flattening, building trees from parent keys
 * or from levels, building upward from leaves, and reconciling one tree against another. It also
 * covers CsvSplit and the Debouncer and Throttler timing helpers. The timing tests poll with
 * WaitUntil and read Throttler's shared static stopwatch.
 */
using Utils.Concurrency;
using Utils.Hierarchy;
using Utils.Parsing;
using Xunit;

namespace welveren.Tests.Libraries;

public class UtilsTests
{
	sealed class Node(string key, params Node[] kids)
	{
		public string Key { get; set; } = key;
		public List<Node> Kids { get; } = kids.ToList();
		public Node? Parent;
	}

	/// <summary>
	/// The tree is r with children a and b, and a has children a1 and a2.
	/// </summary>
	static Node Tree() => new("r", new Node("a", new Node("a1"), new Node("a2")), new Node("b"));

	[Fact]
	public void Flatten_WalksPreOrderWithParentAndLevel()
	{
		var roots = new[] { Tree() };
		// The walk is pre-order, so a parent always comes before its children.
		Assert.Equal("r,a,a1,a2,b", string.Join(",", roots.Flatten(n => n.Kids).Select(n => n.Key)));
		Assert.Equal("-r,r-a,a-a1,a-a2,r-b", string.Join(",", roots.FlattenWithParent(n => n.Kids).Select(t => t.Parent?.Key + "-" + t.Item.Key)));
		Assert.Equal("0,1,2,2,1", string.Join(",", roots[0].FlattenWithLevel(n => n.Kids).Select(t => t.Level)));
	}

	[Fact]
	public void BuildHierarchy_ByParentKeyAndByLevel()
	{
		// Item 3 names parent 9, which does not exist, so it becomes a second root next to 1.
		var flat = new[] { (id: 2L, parent: (long?)1), (id: 1L, parent: null), (id: 3L, parent: 9) };
		var roots = flat.BuildHierarchy(t => t.id, t => t.parent);
		Assert.Equal(new[] { 1L, 3L }, roots.Select(r => r.Item.id));
		Assert.Equal(1L, roots[0].Children.Single().Parent!.Item.id);

		// Each level-0 item starts a root, and the level-1 items attach to the most recent level-0
		// item.
		var byLevel = new[] { ("x", 0), ("y", 1), ("z", 1), ("w", 0) }.BuildHierarchy(t => t.Item2, t => t.Item1);
		Assert.Equal("x:y,z w:", string.Join(" ", byLevel.Select(r => r.Item + ":" + string.Join(",", r.Children.Select(c => c.Item)))));
		// Jumping from level 0 straight to level 2 leaves the item with no parent, which throws.
		Assert.Throws<InvalidOperationException>(() => new[] { 0, 2 }.BuildHierarchy(l => l));
	}

	[Fact]
	public void HierarchyBuilder_BuildsTreeFromLeavesUp()
	{
		var r = new Node("r");
		var a = new Node("a") { Parent = r };
		var leaves = new[] { new Node("a1") { Parent = a }, new Node("a2") { Parent = a }, new Node("b") { Parent = r } };
		var builder = new HierarchyBuilder<Node, string>(n => n.Parent, n => n.Key);
		// Only leaves are passed in. The builder reaches a and r by following Parent upward.
		builder.Build(leaves);
		Assert.Equal("r", builder.Roots.Single().Key);
		Assert.Equal(new[] { "a1", "a2" }, builder.GetChildren(a).Select(n => n.Key));
		var converted = builder.Convert<string>((n, kids) => n.Key + "(" + string.Join(",", kids) + ")").Single();
		Assert.Equal("r(a(a1(),a2()),b())", converted);
	}

	[Fact]
	public void HierarchyComparer_AddsUpdatesAndRemoves()
	{
		var current = new Node("root", new Node("keep"), new Node("gone"));
		var source = new Node("root", new Node("KEEP", new Node("child")), new Node("new"));
		var log = new List<string>();
		// The add callback inserts the new node after the sibling it is given, or first when that
		// sibling is null. OrdinalIgnoreCase lets "KEEP" match "keep", so that node is updated,
		// not replaced.
		new HierarchyComparer<Node, Node, string>(n => n.Kids, n => n.Kids, n => n.Key, n => n.Key,
			(parent, after, src) => { var n = new Node(src.Key); parent!.Kids.Insert(after == null ? 0 : parent.Kids.IndexOf(after) + 1, n); log.Add("add " + src.Key); return n; },
			n => log.Add("remove " + n.Key),
			(n, src) => log.Add("update " + n.Key),
			StringComparer.OrdinalIgnoreCase).Reconcile([current], [source]);
		// Matched nodes and additions are reported in source order, and removals come last.
		Assert.Equal(new[] { "update root", "update keep", "add child", "add new", "remove gone" }, log);
		// The remove callback only logs, so "gone" stays in the list. "new" is inserted after
		// "keep".
		Assert.Equal("keep,new,gone", string.Join(",", current.Kids.Select(n => n.Key)));
	}

	[Theory]
	[InlineData("a,b,c", "a|b|c")]
	[InlineData("a,\"b,c\",d", "a|b,c|d")]
	[InlineData("\"say \"\"hi\"\"\"", "say \"hi\"")]
	[InlineData("a,", "a|")]
	[InlineData("\"open", "open")]
	[InlineData("", "")]
	[InlineData("\"a\"x,b", "a|b")]
	[InlineData("a,b,c", "a|b", 2)]
	public void CsvSplit_SplitsFields(string line, string expected, int columns = int.MaxValue)
	{
		var parts = line.CsvSplit(numberOfColumns: columns);
		// Checking the count makes sure the trailing empty field of "a," is kept.
		Assert.Equal(expected.Split('|').Length, parts.Count);
		Assert.Equal(expected, string.Join("|", parts.ToArray()));
	}

	static void WaitUntil(Func<bool> condition)
	{
		// Polls at most 250 times at 20 ms, about five seconds.
		for (var wait = 0; !condition() && wait < 250; wait++)
			Thread.Sleep(20);
	}

	static void WaitForClock(TimeSpan interval)
	{
		// Blocks until the shared stopwatch has run at least two intervals before the hybrid test
		// asserts that its first call runs at once.
		while (Throttler._stopwatch.Elapsed < interval + interval)
			Thread.Sleep(10);
	}

	[Fact]
	public void Debouncer_TrailingRunsOnceWithLastArgument()
	{
		var calls = new List<int>();
		using var d = new Debouncer<int>(calls.Add, TimeSpan.FromMilliseconds(300), DebounceMode.Debouncing);
		d.Invoke(1);
		d.Invoke(2);
		d.Invoke(3);
		Assert.Empty(calls);
		WaitUntil(() => calls.Count > 0);
		// The extra 200 ms checks that no second trailing call follows the one for 3.
		Thread.Sleep(200);
		Assert.Equal(new[] { 3 }, calls);
	}

	[Fact]
	public void Debouncer_HybridRunsFirstCallAtOnceAndLastLater()
	{
		var interval = TimeSpan.FromMilliseconds(300);
		WaitForClock(interval);
		var calls = new List<int>();
		using var d = new Debouncer<int>(calls.Add, interval);
		d.Invoke(1);
		d.Invoke(2);
		d.Invoke(3);
		// In the default hybrid mode, the first call runs at once, before Invoke returns, while 2
		// and 3 are held back.
		Assert.Equal(new[] { 1 }, calls);
		WaitUntil(() => calls.Count > 1);
		Thread.Sleep(200);
		Assert.Equal(new[] { 1, 3 }, calls);
	}

	[Fact]
	public void Throttler_SkipsCallsInsideTheInterval()
	{
		// The interval is longer than everything the stopwatch has timed so far, plus ten minutes,
		// so the second call is certain to fall inside it.
		var interval = Throttler._stopwatch.Elapsed + TimeSpan.FromMinutes(10);   // longer than the run so far
		var t = new Throttler(interval);
		Assert.False(t.ShouldSkip());
		Assert.True(t.ShouldSkip());
		var keyed = new Throttler<string>(interval);
		Assert.False(keyed.ShouldSkip("a"));
		Assert.True(keyed.ShouldSkip("a"));
		// Each key is throttled on its own, so "b" is not skipped after "a".
		Assert.False(keyed.ShouldSkip("b"));
	}
}
