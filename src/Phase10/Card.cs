/*
 * Models one playing card, whose kind, points and display text all come from Value. Two reserved
 * values, JOCKER_VALUE and SKIP_VALUE, mark the special cards, and any other value is an ordinary
 * value card. Equality and hashing use Id alone. So List<Card> operations such as Contains and
 * Remove match cards by Id, not by value or color.
 */
using System;
using System.Collections.Generic;

namespace Phase10
{
    [Serializable()]
    public class Card : IEquatable<Card>
    {
        /// <summary>
        /// Wild cards carry 0 in Value. Ordinary value cards start at 1, which keeps this value
        /// from colliding with them.
        /// </summary>
        public const int JOCKER_VALUE = 0;
        /// <summary>
        /// Skip cards carry -1 in Value, which sits below every wild and value card.
        /// </summary>
        public const int SKIP_VALUE = -1;

        /// <summary>
        /// Equals and GetHashCode compare Id alone, so two cards with the same Id count as one card
        /// even if their value or color differ.
        /// </summary>
        public int Id;

        /// <summary>
        /// Value of the card.
        /// </summary>
        public int Value;

        /// <summary>
        /// Color of the card.
        /// </summary>
        public int color;

        /// <summary>
        /// The owning player's id as a string.
        /// </summary>
        public string PlayerIdOwner;

        class ValueComparer : Comparer<Card>
        {
            public override int Compare(Card x, Card y)
            {
                // Plain subtraction of card values. This cannot overflow, because values only
                // range from -1 to 12.
                return x.Value - y.Value;
            }
        }

        class ColorComparer : Comparer<Card>
        {
            public override int Compare(Card x, Card y)
            {
                return x.color - y.color;
            }
        }

        /// <summary>
        /// Shared comparer instances that order cards by Value or by color, ascending.
        /// </summary>
        public static IComparer<Card> valueComparer = new ValueComparer();
        public static IComparer<Card> colorComparer = new ColorComparer();

        public Card()
        {
        }

        public Card(int id, int value, int color)
        {
            this.Id = id;
            Value = value;
            this.color = color;
        }

        public string StringValue
        {
            get
            {
                // Example: Value 0 gives "*", Value -1 gives "Ø", and Value 7 gives "7".
                switch (Value)
                {
                    case JOCKER_VALUE:
                        return "*";
                    case SKIP_VALUE:
                        return "Ø";
                    default:
                        return Value.ToString();

                }
            }
        }

        public bool IsWildCard
        {
            get { return Value == JOCKER_VALUE; }
        }

        public bool IsSkipCard
        {
            get { return Value == SKIP_VALUE; }
        }

        /// <summary>
        /// True for every card that is neither a skip nor a wild card.
        /// </summary>
        public bool IsValueCard
        {
            get { return Value != SKIP_VALUE && Value != JOCKER_VALUE; }
        }

        public int Color
        {
            get { return color; }
        }

        /// <summary>
        /// Computes the points for the game.
        /// </summary>
        /// <value>The points.</value>
        public int Points
        {
            // Example: a wild card scores 20, a skip scores 15, values 11 and 12 score 10, and
            // values 1 to 10 score 5.
            get
            {
                if (IsWildCard)
                {
                    return 20;
                }
                if (IsSkipCard)
                {
                    return 15;
                }
                if (Value > 10)
                {
                    return 10;
                }
                return 5;
            }
        }

        public override string ToString()
        {
            return string.Format("[Card: Id={0}, Value={1}, color={2}]", Id, Value, color);
        }

        public bool Equals(Card other)
        {
            if (other == null)
            {
                return false;
            }
            return Id == other.Id;
        }

        public override int GetHashCode()
        {
            return Id;
        }

    }
}
