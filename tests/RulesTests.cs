/*
 * Drives the game rules directly on GameState: dealing, the computer's turn step by step through
 * Game.ComputeNextStep, where skip cards go, round scoring and phase advance, and saving,
 * serialization and cloning. The assembly attribute below turns off parallel runs for every test
 * file, since they share PlayerPrefs keys, environment variables and static instances.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using Phase10;
using UnityEngine;
using Xunit;
using static TestCards;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class RulesTests
{
    [Fact]
    public void NewGameDealsPlayersAndStartsTheDiscardPileWithAValueCard()
    {
        var classic = Game.StartNewGame(new GameSettings { Players = 3 });
        Assert.Equal(10, classic.Phases.Count);
        Assert.Equal(new Phase(new SetGoal(3), new SetGoal(3)), classic.Phases[0]);
        Assert.Equal(3, classic.PlayerStates.Count);
        Assert.All(classic.PlayerStates, p => Assert.Equal(10, p.HandCards.Count));
        Assert.Equal(1, classic.discardPile.Count);
        Assert.True(classic.discardPile.Peek().IsValueCard);

        // The test expects difficulty 200 to deal the computer, player 1, nothing but wild cards,
        // while the local player gets a mixed hand.
        var random = Game.StartNewGame(new GameSettings { Players = 2, RandomPhases = true, Difficulty = 200 });
        Assert.Equal(10, random.Phases.Distinct().Count());
        Assert.Equal(2, random.PlayerStates.Count);
        Assert.All(random.PlayerStates[1].HandCards, c => Assert.True(c.IsWildCard));
        Assert.False(random.PlayerStates[0].HandCards.All(c => c.IsWildCard));
    }

    [Fact]
    public void ComputerTurnDrawsLaysOutDiscardsAndPassesOn()
    {
        var state = Game.StartNewGame(new GameSettings { Players = 2 });
        state.SelectNextPlayer();
        var nora = state.PlayerStates[1];
        // Three 4s, three 9s, a 12 and a 7 are enough for phase 1's two sets of three.
        nora.HandCards = Cards(4, 1, 4, 2, 4, 3, 9, 1, 9, 2, 9, 3, 12, 4, 7, 2);
        state.discardPile.Push(Cards(11, 4)[0]);

        // Each call performs one step of the computer's turn; false at the end means nothing was
        // done because a human is to move.
        Assert.True(Game.ComputeNextStep(state)); // draws: the 11 raises no score, so from stock
        Assert.True(state.cardDrawn);
        Assert.Equal(9, nora.HandCards.Count);
        Assert.Equal(11, state.discardPile.Peek().Value);

        // Index 8 is the card just drawn at random, and swapping in a fixed 5 makes the rest of
        // the turn predictable.
        nora.HandCards.RemoveAt(8);
        nora.HandCards.Add(Cards(5, 1)[0]);
        Assert.True(Game.ComputeNextStep(state)); // lays out sets of 4 and 9
        Assert.True(nora.PhaseCompleted);
        Assert.Equal(new[] { 4, 4, 4 }, nora.FirstGroup.Select(c => c.Value));
        Assert.Equal(new[] { 9, 9, 9 }, nora.SecondGroup.Select(c => c.Value));

        Assert.True(Game.ComputeNextStep(state)); // nothing to lay off: discards
        Assert.True(state.cardDisposed);
        Assert.Equal(2, nora.HandCards.Count);

        Assert.True(Game.ComputeNextStep(state)); // play passes on
        Assert.Equal(0, state.currentPlayerIndex);
        Assert.False(Game.ComputeNextStep(state)); // the local player moves by hand
    }

    [Fact]
    public void ComputerLaysOffOntoCompletedGroupsAndPendingSkipCostsTheTurn()
    {
        var state = Game.StartNewGame(new GameSettings { Players = 3 });
        state.SelectNextPlayer();
        var nora = state.PlayerStates[1];
        // Nora's phase is done and she has drawn, so the next step lays off: the 8 goes on her set
        // of 8s, leaving the 2.
        nora.PhaseCompleted = true;
        nora.FirstGroup = Cards(6, 1, 6, 2, 6, 3);
        nora.SecondGroup = Cards(8, 1, 8, 2, 8, 3);
        nora.HandCards = Cards(8, 4, 2, 2);
        state.cardDrawn = true;

        Assert.True(Game.ComputeNextStep(state));
        Assert.Equal(4, nora.SecondGroup.Count);
        Assert.Single(nora.HandCards);

        // Player 2 holds a pending skip; with Nora's discard marked done, the two steps pass the
        // turn to player 2 and spend the skip, marking that turn as drawn and discarded.
        state.PlayerStates[2].ActionCard = Cards(Card.SKIP_VALUE, 5)[0];
        state.cardDisposed = true;
        Assert.True(Game.ComputeNextStep(state));
        Assert.True(Game.ComputeNextStep(state));
        Assert.Null(state.PlayerStates[2].ActionCard);
        Assert.True(state.cardDrawn && state.cardDisposed);
        Assert.True(Game.ComputeNextStep(state));
        Assert.Equal(0, state.currentPlayerIndex);
    }

    [Fact]
    public void ComputerGivesSkipCardToThePlayerAheadOrTheOneWithFewestCards()
    {
        var state = Game.StartNewGame(new GameSettings { Players = 4 });
        state.SelectNextPlayer();
        // Player 3, the only one ahead in phase, gets the skip, and the skip does not go onto the
        // discard pile.
        state.PlayerStates[1].HandCards = Cards(Card.SKIP_VALUE, 5, 3, 1);
        state.PlayerStates[3].currentPhaseNumber = 2;
        Game.DisposeCard(state);
        Assert.NotNull(state.PlayerStates[3].ActionCard);
        Assert.Equal(1, state.discardPile.Count);

        // Player 2, now with two cards left, gets the second skip even though player 3, who
        // already holds one, is still ahead.
        state.PlayerStates[2].PhaseCompleted = true;
        state.PlayerStates[2].HandCards.RemoveRange(0, 8);
        state.PlayerStates[1].HandCards.Add(Cards(Card.SKIP_VALUE, 5)[0]);
        Game.DisposeCard(state);
        Assert.NotNull(state.PlayerStates[2].ActionCard);
    }

    [Fact]
    public void ComputerKeepsTheDiscardTopOnlyWhenItRaisesTheScore()
    {
        var state = Game.StartNewGame(new GameSettings { Players = 2 });
        state.SelectNextPlayer();
        var nora = state.PlayerStates[1];
        // With 4, 4, 9, 12 in hand, the 9 on the pile pairs the 9s, so it is taken and the pile
        // drops back to its dealt card.
        nora.HandCards = Cards(4, 1, 4, 2, 9, 1, 12, 3);
        state.discardPile.Push(Cards(9, 4)[0]);
        Game.SelectBestCardToDrawnToCompletePhase(state);
        Assert.Contains(nora.HandCards, c => c.Value == 9 && c.color == 4);
        Assert.Equal(1, state.discardPile.Count);
    }

    [Fact]
    public void RoundEndCountsPointsAndMovesOnThePhaseOfWhoCompletedIt()
    {
        var state = Game.StartNewGame(new GameSettings { Players = 2 });
        var me = state.PlayerStates[0];
        var nora = state.PlayerStates[1];
        Assert.Null(state.PhaseWinner);
        me.PhaseCompleted = true;
        me.HandCards.Clear();
        // Nora's wild, 12 and 3 are worth 40 together, and my empty hand scores 0.
        nora.HandCards = Cards(0, 5, 12, 1, 3, 2);
        nora.FirstGroup = Cards(7, 1);
        Assert.Same(me, state.PhaseWinner);
        Assert.Null(state.GameWinner);

        state.ComputeCardPoints();
        // Calling twice still yields one entry per player, so a round is counted only once.
        state.ComputeCardPoints();
        Assert.Equal(new[] { 0 }, me.roundPoints);
        Assert.Equal(new[] { 40 }, nora.roundPoints);

        // Only the winner moves on a phase; the new round deals ten cards and clears laid-out
        // groups.
        state.StartNexRound();
        Assert.Equal(1, me.currentPhaseNumber);
        Assert.Equal(state.Phases[1], me.CurrentPhase);
        Assert.Equal(0, nora.currentPhaseNumber);
        Assert.False(me.PhaseCompleted);
        Assert.Equal(10, me.HandCards.Count);
        Assert.Empty(nora.FirstGroup);

        // Index 9 is the tenth and last phase, so completing it wins the game.
        me.currentPhaseNumber = 9;
        me.PhaseCompleted = true;
        Assert.Same(me, state.GameWinner);
    }

    [Fact]
    public void GameIsSavedLoadedAndDeletedThroughPlayerPrefs()
    {
        var app = new ApplicationState();
        // Random phases and a drawn card are state that must survive the round trip.
        app.StartNewGame(new GameSettings { Players = 3, RandomPhases = true });
        app.gameState.TakeCardFromStock();
        app.SaveState();

        var loaded = new ApplicationState();
        loaded.LoadState();
        Assert.Equal(app.gameState.Phases, loaded.gameState.Phases);
        Assert.Equal(app.gameState.PlayerStates[0].HandCards, loaded.gameState.PlayerStates[0].HandCards);
        Assert.True(loaded.gameState.cardDrawn);

        // A second process: a fresh application domain reads the saved file anew.
        var domain = System.AppDomain.CreateDomain("second run", null, System.AppDomain.CurrentDomain.SetupInformation);
        domain.DoCallBack(LoadInThisDomain);
        // The next five random cards agree across domains, so the random source's state is saved
        // with the game.
        Assert.Equal(NextCards(app.gameState), domain.GetData("next cards"));
        System.AppDomain.Unload(domain);

        app.DeleteState();
        var none = new ApplicationState();
        none.LoadState();
        Assert.Null(none.gameState);
    }

    static void LoadInThisDomain()
    {
        ApplicationState.Instance.LoadState();
        System.AppDomain.CurrentDomain.SetData("next cards", NextCards(ApplicationState.Instance.gameState));
    }

    static string NextCards(GameState state)
    {
        // Joins the values GenerateRandomCard gives for arguments 0 to 4 into a string, which can
        // be passed across AppDomain boundaries.
        return string.Join(",", Enumerable.Range(0, 5).Select(i => state.GenerateRandomCard(i).Value));
    }

    [Fact]
    public void StreamWithForeignTypeIsRefused()
    {
        var stream = new MemoryStream();
        // A well-formed stream holding only an ArrayList must still be refused with
        // SerializationException.
        new BinaryFormatter().Serialize(stream, new System.Collections.ArrayList());
        stream.Position = 0;
        Assert.Throws<SerializationException>(() => GameState.Deserialize(stream));
    }

    [Fact]
    public void DeepCloneSharesNoCardAndDrawsTheSameNextCard()
    {
        var state = Game.StartNewGame(new GameSettings { Players = 2 });
        var clone = state.DeepClone();
        Assert.NotSame(state.PlayerStates[0].HandCards[0], clone.PlayerStates[0].HandCards[0]);
        clone.PlayerStates[0].HandCards[0].Value = 99;
        Assert.NotEqual(99, state.PlayerStates[0].HandCards[0].Value);
        // Five draws from each give identical cards, so the clone carries the stock's random state
        // too.
        for (int i = 0; i < 5; i++)
        {
            var a = state.GetNextCardFromStock(false, false);
            var b = clone.GetNextCardFromStock(false, false);
            Assert.Equal(new[] { a.Id, a.Value, a.color }, new[] { b.Id, b.Value, b.color });
        }
    }
}
