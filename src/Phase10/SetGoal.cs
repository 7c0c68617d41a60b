/*
 * Implements the goal of collecting cards that share one value, with wild cards filling gaps and
 * skip cards never allowed. IsGroupValide checks a finished group, FindCompliantGroups buckets a
 * hand by value and passes the wild cards on to PadWithWildCards, and FreezeGroup stamps a group's
 * value onto its wild cards. ToString gives the goal's label in the current system language.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Phase10
{
    /// <summary>
    /// Goal of the current phase.
    /// </summary>
    [Serializable()]
    public class SetGoal : PhaseGoal
    {
        public SetGoal()
        {

        }

        public SetGoal(int cardAmount) : base(cardAmount)
        {
        }

        /// <summary>
        /// A group is valid when it reaches neededLenght, contains no skip card, has at least one
        /// value card, and all its value cards match. Example: with 3 needed, [7, wild, 7] passes,
        /// while [wild, wild, wild] fails.
        /// </summary>
        public override bool IsGroupValide(List<Card> group)
        {
            if (group.Count < neededLenght)
            {
                return false;
            }
            int val = -1;
            bool gotValueCard = false;
            foreach (Card card in group)
            {
                if (card.IsSkipCard)
                {
                    return false;
                }
                if (card.IsWildCard)
                {
                    continue;
                }
                gotValueCard = true;
                // Value cards are 1 or higher, so the first value card replaces the starting -1.
                // Each later value card must then match it.
                if (val < 1)
                {
                    val = card.Value;
                }
                else if (val != card.Value)
                {
                    return false;
                }
            }
            return gotValueCard;
        }

        public override List<List<Card>> FindCompliantGroups(List<Card> cards)
        {
            Dictionary<int,List<Card>> dict = new Dictionary<int,List<Card>>();
            List<Card> wildCards = new List<Card>();
            foreach (Card card in cards)
            {
                if (card.IsSkipCard)
                {
                    continue;
                }
                if (card.IsWildCard)
                {
                    wildCards.Add(card);
                    continue;
                }
                List<Card> cardList;
                // A missing key leaves cardList null, which creates a new bucket for that value.
                dict.TryGetValue(card.Value, out cardList);
                if (cardList == null)
                {
                    cardList = new List<Card>();
                    dict[card.Value] = cardList;
                }
                cardList.Add(card);
            }
            // One group per distinct value, before the wild cards are added.
            List<List<Card>> resultList = new List<List<Card>>(dict.Values);
            PadWithWildCards(resultList, wildCards);
            return resultList;
        }

        public override string ToString()
        {
            switch (I18nText.SystemLanguage)
            {
                case SystemLanguage.French:
                    return neededLenght + " cartes d'une même valeurs";
                case SystemLanguage.German:
                {
                    // In German, counts 2 to 9 get named words, and any other count falls back to
                    // the generic phrase.
                    switch (neededLenght)
                    {
                        case 2:
                            return "Zwillinge";
                        case 3:
                            return "Drillinge";
                        case 4:
                            return "Vierlinge";
                        case 5:
                            return "Fünflinge";
                        case 6:
                            return "Sechslinge";
                        case 7:
                            return "Siebenlinge";
                        case 8:
                            return "Achtlinge";
                        case 9:
                            return "Neunlinge";
                    }
                    return neededLenght + " gleichen Karten";
                }
                case SystemLanguage.Italian:
                    return neededLenght + " stesse carte";
                case SystemLanguage.Spanish:
                    return neededLenght + " mismas tarjetas";
                case SystemLanguage.Belarusian:
                case SystemLanguage.Russian:
                case SystemLanguage.Ukrainian:
                    return "Набор из " + neededLenght + " карт";
                default:
                    return "Set of " + neededLenght;
            }
        }

        /// <summary>
        /// Turns every card in the group into the first value card's value. Wild cards also get a
        /// random color from 1 to 4. After this they no longer count as wild cards for grouping or
        /// for Points. A group without any value card is left unchanged.
        /// </summary>
        public override void FreezeGroup(List<Card> group)
        {
            Card cardToFreezeWith = group.Find(c => c.IsValueCard);
            if(cardToFreezeWith == null)
            {
                return;
            }
            foreach(Card card in group)
            {
                if (card.IsWildCard)
                {
                    card.color = Game.RND.Next(1,5);
                }
                card.Value = cardToFreezeWith.Value;
            }
            foreach (Card card in group)
            {
                card.Value = cardToFreezeWith.Value;
            }
        }
    }
}
