/*
 * Lays out a container's children in a row. When the cards fit, they sit side by side and centred;
 * otherwise they overlap evenly across the width. A placeholder can be placed by position or put
 * at either end. Each method changes the sibling order first and then runs LayoutChildren, which
 * turns that order into positions.
 */
using UnityEngine;

public class HorizontalCardLayout2 : BaseLayout2
{

    public void PrependChild(Transform child)
    {
        child.SetParent(transform);
        child.SetAsFirstSibling();
        LayoutChildren(false);
    }

    public void AppendChild(Transform child)
    {
        child.SetParent(transform);
        child.SetAsLastSibling();
        LayoutChildren(false);
    }

    /// <summary>
    /// The new index, counted among the other children, is one past the right-most one whose x is
    /// at or left of pos, or 0 if there is none. Layout runs again only when the index changes.
    /// </summary>
    public override void InsertChild(Transform child, Vector3 pos)
    {
        int oldIndex = -1;
        if (child.IsChildOf(transform))
        {
            oldIndex = child.GetSiblingIndex();
        }

        int newIndex = 0;

        for (int i = transform.childCount - 1; i >= 0; i--)
        {
            var c = transform.GetChild(i);
            if (c == child) continue;
            if (c.transform.position.x <= pos.x)
            {
                // If the child already sits left of i, taking it out shifts i down by one, so i
                // rather than i + 1 is the slot right after c. For example, with the child at
                // index 1 and c at index 3 found left of pos, the new index is 3, which is the
                // last slot.
                newIndex = oldIndex >= 0 && i > oldIndex ? i : i + 1;
                break;
            }
        }

        child.SetParent(transform);
        child.SetSiblingIndex(newIndex);

        if (oldIndex != newIndex)
        {
            LayoutChildren(false);
        }
    }

    /// <summary>
    /// Each card's width is the average of the sprite widths scaled to the box height. If all cards
    /// fit, they sit centred one card width apart. Otherwise the outer cards touch the box edges
    /// and the rest share the span. For example, a box width of 10 and four cards of width 4 give
    /// spacing (10 - 4) / 3 = 2, with centres at left + 2, 4, 6 and 8.
    /// </summary>
    public override void LayoutChildren(bool animate)
    {
        int childCount = transform.childCount;
        if (childCount < 1) return;

        var rt = GetComponent<RectTransform>();
        var rtWorldSize = rt.WorldSize();
        float boxWidth = rtWorldSize.x;
        float boxHeight = rtWorldSize.y;

        float sumWidth = 0;
        foreach (Transform child in transform)
        {
            sumWidth += ScaledWidth(child.GetComponent<SpriteRenderer>(), boxHeight);
        }

        float cardWidth = sumWidth / childCount;
        float spacing;

        var c = transform.position;
        float targetX = c.x - (boxWidth / 2);
        float offsetX = cardWidth / 2;
        spacing = 0f;

        if (boxWidth > sumWidth)
        {
            spacing = cardWidth;
            offsetX = (boxWidth - sumWidth) / 2 + cardWidth / 2;
        }
        else
        {
            spacing = childCount > 1 ? (boxWidth - cardWidth) / (childCount - 1) : 0;
        }

        var z = 1;
        float x = targetX + offsetX;
        foreach (Transform card in transform)
        {
            // Each later sibling gets a z one unit lower than the one before, so every card keeps
            // its own depth in sibling order.
            var pos = new Vector3(x, transform.position.y, transform.position.z - (z++));
            x += spacing;
            TranslateTransform(card, pos, cardWidth, boxHeight, animate);
        }
    }
}
