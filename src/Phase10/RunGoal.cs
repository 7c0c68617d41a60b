using System;
using System.Collections.Generic;
using UnityEngine;

namespace Phase10
{
    /// <summary>
    /// Goal of consecutive values in ascending order.
    /// </summary>
    [Serializable()]
    public class RunGoal : PhaseGoal
    {
        private const int MIN_VALUE = 1;
        private const int MAX_VALUE = 12;

        public RunGoal()
        {
        }

        public RunGoal(int cardAmount) : base(cardAmount)
        {
        }

        /// <summary>
        /// Valid with at least neededLenght cards, no skip card, at least one value card, and the
        /// cards ascending by one within 1 to 12; a wild card stands for the value of its place.
        /// </summary>
        public override bool IsGroupValide(List<Card> group)
        {
            if (group.Count < neededLenght || group.Exists(c => c.IsSkipCard))
            {
                return false;
            }
            int first = FirstValue(group);
            if (first < MIN_VALUE || first + group.Count - 1 > MAX_VALUE)
            {
                return false;
            }
            for (int i = 0; i < group.Count; i++)
            {
                if (group[i].IsValueCard && group[i].Value != first + i)
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// The value the first place stands for, taken from the first value card; int.MinValue
        /// when the group holds no value card.
        /// </summary>
        private static int FirstValue(List<Card> group)
        {
            int index = group.FindIndex(c => c.IsValueCard);
            return index < 0 ? int.MinValue : group[index].Value - index;
        }

        /// <summary>
        /// Gives the runs of consecutive values that the cards hold, one card a value, in ascending
        /// order. Each run short of neededLenght is padded with wild cards as SetGoal pads sets:
        /// at its end while the values stay within 12, else at its start.
        /// </summary>
        public override List<List<Card>> FindCompliantGroups(List<Card> cards)
        {
            List<Card> wildCards = cards.FindAll(c => c.IsWildCard);
            List<Card> values = cards.FindAll(c => c.IsValueCard);
            values.Sort(Card.valueComparer);
            List<List<Card>> resultList = new List<List<Card>>();
            List<Card> run = null;
            foreach (Card card in values)
            {
                Card last = run == null ? null : run[run.Count - 1];
                if (last != null && last.Value == card.Value)
                {
                    continue;
                }
                if (last == null || last.Value + 1 != card.Value)
                {
                    run = new List<Card>();
                    resultList.Add(run);
                }
                run.Add(card);
            }
            PadWithWildCards(resultList, wildCards);
            foreach (List<Card> l in resultList)
            {
                while (l[l.Count - 1].IsWildCard && FirstValue(l) + l.Count - 1 > MAX_VALUE)
                {
                    l.Insert(0, l[l.Count - 1]);
                    l.RemoveAt(l.Count - 1);
                }
            }
            return resultList;
        }

        /// <summary>
        /// Gives each wild card the value of its place and a random colour from 1 to 4, so it no
        /// longer counts as wild. A group without a value card is left unchanged.
        /// </summary>
        public override void FreezeGroup(List<Card> group)
        {
            int first = FirstValue(group);
            if (first == int.MinValue)
            {
                return;
            }
            for (int i = 0; i < group.Count; i++)
            {
                if (group[i].IsWildCard)
                {
                    group[i].color = Game.RND.Next(1, 5);
                    group[i].Value = first + i;
                }
            }
        }

        public override string ToString()
        {
            switch (I18nText.SystemLanguage)
            {
                case SystemLanguage.French:
                    return "Suite de " + neededLenght + " cartes";
                case SystemLanguage.German:
                    return neededLenght + "er Folge";
                case SystemLanguage.Italian:
                    return "Scala di " + neededLenght;
                case SystemLanguage.Spanish:
                    return "Escalera de " + neededLenght;
                case SystemLanguage.Belarusian:
                case SystemLanguage.Russian:
                case SystemLanguage.Ukrainian:
                    return "Последовательность из " + neededLenght + " карт";
                default:
                    return "Run of " + neededLenght;
            }
        }
    }
}
