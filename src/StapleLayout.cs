using UnityEngine;

/// <summary>
/// Stacks the cards in one place at the layout's height, each a little offset from the one below,
/// the last on top.
/// </summary>
public class StapleLayout : BaseLayout2
{
    private const float OFFSET = 0.03f;

    public override void LayoutChildren(bool animate)
    {
        float height = GetComponent<RectTransform>().WorldSize().y;
        int i = 0;
        foreach (Transform card in transform)
        {
            var pos = transform.position + new Vector3(i * OFFSET * height, -i * OFFSET * height, -(i + 1));
            TranslateTransform(card, pos, ScaledWidth(card.GetComponent<SpriteRenderer>(), height), height, animate);
            i++;
        }
    }

    public override void InsertChild(Transform child, Vector3 pos)
    {
        child.SetParent(transform);
        child.SetAsLastSibling();
        LayoutChildren(false);
    }
}
