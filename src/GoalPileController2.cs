/*
 * Shows one phase goal of a player together with the cards laid toward it, and serves as a drop
 * target for dragged cards. SynchronizeUI receives the goal and the group list from
 * PlayerController2. The drag callbacks move the dragged card's placeholder within the container.
 * A drop takes the Card out of the state and puts it into the group list at the placeholder's
 * index, then triggers a full resync.
 */
using UnityEngine;
using System.Collections.Generic;
using Phase10;
using UnityEngine.UI;

public class GoalPileController2 : MonoBehaviour, ICardReceiver
{
    public PlayerController2 playerController;
    public Text labelGoal;
    public HorizontalCardLayout2 cardContainer;

    private PhaseGoal phaseGoal;
    /// <summary>
    /// The group list passed in by SynchronizeUI; OnCardDrop inserts into this same list.
    /// </summary>
    private List<Card> pile;

    private PhaseGoal currentGoal;

    private bool firstLayout = true;

    /// <summary>
    /// A null goal hides the pile. A null list, as ConfigPlayerUI passes, sets only the label.
    /// </summary>
    public void SynchronizeUI(PhaseGoal goal, List<Card> pile)
    {
        this.pile = pile;
        currentGoal = goal;

        if (goal == null)
        {
            gameObject.SetActive(false);
            return;
        }

        labelGoal.text = goal == null ? string.Empty : goal.ToString();
        if (pile != null)
        {
            // Cards here can be dragged only by the local player, only on their turn, and only
            // while their phase is not yet completed.
            bool disableDrag = !playerController.IsLocalPlayer
                || !playerController.IsPlayerOnTurn
                || playerController.PlayerState.PhaseCompleted;

            gameObject.SetActive(true);
            var cardObjects = GameController2.Instance.GetCardObjects(pile, disableDrag: disableDrag);

            // On the first layout the cards snap to the container's position and size instead of
            // animating in. cardObjects is lazy, so this loop and SetCards each enumerate it.
            if (firstLayout)
            {
                firstLayout = false;
                var rt = cardContainer.GetComponent<RectTransform>();
                foreach (var card in cardObjects)
                {
                    rt.PositionAndScaleToMatch(card.transform);
                }
                firstLayout = false;
            }

            cardContainer.SetCards(cardObjects);
            cardContainer.LayoutChildren(true);
        }
    }


    public bool OnBeginDrag(CardController2 card)
    {
        Debug.Log("OnBeginDrag " + gameObject);

        var placeholder = card.Placeholder;
        placeholder.transform.position = card.transform.position;
        int siblingIdx = card.transform.GetSiblingIndex();

        placeholder.transform.SetParent(transform);
        placeholder.transform.SetSiblingIndex(siblingIdx);

        return true;
    }

    public void OnCardEnter(CardController2 card)
    {

    }

    /// <summary>
    /// Once the phase is completed, a card can only join at an end of the group. If the front is
    /// allowed, or neither end is, the placeholder goes first; the append branch runs only when
    /// canAppend still holds. Before completion, the placeholder is placed by the card's x
    /// position.
    /// </summary>
    public void OnCardOver(CardController2 card)
    {
        var player = playerController.PlayerState;
        if (player.PhaseCompleted)
        {
            bool canAppend = currentGoal.CanAppendToGroup(pile, card.Card);
            bool canPrepend = currentGoal.CanPrependToGroup(pile, card.Card);

            //There is adding conflict near mid of the card pile.
            //To solve this we check the position of the dragged card and prepend
            //if its at the left or append if its at the right side of the pile
            if (canAppend && canPrepend)
            {
                if (cardContainer.transform.position.x < card.transform.position.x)
                {
                    canPrepend = false;
                }
                else
                {
                    canAppend = false;
                }
            }

            if (canAppend)
            {
                cardContainer.AppendChild(card.Placeholder.transform);
            }
            else
            {
                cardContainer.PrependChild(card.Placeholder.transform);
            }
        }
        else
        {
            cardContainer.InsertChild(card.Placeholder.transform, card.transform.position);
        }
    }

    public void OnCardDrop(CardController2 card)
    {
        Debug.Log("OnCardDrop " + gameObject);
        // The placeholder's sibling index gives the list position, and an index at or past the end
        // appends. For example, with three cards and the placeholder at index 3, the card is added
        // last.
        int siblingIdx = card.Placeholder.transform.GetSiblingIndex();

        playerController.GameState.RemoveCard(card.Card);

        if (pile.Count <= siblingIdx)
        {
            pile.Add(card.Card);
        }
        else
        {
            pile.Insert(siblingIdx, card.Card);
        }
        playerController.gameController.SynchronizeUI();
    }

    public void OnCardExit(CardController2 card)
    {
        Debug.Log("OnCardExit " + gameObject);
        card.Placeholder.transform.SetParent(null);
        cardContainer.LayoutChildren(false);
    }

    /// <summary>
    /// Skip cards never enter a goal. Another player's goals accept cards only after the local
    /// player has completed a phase, and only when that phase is complete too. A completed goal
    /// takes only cards it can add, while the local player's open goals accept any card.
    /// </summary>
    public bool CanEnter(CardController2 card)
    {
        if (card.Card.IsSkipCard) return false;
        if (playerController.playerIndex != 0 && !playerController.GameState.GetPlayerState(0).PhaseCompleted)
            return false;

        var player = playerController.PlayerState;
        if (player.PhaseCompleted)
        {
            return currentGoal.CanAddCardToGroup(pile, card.Card);
        }

        return playerController.playerIndex == 0;
    }
}
