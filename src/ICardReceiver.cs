/// <summary>
/// A place on the table that a dragged card can be dropped on: a hand, a goal pile, the discard
/// pile or a player.
/// </summary>
public interface ICardReceiver
{
    /// <summary>
    /// The card held here begins to be dragged; false keeps it in place.
    /// </summary>
    bool OnBeginDrag(CardController2 card);

    void OnCardEnter(CardController2 card);

    void OnCardOver(CardController2 card);

    void OnCardDrop(CardController2 card);

    void OnCardExit(CardController2 card);

    bool CanEnter(CardController2 card);
}
