using UnityEngine;

public static class RectTransformExtensions
{
    /// <summary>
    /// The rectangle's size in world units.
    /// </summary>
    public static Vector2 WorldSize(this RectTransform rectTransform)
    {
        Vector3 scale = rectTransform.lossyScale;
        return new Vector2(rectTransform.rect.width * scale.x, rectTransform.rect.height * scale.y);
    }

    /// <summary>
    /// Puts the card's transform on the rectangle, its sprite scaled to the rectangle's size.
    /// </summary>
    public static void PositionAndScaleToMatch(this RectTransform rectTransform, Transform card)
    {
        Vector2 size = rectTransform.WorldSize();
        Vector3 spriteSize = card.GetComponent<SpriteRenderer>().sprite.bounds.size;
        card.position = rectTransform.position;
        card.localScale = new Vector3(size.x / spriteSize.x, size.y / spriteSize.y, 1);
    }
}
