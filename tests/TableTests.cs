/*
 * Drives the table scene headlessly. Open builds it and advances the engine loop, and the tests
 * then act as the user would: clicking piles, dragging card views onto goals, players or the
 * discard pile, and pressing dialog buttons. They check both the GameState model and the views,
 * and EngineLoop.Run advances simulated time to reach the opponent's delayed play, paced by
 * AppSettingsController.gameSpeed.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Phase10;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;
using static TestCards;

public class TableTests
{
    /// <summary>
    /// The table as the engine opens it: set up, Start on the first frame, the first sync one
    /// second later.
    /// </summary>
    static GameController2 Open(GameState state)
    {
        // A table left from an earlier test is destroyed first so that two tables never run in the
        // same loop.
        if (GameController2.Instance != null)
        {
            UnityEngine.Object.Destroy(GameController2.Instance.gameObject);
        }
        // The scene takes its game from ApplicationState.Instance, so the state is set before
        // SetUp; null means no game.
        ApplicationState.Instance.gameState = state;
        GameController2 table = TableScene.SetUp();
        EngineLoop.Run(1.1f);
        return table;
    }

    static GameState TwoPlayers(params int[] hand)
    {
        // hand, given as value and color pairs, replaces player 0's dealt cards; with none, the
        // random deal stays.
        var state = Game.StartNewGame(new GameSettings { Players = 2 });
        if (hand.Length > 0)
        {
            state.PlayerStates[0].HandCards = Cards(hand);
        }
        return state;
    }

    static CardController2 View(GameController2 table, Card card)
    {
        return table.GetCardGameObjectForCard(card);
    }

    static void Drag(CardController2 card, Component target)
    {
        // The begin, drag and end events carry pointer positions and the object under the pointer,
        // and the end event names the target where the card lands.
        card.OnBeginDrag(new PointerEventData { position = card.transform.position, pointerEnter = card.gameObject });
        var over = new PointerEventData { position = target.transform.position, pointerEnter = target.gameObject };
        card.OnDrag(over);
        card.OnEndDrag(over);
    }

    static bool Hidden(Component dialog)
    {
        // A dialog is open while its Animator's "hidden" flag is false.
        return dialog.GetComponent<Animator>().GetBool("hidden");
    }

    [Fact]
    public void TableOpensWithHandsLabelsAndDiscardPile()
    {
        var table = Open(TwoPlayers());
        var hand = table.player0.handCards.transform.Cast<Transform>().Select(t => t.GetComponent<CardController2>()).ToList();
        // The hand panel's children follow the model's hand order card for card.
        Assert.Equal(table.GameState.PlayerStates[0].HandCards, hand.Select(c => c.Card));
        Assert.Equal(hand[0].Card.StringValue, hand[0].valueLabel.text);
        Assert.True(hand[0].valueLabel.gameObject.activeSelf);
        Assert.All(table.player1.handCards.transform.Cast<Transform>(), t => Assert.True(t.GetComponent<CardController2>().ShowBackside));
        Assert.Equal("Set of 3", table.player0.secondGoal.labelGoal.text);
        Assert.Equal("Phase 1", table.player1.labelPhaseName.text);
        Assert.Equal("Nora", table.player1.labelPlayerName.text);
        Assert.Equal(1, table.discardPile.transform.childCount);
        Assert.False(table.player2.gameObject.activeSelf);
        Assert.False(table.player3.gameObject.activeSelf);

        var startSound = table.GetComponent<AudioSource>();
        Assert.True(startSound.isPlaying);
        // The start sound plays once on open, and a later sync does not start it again.
        startSound.Stop();
        table.SynchronizeUI();
        Assert.False(startSound.isPlaying);

        // With no game state, the table shows the plain title and all four seats.
        table = Open(null);
        Assert.Equal("Phase 10", table.player0.labelPhaseName.text);
        Assert.True(table.player3.gameObject.activeSelf);
    }

    [Fact]
    public void DrawingOnceATurnOnTheLocalTurnOnly()
    {
        var table = Open(TwoPlayers());
        var state = table.GameState;
        // On Nora's turn, both pile clicks are ignored.
        state.SelectNextPlayer();
        table.stockPile.OnPointerClick(null);
        table.discardPile.OnPointerClick(null);
        Assert.Equal(10, state.PlayerStates[1].HandCards.Count);

        state.currentPlayerIndex = 0;
        Card top = state.discardPile.Peek();
        // On the local turn the first draw, from the discard pile, counts; the stock click and the
        // second discard click after it are ignored, leaving the pile empty.
        table.discardPile.OnPointerClick(null);
        table.stockPile.OnPointerClick(null);
        table.discardPile.OnPointerClick(null);
        Assert.Equal(11, state.PlayerStates[0].HandCards.Count);
        Assert.Same(top, state.PlayerStates[0].HandCards.Last());
        Assert.Equal(0, state.discardPile.Count);
        Assert.Equal(top.Id, table.player0.handCards.transform.GetChild(10).GetComponent<CardController2>().Card.Id);
    }

    [Fact]
    public void HandIsRearrangedByDraggingACard()
    {
        var table = Open(TwoPlayers(1, 1, 2, 1, 3, 1, 4, 1));
        var hand = table.GameState.PlayerStates[0].HandCards;
        // Dropped on the fourth card, the first card takes its place and the others move left by
        // one.
        Drag(View(table, hand[0]), View(table, hand[3]));
        Assert.Equal(new[] { 2, 3, 4, 1 }, hand.Select(c => c.Value));
        Assert.Equal(4, table.player0.handCards.transform.childCount);

        // Onto its right neighbour, the card takes that neighbour's place.
        EngineLoop.Run(1);
        // The hand is now 2, 3, 4, 1, and dropping the 2 on the 3 swaps them.
        Drag(View(table, hand[0]), View(table, hand[1]));
        Assert.Equal(new[] { 3, 2, 4, 1 }, hand.Select(c => c.Value));
    }

    [Fact]
    public void PhaseIsLaidOutConfirmedAndFrozen()
    {
        var table = Open(TwoPlayers(5, 1, 5, 2, 0, 5, 9, 1, 9, 2, 9, 3, 2, 4));
        var me = table.GameState.PlayerStates[0];
        var hand = me.HandCards.ToList();
        foreach (var card in hand.Take(3))
        {
            // The hand is 5, 5, wild, 9, 9, 9, 2, and the first three cards go to the first goal.
            Drag(View(table, card), table.player0.firstGoal);
        }
        Drag(View(table, hand[3]), table.player0.secondGoal);
        Drag(View(table, hand[4]), table.player0.secondGoal);
        // Two 9s are one short of phase 1's second set of three, so there is no confirmation yet.
        Assert.True(Hidden(table.player0.phaseCompleteDialog));
        Drag(View(table, hand[5]), table.player0.secondGoal);
        Assert.Equal(3, me.FirstGroup.Count);
        Assert.Single(me.HandCards);
        Assert.False(Hidden(table.player0.phaseCompleteDialog));
        // The dialog stays open through the opponent's turn and a sync.
        table.GameState.currentPlayerIndex = 1;
        table.SynchronizeUI();
        Assert.False(Hidden(table.player0.phaseCompleteDialog));
        table.GameState.currentPlayerIndex = 0;

        // Confirming marks the phase done and fixes the wild as a 5.
        table.player0.phaseCompleteDialog.GetComponentInChildren<Button>().onClick.Invoke();
        Assert.True(me.PhaseCompleted);
        Assert.True(table.player0.phaseCompletedInidicator.activeSelf);
        Assert.True(Hidden(table.player0.phaseCompleteDialog));
        Assert.Equal(new[] { 5, 5, 5 }, me.FirstGroup.Select(c => c.Value));
    }

    [Fact]
    public void CardsAreLaidOffOntoCompletedGroups()
    {
        var state = TwoPlayers(5, 3, 9, 4, 2, 2);
        var me = state.PlayerStates[0];
        var nora = state.PlayerStates[1];
        // My groups already fill my phase but are not confirmed, while Nora's phase is completed.
        me.FirstGroup = Cards(5, 1, 5, 2, 5, 4);
        me.SecondGroup = Cards(7, 1, 7, 2, 7, 4);
        nora.FirstGroup = Cards(9, 1, 9, 2, 9, 3);
        nora.SecondGroup = Cards(1, 1, 1, 2, 1, 3);
        nora.PhaseCompleted = true;
        var table = Open(state);
        var nine = me.HandCards[1];

        // Until my phase is confirmed, laying a card on Nora's set is refused and the card stays
        // in my hand.
        Drag(View(table, nine), table.player1.firstGoal);
        Assert.Equal(3, nora.FirstGroup.Count);
        Assert.Contains(nine, me.HandCards);

        // The dialog button confirms my groups, after which my 5 and the 9 both go onto completed
        // sets.
        table.player0.phaseCompleteDialog.GetComponentInChildren<Button>().onClick.Invoke();
        Drag(View(table, me.HandCards[0]), table.player0.firstGoal);
        Drag(View(table, nine), table.player1.firstGoal);
        Assert.Equal(4, me.FirstGroup.Count);
        Assert.Equal(4, nora.FirstGroup.Count);
        Assert.Single(me.HandCards);
    }

    [Fact]
    public void DiscardingEndsTheTurnAndTheOpponentsPlay()
    {
        var table = Open(TwoPlayers());
        var state = table.GameState;
        // The key is cleared so the loop below can tell when the state has been saved again.
        PlayerPrefs.DeleteKey("state");
        table.stockPile.OnPointerClick(null);
        Card card = state.PlayerStates[0].HandCards[4];
        // After drawing, dropping a card on the discard pile discards it and brings the hand back
        // to ten.
        Drag(View(table, card), table.discardPile);
        Assert.Same(card, state.discardPile.Peek());
        Assert.Equal(10, state.PlayerStates[0].HandCards.Count);

        // The turn passes only after one gameSpeed interval: not yet at 0.9, done by 1.1.
        EngineLoop.Run(AppSettingsController.gameSpeed * 0.9f);
        Assert.Equal(0, state.currentPlayerIndex);
        EngineLoop.Run(AppSettingsController.gameSpeed * 0.2f);
        Assert.Equal(1, state.currentPlayerIndex);
        // The deal is random: skip cards laid on this player can make the opponent's play last
        // longer, and the opponent can win the phase before this player's turn comes back.
        for (int i = 0; i < 50 && PlayerPrefs.GetString("state") == ""; i++)
        {
            // The loop stops once the state key is written, after at most 50 runs of twenty
            // intervals.
            EngineLoop.Run(AppSettingsController.gameSpeed * 20);
        }
        Assert.True(state.currentPlayerIndex == 0 || state.PhaseWinner != null);
        Assert.NotEqual("", PlayerPrefs.GetString("state"));
    }

    [Fact]
    public void SkipCardGivenToAnOpponentCostsItsNextTurn()
    {
        var table = Open(TwoPlayers(Card.SKIP_VALUE, 5, 4, 1));
        var state = table.GameState;
        var skip = state.PlayerStates[0].HandCards[0];
        // Before drawing, a skip cannot be given away.
        Drag(View(table, skip), table.player1);
        Assert.Null(state.PlayerStates[1].ActionCard);

        table.stockPile.OnPointerClick(null);
        // After drawing, the skip goes to Nora and into her action card panel.
        Drag(View(table, skip), table.player1);
        Assert.Same(skip, state.PlayerStates[1].ActionCard);
        Assert.Equal(skip.Id, table.player1.actionCardPanel.transform.GetChild(0).GetComponent<CardController2>().Card.Id);
        // Her next turn is spent on the skip: play comes back to player 0, the skip is gone, and
        // she drew no card.
        EngineLoop.Run(AppSettingsController.gameSpeed * 6);
        Assert.Equal(0, state.currentPlayerIndex);
        Assert.Null(state.PlayerStates[1].ActionCard);
        Assert.Equal(10, state.PlayerStates[1].HandCards.Count);
    }

    [Fact]
    public void UndoTakesBackTheLastMove()
    {
        var table = Open(TwoPlayers());
        table.stockPile.OnPointerClick(null);
        Card drawn = table.GameState.PlayerStates[0].HandCards.Last();
        // Undo reverses the draw, both the hand and the drawn flag.
        table.UndoLastMove();
        Assert.Equal(10, table.GameState.PlayerStates[0].HandCards.Count);
        Assert.False(table.GameState.cardDrawn);
        // Drawing again yields the same card, so undo also restores the stock's random state.
        table.stockPile.OnPointerClick(null);
        Assert.Equal(new[] { drawn.Id, drawn.Value, drawn.color }, new[] { table.GameState.PlayerStates[0].HandCards.Last().Id, table.GameState.PlayerStates[0].HandCards.Last().Value, table.GameState.PlayerStates[0].HandCards.Last().color });
    }

    [Fact]
    public void EscapeAsksToLeaveAndYesGoesToTheMenuWithTheInterstitial()
    {
        // Zero spacing lets the interstitial show at once, with a fresh manager set as
        // AdManager.Instance.
        PlayerPrefs.SetString("ad-settings", "[{\"handler\":\"AdMob\",\"adUnit\":\"table-unit\",\"minSecondsBetween\":0}]");
        AdManager.Instance = new AdManager();
        var table = Open(TwoPlayers());
        EngineLoop.PressKey(KeyCode.Escape);
        EngineLoop.Step();
        Assert.False(Hidden(table.okDialog));
        Assert.Equal("Leave the game?", table.okDialog.Text);
        table.okDialog.btCancel.onClick.Invoke();
        Assert.True(Hidden(table.okDialog));

        EngineLoop.PressKey(KeyCode.Escape);
        EngineLoop.Step();
        var output = new StringWriter();
        TextWriter console = Console.Out;
        Console.SetOut(output);
        // The ad is detected only through console output, which is captured around the OK click.
        table.okDialog.btOk.onClick.Invoke();
        Console.SetOut(console);
        PlayerPrefs.DeleteKey("ad-settings");
        Assert.Contains("AdMob interstitial shown: table-unit", output.ToString());
        Assert.Equal("MainMenu", SceneManager.GetActiveScene().name);
    }

    [Fact]
    public void GameEndShowsTheMessageCountsTheWinOnceAndGoesToTheSummary()
    {
        var state = TwoPlayers(4, 2);
        var me = state.PlayerStates[0];
        // Player 0 sits on the tenth phase with both groups laid out and one 4 left in hand.
        me.currentPhaseNumber = 9;
        me.CurrentPhase = state.Phases[9];
        me.FirstGroup = Cards(6, 1, 6, 2, 6, 3, 6, 4, 0, 5);
        me.SecondGroup = Cards(8, 1, 8, 2, 8, 3);
        int won = PlayerPrefs.GetInt("gamesWon", 0);
        string lang = Environment.GetEnvironmentVariable("LANG");
        Environment.SetEnvironmentVariable("LANG", "de_DE.UTF-8");
        try
        {
            var table = Open(state);
            // Opening the table alone must not count a win.
            Assert.Equal(won, PlayerPrefs.GetInt("gamesWon", 0));
            table.player0.phaseCompleteDialog.GetComponentInChildren<Button>().onClick.Invoke();
            // A second sync after confirming must not count the win again.
            table.SynchronizeUI();
            Assert.Equal("Du hast das Spiel gewonnen!", table.okDialog.Text);
            Assert.Equal(won + 1, PlayerPrefs.GetInt("gamesWon", 0));
            // The 4 left in hand gives my round its five points.
            Assert.Equal(new[] { 5 }, me.roundPoints);
            Assert.True(table.Fireworks.activeSelf);
            // The end message offers only OK, which leads to the summary scene.
            Assert.False(table.okDialog.btCancel.gameObject.activeSelf);
            table.okDialog.btOk.onClick.Invoke();
            Assert.Equal("GameSummary", SceneManager.GetActiveScene().name);
        }
        finally
        {
            Environment.SetEnvironmentVariable("LANG", lang);
        }
    }
}
