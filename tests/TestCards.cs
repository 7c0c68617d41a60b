using System.Collections.Generic;
using Phase10;

static class TestCards
{
    static int nextId = 5000;

    /// <summary>
    /// Cards of the given value and colour pairs, each with an id of its own.
    /// </summary>
    public static List<Card> Cards(params int[] valueColorPairs)
    {
        var cards = new List<Card>();
        for (int i = 0; i < valueColorPairs.Length; i += 2)
        {
            cards.Add(new Card(nextId++, valueColorPairs[i], valueColorPairs[i + 1]));
        }
        return cards;
    }
}
