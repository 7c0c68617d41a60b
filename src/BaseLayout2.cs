using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Places the card views under it; the subclass says where.
/// </summary>
public abstract class BaseLayout2 : MonoBehaviour
{
    private const int GLIDE_FRAMES = 6;

    /// <summary>
    /// Where each card is headed, so that a glide stops once the card is sent elsewhere.
    /// </summary>
    private static readonly Dictionary<Transform, Vector3> targets = new Dictionary<Transform, Vector3>();

    /// <summary>
    /// Puts the cards under this layout, in that order, ahead of any other child.
    /// </summary>
    public void SetCards(IEnumerable<CardController2> cards)
    {
        int index = 0;
        foreach (CardController2 card in cards)
        {
            card.transform.SetParent(transform, true);
            card.transform.SetSiblingIndex(index++);
        }
    }

    public abstract void LayoutChildren(bool animate);

    public abstract void InsertChild(Transform child, Vector3 pos);

    /// <summary>
    /// The sprite's width when it is shown at the given height.
    /// </summary>
    public float ScaledWidth(SpriteRenderer renderer, float height)
    {
        Vector3 size = renderer.sprite.bounds.size;
        return size.x * height / size.y;
    }

    /// <summary>
    /// Puts the card at the position with the given size, gliding there over a few frames when
    /// animate is set.
    /// </summary>
    public void TranslateTransform(Transform card, Vector3 position, float width, float height, bool animate)
    {
        Vector3 size = card.GetComponent<SpriteRenderer>().sprite.bounds.size;
        Vector3 scale = new Vector3(width / size.x, height / size.y, 1);
        targets[card] = position;
        if (animate)
        {
            StartCoroutine(Glide(card, position, scale));
        }
        else
        {
            card.position = position;
            card.localScale = scale;
        }
    }

    private IEnumerator Glide(Transform card, Vector3 position, Vector3 scale)
    {
        Vector3 startPosition = card.position;
        Vector3 startScale = card.localScale;
        for (int frame = 1; frame <= GLIDE_FRAMES; frame++)
        {
            yield return null;
            if (targets[card] != position)
            {
                yield break;
            }
            card.position = Vector3.Lerp(startPosition, position, frame / (float)GLIDE_FRAMES);
            card.localScale = Vector3.Lerp(startScale, scale, frame / (float)GLIDE_FRAMES);
        }
    }
}
