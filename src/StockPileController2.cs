using Phase10;
using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// The stock, shown face down. A click on the local player's turn draws from it.
/// </summary>
public class StockPileController2 : MonoBehaviour, IPointerClickHandler
{
    public CardController2 topCard;

    private GameState GameState
    {
        get { return GameController2.Instance.GameState; }
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        if (GameState.currentPlayerIndex == 0 && !GameState.cardDrawn)
        {
            GameController2.Instance.TakeCardFromStockForCurrentPlayer();
        }
    }

    /// <summary>
    /// Pulsates while the local player is to draw.
    /// </summary>
    public void SynchronizeUI()
    {
        topCard.ShowBackside = true;
        topCard.dragDisabled = true;
        GetComponent<Animator>().SetBool("pulsate", GameState.currentPlayerIndex == 0 && !GameState.cardDrawn);
    }
}
