using System;
using System.Collections.Generic;

namespace Phase10
{
    /// <summary>
    /// One or two goals that a player must lay out; SecondGoal is null for a phase of one group.
    /// </summary>
    [Serializable()]
    public class Phase
    {
        private const int POINTS_PER_CARD = 5;

        public PhaseGoal FirstGoal;
        public PhaseGoal SecondGoal;

        public Phase(PhaseGoal first, PhaseGoal second)
        {
            FirstGoal = first;
            SecondGoal = second;
        }

        public bool IsGoalReached(List<Card> firstGroup, List<Card> secondGroup)
        {
            return FirstGoal.IsGroupValide(firstGroup)
                && (SecondGoal == null || SecondGoal.IsGroupValide(secondGroup));
        }

        /// <summary>
        /// Scores the hand: for each goal its longest compliant group, the second taken from the
        /// cards the first left, counts 5 a card up to neededLenght. The groups are handed out only
        /// when they meet the whole phase. The hand itself is not changed.
        /// </summary>
        public int EvaluateCards(List<Card> cards, out List<Card> group1, out List<Card> group2)
        {
            List<Card> first = LongestGroup(FirstGoal, cards);
            int score = POINTS_PER_CARD * Math.Min(first.Count, FirstGoal.neededLenght);
            List<Card> second = new List<Card>();
            if (SecondGoal != null)
            {
                List<Card> rest = cards.FindAll(c => !first.Contains(c));
                second = LongestGroup(SecondGoal, rest);
                score += POINTS_PER_CARD * Math.Min(second.Count, SecondGoal.neededLenght);
            }
            bool reached = IsGoalReached(first, second);
            group1 = reached ? first : null;
            group2 = reached ? second : null;
            return score;
        }

        private static List<Card> LongestGroup(PhaseGoal goal, List<Card> cards)
        {
            List<Card> longest = new List<Card>();
            foreach (List<Card> group in goal.FindCompliantGroups(cards))
            {
                if (group.Count > longest.Count)
                {
                    longest = group;
                }
            }
            return longest;
        }

        public override bool Equals(object obj)
        {
            Phase other = obj as Phase;
            return other != null && Equals(FirstGoal, other.FirstGoal) && Equals(SecondGoal, other.SecondGoal);
        }

        public override int GetHashCode()
        {
            return (FirstGoal == null ? 0 : FirstGoal.GetHashCode()) ^ (SecondGoal == null ? 0 : SecondGoal.GetHashCode());
        }
    }
}
