using System;
using System.Collections.Generic;

namespace Phase10
{
    /// <summary>
    /// One goal of a phase: a group of at least neededLenght cards that meets the goal's rule.
    /// </summary>
    [Serializable()]
    public abstract class PhaseGoal
    {
        public int neededLenght;

        public PhaseGoal()
        {
        }

        public PhaseGoal(int cardAmount)
        {
            neededLenght = cardAmount;
        }

        public abstract bool IsGroupValide(List<Card> group);

        public abstract List<List<Card>> FindCompliantGroups(List<Card> cards);

        public abstract void FreezeGroup(List<Card> group);

        public bool CanAppendToGroup(List<Card> group, Card card)
        {
            List<Card> cards = new List<Card>(group);
            cards.Add(card);
            return IsGroupValide(cards);
        }

        public bool CanPrependToGroup(List<Card> group, Card card)
        {
            List<Card> cards = new List<Card>(group);
            cards.Insert(0, card);
            return IsGroupValide(cards);
        }

        public bool CanAddCardToGroup(List<Card> group, Card card)
        {
            return CanAppendToGroup(group, card) || CanPrependToGroup(group, card);
        }

        /// <summary>
        /// Pads each group short of neededLenght with wild cards from the start of the list, if
        /// enough exist. Every group takes them from the same list, so several groups can hold the
        /// same wild card.
        /// </summary>
        protected void PadWithWildCards(List<List<Card>> groups, List<Card> wildCards)
        {
            foreach (List<Card> l in groups)
            {
                int missingAmout = neededLenght - l.Count;
                if (missingAmout > 0 && missingAmout <= wildCards.Count)
                {
                    l.AddRange(wildCards.GetRange(0, missingAmout));
                }
            }
        }

        public override bool Equals(object obj)
        {
            PhaseGoal other = obj as PhaseGoal;
            return other != null && other.GetType() == GetType() && other.neededLenght == neededLenght;
        }

        public override int GetHashCode()
        {
            return GetType().GetHashCode() ^ neededLenght;
        }
    }
}
