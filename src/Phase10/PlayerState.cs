using System;
using System.Collections.Generic;
using System.Linq;

namespace Phase10
{
    /// <summary>
    /// Representing the player state.
    /// </summary>
    [Serializable()]
    public class PlayerState
    {
        public string PlayerId;
        /// <summary>
        /// The name of the player.
        /// </summary>
        public string Name;
        /// <summary>
        /// Cards in player's hand.
        /// </summary>
        public List<Card> HandCards = new List<Card>();

        /// <summary>
        /// Current phase of the player.
        /// </summary>
        public Phase CurrentPhase;
        /// <summary>
        /// Current phase number.
        /// </summary>
        public int currentPhaseNumber;

        /// <summary>
        /// First card group of the phase.
        /// See Phase.FirstGoal
        /// </summary>
        public List<Card> FirstGroup = new List<Card>();

        /// <summary>
        /// Second card group of the phase.
        /// See Phase.SecondGoal
        /// </summary>
        public List<Card> SecondGroup = new List<Card>();

        /// <summary>
        /// Played card which must get into play.
        /// </summary>
        public Card ActionCard;

        /// <summary>
        /// Phase completed?
        /// </summary>
        public bool PhaseCompleted = false;

        /// <summary>
        /// Points of each round.
        /// </summary>
        public List<int> roundPoints = new List<int>();

        public PlayerState()
        {
        }

        public PlayerState(string uuid, string name)
        {
            this.PlayerId = uuid;
            this.Name = name;
        }

        /// <summary>
        /// Overall game points.
        /// </summary>
        /// <value>The overall points.</value>
        public int OverallPoints
        {
            get
            {
                int result = 0;
                foreach (int roundPoints in this.roundPoints)
                {
                    result += roundPoints;
                }
                return result;
            }
        }

        public string CurrentPhaseName
        {
            get
            {
                // One-based for display, so currentPhaseNumber 0 shows as phase 1.
                return "Phase " + (currentPhaseNumber + 1);
            }
        }

        /// <summary>
        /// Phase won?
        /// </summary>
        /// <returns><c>true</c>, if phase won. <c>false</c> otherwise.</returns>
        public bool HasWonPhase
        {
            get
            {
                // A phase is won by laying it out and then emptying the hand.
                return this.PhaseCompleted && this.HandCards.Count < 1;
            }
        }

        /// <summary>
        /// 0 is the hand, 1 the first group and 2 the second; any other index throws.
        /// </summary>
        public List<Card> GetPile(int index)
        {
            switch (index)
            {
                case 0:
                    return this.HandCards;
                case 1:
                    return this.FirstGroup;
                case 2:
                    return this.SecondGroup;
            }
            throw new Exception("Illegal pile index " + index);
        }

        /// <summary>
        /// Adds points from handcards.
        /// </summary>
        public void AddPointsFromHandcards()
        {
            // Hand cards always count, while laid-out groups count only if the phase was not
            // completed. Two wild cards and a 12 left in hand score 20 + 20 + 10 = 50.
            int roundPoints = 0;
            foreach (Card card in HandCards)
            {
                roundPoints += card.Points;
            }
            if (!PhaseCompleted)
            {
                foreach (Card card in FirstGroup)
                {
                    roundPoints += card.Points;
                }
                foreach (Card card in SecondGroup)
                {
                    roundPoints += card.Points;
                }
            }
            this.roundPoints.Add(roundPoints);
        }

        /// <summary>
        /// Card can hit into completed phase of this player?
        /// </summary>
        /// <returns><c>true</c>, if card can be hit here <c>false</c> otherwise.</returns>
        /// <param name="card">Card.</param>
        public bool CanHitCardHere(Card card)
        {
            // Only a laid-out phase accepts cards, and a missing second goal is skipped.
            if (!PhaseCompleted)
            {
                return false;
            }
            if (CurrentPhase.FirstGoal.CanAddCardToGroup(this.FirstGroup, card))
            {
                return true;
            }
            if (CurrentPhase.SecondGoal != null)
            {
                if (this.CurrentPhase.SecondGoal.CanAddCardToGroup(this.SecondGroup, card))
                {
                    return true;
                }
            }
            return false;
        }

        public void SortCards()
        {
            // Ascending by value, so skip cards (-1) come first, then wild cards (0); OrderBy
            // keeps equal values in their order. The result is written back into the same list
            // object, so references to HandCards stay valid.
            List<Card> sorted = HandCards.OrderBy(c => c.Value).ToList();
            HandCards.Clear();
            HandCards.AddRange(sorted);
        }
    }
}
