using System.Collections.Generic;
using Phase10;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// View of one card: it shows its Card, or its back, and is dragged from the receiver that holds
/// it to the receiver under the pointer.
/// </summary>
public class CardController2 : MonoBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler
{
    public Text valueLabel;
    public List<Card> pile;
    public bool dragDisabled;

    private Card card;
    private bool showBackside;
    private GameObject placeholder;
    private bool dragging;
    private ICardReceiver underPointer;
    private ICardReceiver entered;

    public Card Card
    {
        get { return card; }
        set
        {
            card = value;
            ShowFace();
        }
    }

    public bool ShowBackside
    {
        get { return showBackside; }
        set
        {
            showBackside = value;
            ShowFace();
        }
    }

    private void ShowFace()
    {
        valueLabel.gameObject.SetActive(!showBackside && card != null);
        if (card != null)
        {
            valueLabel.text = card.StringValue;
            valueLabel.color = GameController2.Instance.Colors[card.color];
        }
    }

    /// <summary>
    /// A blank object of the card's size that a layout holds in the card's place while it is
    /// dragged.
    /// </summary>
    public GameObject Placeholder
    {
        get
        {
            if (placeholder == null)
            {
                placeholder = new GameObject("Placeholder");
                placeholder.AddComponent<SpriteRenderer>().sprite = GetComponent<SpriteRenderer>().sprite;
                placeholder.transform.localScale = transform.localScale;
            }
            return placeholder;
        }
    }

    public void OnBeginDrag(PointerEventData eventData)
    {
        ICardReceiver holder = transform.parent == null ? null : transform.parent.GetComponentInParent<ICardReceiver>();
        if (dragDisabled || holder == null || !holder.OnBeginDrag(this))
        {
            return;
        }
        dragging = true;
        underPointer = null;
        entered = null;
        transform.SetParent(GameController2.Instance.draggedCardContainer, true);
    }

    /// <summary>
    /// Follows the pointer. When the receiver under it changes, the one entered before is left,
    /// and the new one is entered if it lets the card in.
    /// </summary>
    public void OnDrag(PointerEventData eventData)
    {
        if (!dragging)
        {
            return;
        }
        transform.position = new Vector3(eventData.position.x, eventData.position.y, transform.position.z);
        ICardReceiver receiver = eventData.pointerEnter == null ? null : eventData.pointerEnter.transform.GetComponentInParent<ICardReceiver>();
        if (receiver != underPointer)
        {
            if (entered != null)
            {
                entered.OnCardExit(this);
            }
            underPointer = receiver;
            entered = receiver != null && receiver.CanEnter(this) ? receiver : null;
            if (entered != null)
            {
                entered.OnCardEnter(this);
            }
        }
        if (entered != null)
        {
            entered.OnCardOver(this);
        }
    }

    /// <summary>
    /// Drops the card on the receiver it entered; dropped elsewhere, the table resyncs and the
    /// card goes back.
    /// </summary>
    public void OnEndDrag(PointerEventData eventData)
    {
        if (!dragging)
        {
            return;
        }
        dragging = false;
        if (entered != null)
        {
            entered.OnCardDrop(this);
        }
        else
        {
            GameController2.Instance.SynchronizeUI();
        }
        BaseLayout2 layout = Placeholder.transform.parent == null ? null : Placeholder.transform.parent.GetComponent<BaseLayout2>();
        Placeholder.transform.SetParent(null);
        if (layout != null)
        {
            layout.LayoutChildren(true);
        }
    }
}
