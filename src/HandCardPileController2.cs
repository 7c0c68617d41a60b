/*
 * Shows a player's hand cards and, on the pile flagged playersHandcards, lets the local player
 * reorder cards or drop cards in. Starting a drag, hovering and entering are all refused unless
 * the pile is flagged and player 0 is on turn. A drop hands the card and the placeholder's index
 * to PlayerController2.InsertHandcard.
 */
using System.Collections.Generic;
using UnityEngine;

public class HandCardPileController2 : MonoBehaviour, ICardReceiver
{
    public PlayerController2 playerController;
    public HorizontalCardLayout2 cardContainer;
    public bool playersHandcards;

    private bool firstLayout = true;

    /// <summary>
    /// The first call snaps the cards to the container's place and size without animation, and
    /// later calls animate. On that first call, childs is enumerated twice.
    /// </summary>
    public void SetCards(IEnumerable<CardController2> childs)
    {
        if (firstLayout)
        {
            var rt = cardContainer.GetComponent<RectTransform>();
            foreach (var card in childs)
            {
                rt.PositionAndScaleToMatch(card.transform);
            }
            firstLayout = false;
        }
        cardContainer.SetCards(childs);
        cardContainer.LayoutChildren(true);
    }

    public bool OnBeginDrag(CardController2 card)
    {
        if (!playersHandcards || GameController2.Instance.GameState.currentPlayerIndex != 0) return false;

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

    public void OnCardOver(CardController2 card)
    {
        if (!playersHandcards || GameController2.Instance.GameState.currentPlayerIndex != 0) return;
        cardContainer.InsertChild(card.Placeholder.transform, card.transform.position);
    }

    public void OnCardDrop(CardController2 card)
    {
        // The index is read before the placeholder is detached, because detaching it loses its
        // place among the siblings.
        int siblingIdx = card.Placeholder.transform.GetSiblingIndex();
        card.Placeholder.transform.SetParent(null);
        playerController.InsertHandcard(card, siblingIdx);
    }

    public void OnCardExit(CardController2 card)
    {
        Debug.Log("OnCardExit " + gameObject);
        cardContainer.LayoutChildren(false);
    }

    public bool CanEnter(CardController2 card)
    {
        if (!playersHandcards || GameController2.Instance.GameState.currentPlayerIndex != 0) return false;
        return true;
    }
}
