/*
 * Connects one seat's player state to its views: the hand pile, two goal piles, the action card
 * panel and the labels. The state is read through the shared controller on every call, so a
 * snapshot restored by undo shows up at the next sync. The seat is also a drop target where the
 * current player can place a skip card as another player's action card.
 */
using System.Collections.Generic;
using Phase10;
using UnityEngine;
using UnityEngine.UI;

public class PlayerController2 : MonoBehaviour, ICardReceiver
{
    public GameController2 gameController;
    public Text labelPhaseName;
    public Text labelPlayerName;
    public HandCardPileController2 handCards;
    public bool showHandCardsBackside = false;
    public GoalPileController2 firstGoal;
    public GoalPileController2 secondGoal;
    public StapleLayout actionCardPanel;
    public GameObject phaseCompletedInidicator;
    public RectTransform phaseCompleteDialog;
    public bool playersTurn = false;

    /// <summary>
    /// Stays -1 until set in the inspector; 0 is the local player for IsLocalPlayer and the rest of
    /// the controller.
    /// </summary>
    public int playerIndex = -1;

    public GameState GameState
    {
        get { return gameController.GameState; }
    }

    public PlayerState PlayerState
    {
        get { return GameState.GetPlayerState(playerIndex); }
    }

    public bool IsPlayerOnTurn
    {
        get { return gameController.GameState.currentPlayerIndex == playerIndex; }
    }

    public bool IsLocalPlayer
    {
        get { return playerIndex == 0; }
    }

    /// <summary>
    /// The card is removed from the state before it is inserted. A negative position is clamped to
    /// 0, and a position at or past the end appends.
    /// </summary>
    public void InsertHandcard(CardController2 card, int positionInThePile)
    {
        gameController.GameState.RemoveCard(card.Card);

        var handcards = gameController.GameState.GetPlayerState(playerIndex).HandCards;

        positionInThePile = System.Math.Max(0, positionInThePile);
        if (handcards.Count > positionInThePile)
        {
            handcards.Insert(positionInThePile, card.Card);
        }
        else
        {
            handcards.Add(card.Card);
        }

        gameController.SynchronizeUI();
    }

    /// <summary>
    /// A null state hides the seat. Passing null lists sets only the goal labels before the first
    /// full sync.
    /// </summary>
    public void ConfigPlayerUI(PlayerState state)
    {

        if (state == null)
        {
            gameObject.SetActive(false);
            return;
        }
        secondGoal.SynchronizeUI(state.CurrentPhase.SecondGoal, null);
        firstGoal.SynchronizeUI(state.CurrentPhase.FirstGoal, null);
    }

    public void SetPlayerActive(bool active)
    {
        GetComponent<Animator>().SetBool("on", active);
    }

    public void SynchronizeUI()
    {
        var playerState = PlayerState;
        if (playerState == null)
        {
            gameObject.SetActive(false);
            return;
        }

        if (phaseCompletedInidicator != null)
        {
            phaseCompletedInidicator.SetActive(playerState.PhaseCompleted);
        }
        // currentPhaseNumber is zero-based, so 0 shows as Phase 1.
        labelPhaseName.text = "Phase " + (playerState.currentPhaseNumber + 1);
        if (labelPlayerName != null)
        {
            labelPlayerName.text = playerState.Name;
        }

        bool disableDrag = !IsLocalPlayer || !IsPlayerOnTurn;
        handCards.SetCards(gameController.GetCardObjects(playerState.HandCards, showHandCardsBackside, disableDrag));

        firstGoal.SynchronizeUI(playerState.CurrentPhase.FirstGoal, playerState.FirstGroup);
        secondGoal.SynchronizeUI(playerState.CurrentPhase.SecondGoal, playerState.SecondGroup);

        // Only the local seat drives the confirm dialog. It shows while the groups meet the phase
        // goal and the phase is not yet marked completed, and it hides once PhaseCompleteConfirmed
        // marks the phase.
        if (playerIndex == 0)
        {
            if (playerState.PhaseCompleted)
            {
                ShowConfirmPhaseCompleteDialog(false);
            }
            else
            {
                ShowConfirmPhaseCompleteDialog(
                playerState.CurrentPhase.IsGoalReached(playerState.FirstGroup, playerState.SecondGroup));
            }
        }

        Card actionCard = playerState.ActionCard;
        if (actionCard != null)
        {
            // The action card comes from the shared cache with dragging disabled, so it can't be
            // dragged back out of the panel.
            CardController2 card = gameController.GetCardGameObjectForCard(actionCard);
            card.dragDisabled = true;
            actionCardPanel.SetCards(new List<CardController2>() { card });
            actionCardPanel.LayoutChildren(true);
        }
    }

    void ShowConfirmPhaseCompleteDialog(bool show)
    {
        if (show)
        {
            phaseCompleteDialog.GetComponent<Animator>().SetBool("hidden", false);
        }
        else
        {
            phaseCompleteDialog.GetComponent<Animator>().SetBool("hidden", true);
        }
    }

    public void PhaseCompleteConfirmed()
    {
        PlayerState.PhaseCompleted = true;
        gameController.SynchronizeUI();
    }

    public bool OnBeginDrag(CardController2 card)
    {
        return false;
    }

    public void OnCardEnter(CardController2 card)
    {
        actionCardPanel.InsertChild(card.Placeholder.transform, card.transform.position);
    }

    public void OnCardOver(CardController2 card)
    {
    }

    public void OnCardDrop(CardController2 card)
    {
        gameController.GiveActionCardToPlayer(playerIndex, card.Card);
    }

    public void OnCardExit(CardController2 card)
    {
        Debug.Log("Exit");
        card.Placeholder.transform.SetParent(null);
        actionCardPanel.LayoutChildren(false);
    }

    public bool CanEnter(CardController2 card)
    {
        // Accepts a card only onto another player's seat, only after a card has been drawn, only
        // when the card is a skip card, and only while that seat has no action card yet.
        if (playerIndex == 0 || !GameState.cardDrawn || !card.Card.IsSkipCard || PlayerState.ActionCard != null) return false;
        return true;
    }
}
