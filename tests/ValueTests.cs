/*
 * Tests cover small value and helper types. These include Maybe's creation, branching and equality
 * rules, a bounded most-recent list, and a matcher that splits two sequences into pairs and
 * one-sided leftovers. The rest cover time-ordered GUIDs, time providers, pooled arrays, a
 * builder, lambda disposal, a reentry guard and non-negative integers. Each test builds values,
 * exercises them and asserts only on the results.
 */
using Lantenix.Common.Utilities;
using Xunit;

namespace Lantenix.Common.Tests;

public class ValueTests
{
    [Fact]
    public void Maybe_CreatesAndBranchesOnPresentAndEmptyValues()
    {
        var present = Maybe.Create("value");
        var empty = Maybe.Create<string>(null);
        var branches = new List<string>();

        // Else runs only when the preceding IfHasValueThen found no value, so the list gets the
        // present value and the empty Maybe's else branch.
        present.IfHasValueThen(value => branches.Add(value)).Else(() => branches.Add("else of present"));
        empty.IfHasValueThen(value => branches.Add(value)).Else(() => branches.Add("else of empty"));

        Assert.Equal(new[] { "value", "else of empty" }, branches);
        Assert.Equal("then", empty.IfIsEmptyThenReturn(() => "then").ElseReturn(() => "else"));
        Assert.Equal("else", present.IfIsEmptyThenReturn(() => "then").ElseReturn(() => "else"));
        Assert.Equal("value", present.ReturnValueOr(() => "other"));
        Assert.Equal("other", empty.ReturnValueOr(() => "other"));
        Assert.Equal(5, Maybe.CreateValue<int>(5).Value);
        // CreateValue takes a nullable struct, and null gives an empty Maybe.
        Assert.False(Maybe.CreateValue<int>(null).HasValue);
        Assert.Equal(present, "value".ToMaybe());
        // IsOfType gives a Maybe holding the cast value, or an empty one when the object is of
        // another type.
        Assert.Equal(present, ((object)"value").IsOfType<string>());
        Assert.False(((object)5).IsOfType<string>().HasValue);
    }

    [Fact]
    public void MaybeEqualityTreatsEmptiesAsEqualAndNeverEqualToAValue()
    {
        var empty = Maybe.Create<string>(null);

        Assert.True(empty == Maybe<string>.Empty);
        Assert.True(empty != Maybe.Create("a"));
        Assert.True(Maybe.Create("a") == Maybe.Create("a"));
        Assert.True(Maybe.Create("a") != Maybe.Create("b"));
        // Equals also accepts a bare value and compares it with the contained one.
        Assert.True(Maybe.Create("a").Equals("a"));
        Assert.False(empty.Equals((object)null));
        // An empty Maybe hashes to 0 and prints as an empty string, while reading its Value
        // throws.
        Assert.Equal(0, empty.GetHashCode());
        Assert.Equal(string.Empty, empty.ToString());
        Assert.Throws<InvalidOperationException>(() => empty.Value);
        // Constructing with the flag true but no value is rejected.
        Assert.Throws<InvalidOperationException>(() => new Maybe<string>(true));
    }

    [Fact]
    public void Collections_MostRecentListMatchAndLamdaComparer()
    {
        // Capacity 3 keeps only the newest three items, so appending 1 to 4 drops 1.
        var list = new MostRecentList<int>(3).Append(1).Append(2).Append(3).Append(4);
        // Strings of equal length count as equal and hash by length, so "a" matches "x".
        var byLength = new EqualityComparerLamda<string>((x, y) => x.Length == y.Length, x => x.Length);

        var result = new[] { "a", "bb", "ccc" }.Match(new[] { "x", "yyyy" }, byLength);

        Assert.Equal(new[] { 2, 3, 4 }, list);
        Assert.Equal("2\n3\n4", list.ToString());
        // "bb" and "ccc" have no target of equal length, and "yyyy" has no source of equal length.
        Assert.Equal(("a", "x"), result.Matches.Single());
        Assert.Equal(new[] { "bb", "ccc" }, result.SourceOnly);
        Assert.Equal(new[] { "yyyy" }, result.TargetOnly);
    }

    [Fact]
    public void MatchPairsEachDuplicateAndKeepsOneSidedItems()
    {
        var result = new[] { 1, 1, 2 }.Match(new[] { 1, 3 });

        // Both 1s in the source pair with the single 1 in the target, so one target item can be
        // matched more than once.
        Assert.Equal(new[] { (1, 1), (1, 1) }, result.Matches);
        Assert.Equal(new[] { 2 }, result.SourceOnly);
        Assert.Equal(new[] { 3 }, result.TargetOnly);
    }

    [Fact]
    public void MostRecentListAppendLeavesTheOriginalUnchanged()
    {
        var original = new MostRecentList<int>(2).Append(1);

        // Append returns a new list, so discarding its results leaves original holding only 1.
        original.Append(2).Append(3);

        Assert.Equal(new[] { 1 }, original);
    }

    [Fact]
    public void TimeOrderedIds_LaterTimesGiveLargerLeadingBytes()
    {
        var earlier = new DateTimeOffset(2026, 1, 1, 0, 0, 0, TimeSpan.Zero);
        var provider = new SequentialGuidProvider();

        // The first six bytes are compared as hex, and the GUID for one second later must sort
        // after the earlier one.
        var first = provider.GetGuidValue(earlier).ToByteArray().Take(6).ToArray();
        var second = earlier.AddSeconds(1).ToGuid().ToByteArray().Take(6).ToArray();

        Assert.True(Convert.ToHexString(first).CompareTo(Convert.ToHexString(second)) < 0);
        // Two GUIDs for the same instant still differ.
        Assert.NotEqual(provider.GetGuidValue(earlier), provider.GetGuidValue(earlier));
    }

    [Fact]
    public void Clocks_NowCustomAndAddCurrentTime()
    {
        var midnight = new DateTimeOffset(2026, 3, 4, 0, 0, 0, TimeSpan.Zero);
        var before = DateTimeOffset.Now;

        var now = new TimeProviderNow().Get();
        // The date comes from the custom provider and the current time of day is added to it. The
        // result must therefore lie between midnight plus the time of day before the call and
        // midnight plus the time of day after it.
        var withTime = new TimeProviderAddCurrentTime(new TimeProviderCustom(() => midnight)).Get();

        Assert.InRange(now, before, DateTimeOffset.Now);
        Assert.Equal(midnight, new TimeProviderCustom(() => midnight).Get());
        Assert.InRange(withTime, midnight + before.TimeOfDay, midnight + DateTimeOffset.Now.TimeOfDay);
    }

    [Fact]
    public void SmallHelpers_RentBuildDisposeSkipWhenBusyAndCount()
    {
        var disposals = new List<string>();
        var notWhenBusy = new NotWhenBusy();
        var runs = 0;

        using (var rental = new ArrayPoolRental<byte>().Rent(100))
        {
            Assert.True(rental.RentedArray.Length >= 100);
        }
        // With runs the action and hands back the list it wraps, which stays empty.
        var built = Builder.Create(new List<int>()).With(() => disposals.Add("built"));
        var disposable = new LamdaDisposable(() => disposals.Add("managed"), () => disposals.Add("unmanaged"));
        disposable.Dispose();
        // The second Dispose does nothing, so each action is recorded only once.
        disposable.Dispose();
        // The nested Execute arrives while the guard is busy and is skipped, and the later call
        // runs, giving two runs in all.
        notWhenBusy.Execute(() => { runs++; notWhenBusy.Execute(() => runs++); });
        notWhenBusy.Execute(() => runs++);

        Assert.Empty(built);
        Assert.Equal(new[] { "built", "managed", "unmanaged" }, disposals);
        Assert.Equal(2, runs);
        // Zero is accepted, and only negatives are rejected, as the next test shows.
        Assert.Equal(0, new PositiveInteger(0).Value);
        Assert.Equal(new PositiveInteger(3), new PositiveInteger(3));
        Assert.Equal(1, Exactly.Once);
        Assert.Equal(2, Exactly.Twice);
    }

    [Fact]
    public void PositiveIntegerRejectsANegativeValueNamingTheArgument()
    {
        var exception = Assert.Throws<ArgumentOutOfRangeException>(() => new PositiveInteger(-1));

        Assert.Equal("index", exception.ParamName);
    }

    [Fact]
    public void NotWhenBusyRunsAgainAfterAnActionThrew()
    {
        var notWhenBusy = new NotWhenBusy();
        var ran = false;

        // The guard is released even when the action throws, so a later call still runs.
        Assert.Throws<InvalidOperationException>(() => notWhenBusy.Execute(() => throw new InvalidOperationException()));
        notWhenBusy.Execute(() => ran = true);

        Assert.True(ran);
    }
}
