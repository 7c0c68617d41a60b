/*
 * Checks the goal rules on hand-built cards, where Cards takes value and color pairs, value 0 with
 * color 5 being a wild card, as the cases show. Validity, adding at either end, finding candidate
 * groups, fixing wild cards, and a two-goal phase's scoring are each tested on plain lists.
 */
using System.Collections.Generic;
using System.Linq;
using Phase10;
using Xunit;
using static TestCards;

public class GoalTests
{
    [Fact]
    public void RunValidity()
    {
        var run = new RunGoal(4);
        // 3, wild, 5, 6 holds: the wild stands for 4 at its place, and colors do not matter in a
        // run.
        Assert.True(run.IsGroupValide(Cards(3, 1, 0, 5, 5, 2, 6, 4)));
        Assert.True(run.IsGroupValide(Cards(0, 5, 0, 5, 11, 1, 12, 2)));
        Assert.False(run.IsGroupValide(Cards(3, 1, 4, 1, 5, 1)));            // too short
        Assert.False(run.IsGroupValide(Cards(3, 1, 5, 1, 4, 1, 6, 1)));      // not in order
        Assert.False(run.IsGroupValide(Cards(10, 1, 11, 1, 12, 1, 0, 5)));   // past 12
        Assert.False(run.IsGroupValide(Cards(0, 5, 1, 1, 2, 1, 3, 1)));      // below 1
        Assert.False(run.IsGroupValide(Cards(0, 5, 0, 5, 0, 5, 0, 5)));      // no value card
        Assert.False(run.IsGroupValide(Cards(1, 1, 2, 1, 3, 1, -1, 5)));     // skip card
    }

    [Fact]
    public void SameColorValidity()
    {
        var color = new SameColorGoal(3);
        Assert.True(color.IsGroupValide(Cards(3, 2, 0, 5, 9, 2)));
        Assert.False(color.IsGroupValide(Cards(3, 2, 4, 1, 9, 2)));
        Assert.False(color.IsGroupValide(Cards(0, 5, 0, 5, 0, 5)));
        Assert.False(color.IsGroupValide(Cards(3, 2, -1, 5, 9, 2)));
    }

    [Fact]
    public void AppendAndPrepend()
    {
        var run = new RunGoal(3);
        // 5, 6, 7 of mixed colors: the 4 fits only in front, and the 9 fits at neither end because
        // 8 is missing.
        var group = Cards(5, 1, 6, 2, 7, 3);
        var four = Cards(4, 1)[0];
        Assert.False(run.CanAppendToGroup(group, four));
        Assert.True(run.CanPrependToGroup(group, four));
        Assert.True(run.CanAddCardToGroup(group, Cards(8, 1)[0]));
        Assert.False(run.CanAddCardToGroup(group, Cards(9, 1)[0]));
        Assert.True(new SetGoal(3).CanAddCardToGroup(Cards(5, 1, 5, 2, 5, 3), Cards(0, 5)[0]));
    }

    [Fact]
    public void CompliantGroupsArePaddedWithWildCards()
    {
        // From 2, 3, 3, 7, 8, 12, two wilds and a skip, the duplicate 3 and the skip are dropped,
        // and the two wilds pad each run they bring up to four; 12 cannot be brought up to four,
        // so it stays alone.
        var runs = new RunGoal(4).FindCompliantGroups(Cards(2, 1, 3, 1, 3, 2, 7, 1, 8, 1, 12, 3, 0, 5, 0, 5, -1, 5));
        Assert.Equal(new[] { "2,3,0,0", "7,8,0,0", "12" }, runs.Select(g => string.Join(",", g.Select(c => c.Value))));

        // With nothing above 12, the wild goes in front as 11.
        var atTheEnd = new RunGoal(2).FindCompliantGroups(Cards(12, 1, 0, 5));
        Assert.Equal(new[] { 0, 12 }, atTheEnd[0].Select(c => c.Value));
        Assert.True(new RunGoal(2).IsGroupValide(atTheEnd[0]));

        // Color 1 gets 3, 9 and the wild, while the lone color-2 card stays at one, since one wild
        // would not reach three.
        var colors = new SameColorGoal(3).FindCompliantGroups(Cards(3, 1, 9, 1, 4, 2, 0, 5, -1, 5));
        Assert.Equal(new[] { 3, 1 }, colors.Select(g => g.Count));
        Assert.Empty(new SameColorGoal(3).FindCompliantGroups(Cards(0, 5, 0, 5, 0, 5)));
    }

    [Fact]
    public void FreezingGivesWildCardsTheirPlace()
    {
        // The wilds take 3 and 5 around the 4, each with a color from 1 to 4.
        var run = Cards(0, 5, 4, 2, 0, 5);
        new RunGoal(3).FreezeGroup(run);
        Assert.Equal(new[] { 3, 4, 5 }, run.Select(c => c.Value));
        Assert.All(run, c => Assert.InRange(c.color, 1, 4));

        var color = Cards(7, 3, 0, 5);
        new SameColorGoal(2).FreezeGroup(color);
        Assert.False(color[1].IsWildCard);
        Assert.Equal(3, color[1].color);

        // With no value card to anchor them, the wilds stay wild.
        var wildOnly = Cards(0, 5, 0, 5);
        new RunGoal(2).FreezeGroup(wildOnly);
        Assert.All(wildOnly, c => Assert.True(c.IsWildCard));
    }

    [Fact]
    public void PhaseScoresAndHandsOutGroupsOnlyWhenReached()
    {
        var phase = new Phase(new SetGoal(3), new RunGoal(4));
        // 5, 5, wild, 1, 2, 3, 11 has the set but the run lacks its 4, so no group is handed out
        // and the hand keeps all seven cards.
        var hand = Cards(5, 1, 5, 2, 0, 5, 1, 3, 2, 3, 3, 3, 11, 1);
        List<Card> g1, g2;
        Assert.Equal(30, phase.EvaluateCards(hand, out g1, out g2));
        Assert.Null(g1);
        Assert.Null(g2);
        Assert.Equal(7, hand.Count);

        hand.Add(Cards(4, 1)[0]);
        // Once the 4 completes the run, both groups come back, with the run in order 1 to 4.
        Assert.Equal(35, phase.EvaluateCards(hand, out g1, out g2));
        Assert.True(phase.IsGoalReached(g1, g2));
        Assert.Equal(new[] { 1, 2, 3, 4 }, g2.Select(c => c.Value));
        // 5, 6, 5 is no set, so this one-goal phase is not reached.
        Assert.False(new Phase(new SetGoal(3), null).IsGoalReached(Cards(5, 1, 6, 1, 5, 2), null));
    }

    [Fact]
    public void GoalNamesAreLocalized()
    {
        // The old LANG value is put back in finally so later tests see their own language.
        string lang = System.Environment.GetEnvironmentVariable("LANG");
        try
        {
            System.Environment.SetEnvironmentVariable("LANG", "de_DE.UTF-8");
            Assert.Equal("7er Folge", new RunGoal(7).ToString());
            Assert.Equal("7 Karten einer Farbe", new SameColorGoal(7).ToString());
            Assert.Equal("Spiel verlassen?", I18nText.GetI18nString("exit_game"));
            System.Environment.SetEnvironmentVariable("LANG", "uk_UA.UTF-8");
            Assert.Equal("Последовательность из 4 карт", new RunGoal(4).ToString());
            Assert.Equal("Да", I18nText.GetI18nString("yes"));
            // Japanese falls back to the English texts.
            System.Environment.SetEnvironmentVariable("LANG", "ja_JP.UTF-8");
            Assert.Equal("Run of 4", new RunGoal(4).ToString());
            Assert.Equal("5 cards of one color", new SameColorGoal(5).ToString());
        }
        finally
        {
            System.Environment.SetEnvironmentVariable("LANG", lang);
        }
    }
}
