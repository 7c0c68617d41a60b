using Phase10;
using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// The discard pile, face up. A click on the local player's turn takes its top; a card from the
/// local hand dropped here once a card is drawn is discarded and ends the turn.
/// </summary>
public class DiscardPileController2 : MonoBehaviour, ICardReceiver, IPointerClickHandler
{
    public StapleLayout cardContainer;

    private GameState GameState
    {
        get { return GameController2.Instance.GameState; }
    }

    public void SynchronizeUI()
    {
        cardContainer.SetCards(GameController2.Instance.GetCardObjects(GameState.discardPile.AsList));
        cardContainer.LayoutChildren(true);
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        if (GameState.currentPlayerIndex == 0 && !GameState.cardDrawn)
        {
            GameController2.Instance.TakeCardFromDisposePileForCurrentPlayer();
        }
    }

    public bool OnBeginDrag(CardController2 card)
    {
        return false;
    }

    public void OnCardEnter(CardController2 card)
    {
        cardContainer.InsertChild(card.Placeholder.transform, card.transform.position);
    }

    public void OnCardOver(CardController2 card)
    {
    }

    public void OnCardDrop(CardController2 card)
    {
        GameController2.Instance.SaveMovePoint();
        GameState.DisposeCard(card.Card);
        GameController2.Instance.EndLocalPlayerTurn();
    }

    public void OnCardExit(CardController2 card)
    {
        card.Placeholder.transform.SetParent(null);
        cardContainer.LayoutChildren(false);
    }

    public bool CanEnter(CardController2 card)
    {
        return GameState.currentPlayerIndex == 0 && GameState.cardDrawn && card.pile == GameState.GetPlayerState(0).HandCards;
    }
}
