/*
 * Pins the behaviour of small MiscUtils helpers used across the app: sequence extensions, array
 * comparison, data-size formatting, quoting, deferred event firing, a two-way dictionary and the
 * JSON save/load base types. Several cases record edge behaviour on purpose, such as
 * SkipDuplicates also dropping a repeat of the first item, CompareArrays weighing length before
 * contents, and Quote leaving an already quoted string alone. The JSON test writes to a temporary
 * file and deletes it in a finally block.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using MiscUtils;
using MiscUtils.Json;
using Xunit;

namespace welveren.Tests.Libraries;

public class MiscUtilsTests
{
    [Fact]
    public void SkipDuplicatesDropsAdjacentRepeatsFromTheFirstItemOn()
    {
        Assert.Equal(new[] { 1, 2 }, new[] { 1, 1, 2 }.SkipDuplicates());      // the repeat of the first item goes too
        // Only adjacent repeats are dropped: the final 1 follows a 2 and is kept.
        Assert.Equal(new[] { 1, 2, 1 }, new[] { 1, 1, 2, 2, 1 }.SkipDuplicates());
        Assert.Equal(new[] { 0, 5 }, new[] { 0, 5 }.SkipDuplicates());          // a leading default(T) is kept
    }

    [Fact]
    public void ReplaceReplacesAdjacentOccurrences()
    {
        Assert.Equal(new[] { 9, 9, 2 }, new[] { 1, 1, 2 }.Replace(1, 9));
        // The pattern {1, 2} occurs twice in a row, and each occurrence becomes a single 0, so
        // five items shrink to three.
        Assert.Equal(new[] { 0, 0, 3 }, new[] { 1, 2, 1, 2, 3 }.Replace(new[] { 1, 2 }, 0));
    }

    /// <summary>
    /// Only the sign of CompareArrays is checked, not its magnitude.
    /// </summary>
    [Theory]
    [InlineData(new[] { 1, 2 }, new[] { 1, 2 }, 0)]
    [InlineData(new[] { 1, 2 }, new[] { 1, 3 }, -1)]
    [InlineData(new[] { 9 }, new[] { 1, 1 }, -1)]   // shorter sorts first whatever its contents
    [InlineData(new[] { 2, 0 }, new[] { 1, 9 }, 1)]
    public void CompareArraysOrdersByLengthThenElements(int[] a, int[] b, int sign) =>
        Assert.Equal(sign, Math.Sign(a.CompareArrays(b)));

    /// <summary>
    /// The Replace of ',' with '.' lets the cases pass under cultures with a comma decimal
    /// separator. Decimal units divide by 1000 (1,900,000 gives 1.90 MB) and binary units by 1024
    /// (1,536,000 / 1,048,576 = 1.4648 gives 1.46 MiB); KB is shown without decimals, so 1500 gives
    /// 1 KB.
    /// </summary>
    [Theory]
    [InlineData(0UL, false, "0 bytes")]
    [InlineData(1500UL, false, "1 KB")]
    [InlineData(1900000UL, false, "1.90 MB")]
    [InlineData(1536000UL, true, "1.46 MiB")]
    [InlineData(1610612736UL, true, "1.50 GiB")]
    public void FormatDataSize(ulong size, bool pow2, string expected) =>
        Assert.Equal(expected, Util.FormatDataSize(size, pow2).Replace(',', '.'));

    /// <summary>
    /// The cases expect quotes around text holding a comma or a quote, inner quotes doubled, and
    /// plain text returned unchanged.
    /// </summary>
    [Theory]
    [InlineData("a,b", "\"a,b\"")]
    [InlineData("say \"hi\"", "\"say \"\"hi\"\"\"")]
    [InlineData("plain", "plain")]
    [InlineData("\"x,y\"", "\"x,y\"")]   // already quoted
    public void QuoteOnlyWhenNeeded(string s, string expected) => Assert.Equal(expected, s.Quote());

    [Fact]
    public void SmallHelpersTheAppUses()
    {
        Assert.True(typeof(int?).IsNumeric());
        Assert.False(typeof(string).IsNumeric());
        // The Where call turns the array into a lazy sequence, so the predicate IndexOf is tested
        // on a plain IEnumerable; the List case shows -1 when nothing matches.
        Assert.Equal(2, new[] { "a", "b", "c" }.Where(_ => true).IndexOf(s => s == "c"));
        Assert.Equal(-1, new List<int> { 1 }.IndexOf(s => s == 2));
        // Pairs yields each unordered pair once, in input order: three items give three pairs.
        Assert.Equal(new[] { ("a", "b"), ("a", "c"), ("b", "c") }, new[] { "a", "b", "c" }.Pairs());
        Assert.Equal(4, 2.Transform(i => i * 2));
        int seen = 0;
        // Callback returns its input either way and runs the action only when the predicate holds;
        // 3 > 5 is false, so seen stays 0.
        Assert.Equal(3, 3.Callback(i => i > 5, i => seen = i));
        Assert.Equal(0, seen);
    }

    [Fact]
    public void EventsRaisedInsideAHandlerAreDeferred()
    {
        var order = new List<string>();
        var sender = new object();
        EventHandler inner = (s, e) => order.Add("inner");
        EventHandler outer = (s, e) => { sender.Fire(inner); order.Add("outer"); };
        // outer fires inner while it is still running, yet "inner" is recorded after "outer", so
        // the nested Fire waits until the outer handler has returned.
        sender.Fire(outer);
        Assert.Equal(new[] { "outer", "inner" }, order);
        sender.Fire((EventHandler)null);   // no handler: nothing happens
    }

    [Fact]
    public void BidirectionalDictionaryMapsBothWaysAndRejectsDuplicates()
    {
        var d = new BidirectionalDictionary<string, int>();
        d.Add("one", 1);
        Assert.Equal(1, d.Forward["one"]);
        Assert.Equal("one", d.Reverse[1]);
        // A second key for an existing value throws, which keeps the reverse map one-to-one.
        Assert.Throws<ArgumentException>(() => d.Add("uno", 1));
    }

    /// <summary>
    /// Settings gains Save and Load from JsonAware and remembers the file it was loaded from; Rec
    /// gains the same through streams from JsonRec.
    /// </summary>
    public class Settings : JsonAware<Settings> { public string Name { get; set; } public int Count { get; set; } }
    public record Rec(string Name, int Count) : JsonRec<Rec>;

    [Fact]
    public void JsonTypesRoundTripThroughFilesAndStreams()
    {
        var file = Path.GetTempFileName();
        try
        {
            new Settings { Name = "x", Count = 3 }.Save(file);
            Assert.Contains("\"count\":3", File.ReadAllText(file));   // camelCase names
            var loaded = Settings.Load(file);
            Assert.Equal(("x", 3), (loaded.Name, loaded.Count));
            loaded.Count = 4;
            loaded.Save();                                              // saves back to the file it came from
            Assert.Equal(4, Settings.Load(file).Count);
            // Loading a file that does not exist returns what the factory builds.
            Assert.Equal(7, Settings.Load(file + ".missing", factory: () => new Settings { Count = 7 }).Count);

            var ms = new MemoryStream();
            new Rec("r", 2).Save(ms);
            ms.Position = 0;
            // Record equality compares Name and Count, so the loaded record equals a new one with
            // the same values.
            Assert.Equal(new Rec("r", 2), Rec.Load(ms));
        }
        finally { File.Delete(file); }
    }
}
