using System;
using System.Collections.Generic;
using UnityEngine;

namespace Phase10
{
    /// <summary>
    /// Goal of cards of one colour.
    /// </summary>
    [Serializable()]
    public class SameColorGoal : PhaseGoal
    {
        public SameColorGoal()
        {
        }

        public SameColorGoal(int cardAmount) : base(cardAmount)
        {
        }

        /// <summary>
        /// Valid with at least neededLenght cards, no skip card, at least one value card, and all
        /// value cards sharing one colour; wild cards fill any place.
        /// </summary>
        public override bool IsGroupValide(List<Card> group)
        {
            if (group.Count < neededLenght || group.Exists(c => c.IsSkipCard))
            {
                return false;
            }
            Card first = group.Find(c => c.IsValueCard);
            return first != null && group.TrueForAll(c => c.IsWildCard || c.color == first.color);
        }

        /// <summary>
        /// Groups the value cards by colour and pads each group short of neededLenght with wild
        /// cards as SetGoal does. Wild cards alone form no group.
        /// </summary>
        public override List<List<Card>> FindCompliantGroups(List<Card> cards)
        {
            Dictionary<int, List<Card>> dict = new Dictionary<int, List<Card>>();
            foreach (Card card in cards)
            {
                if (!card.IsValueCard)
                {
                    continue;
                }
                if (!dict.ContainsKey(card.color))
                {
                    dict[card.color] = new List<Card>();
                }
                dict[card.color].Add(card);
            }
            List<List<Card>> resultList = new List<List<Card>>(dict.Values);
            PadWithWildCards(resultList, cards.FindAll(c => c.IsWildCard));
            return resultList;
        }

        /// <summary>
        /// Gives each wild card the group's colour and a random value from 1 to 12, so it no longer
        /// counts as wild. A group without a value card is left unchanged.
        /// </summary>
        public override void FreezeGroup(List<Card> group)
        {
            Card cardToFreezeWith = group.Find(c => c.IsValueCard);
            if (cardToFreezeWith == null)
            {
                return;
            }
            foreach (Card card in group)
            {
                if (card.IsWildCard)
                {
                    card.color = cardToFreezeWith.color;
                    card.Value = Game.RND.Next(1, 13);
                }
            }
        }

        public override string ToString()
        {
            switch (I18nText.SystemLanguage)
            {
                case SystemLanguage.French:
                    return neededLenght + " cartes d'une même couleur";
                case SystemLanguage.German:
                    return neededLenght + " Karten einer Farbe";
                case SystemLanguage.Italian:
                    return neededLenght + " carte dello stesso colore";
                case SystemLanguage.Spanish:
                    return neededLenght + " cartas del mismo color";
                case SystemLanguage.Belarusian:
                case SystemLanguage.Russian:
                case SystemLanguage.Ukrainian:
                    return neededLenght + " карт одного цвета";
                default:
                    return neededLenght + " cards of one color";
            }
        }
    }
}
