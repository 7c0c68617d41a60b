/*
 * Runs a card game's rules and its computer players. Game builds a GameState from GameSettings and
 * advances computer turns by one action per ComputeNextStep call. GameState holds the players, the
 * discard pile, the turn flags and a generated stock, and Pile is a list whose end is its top. A
 * turn moves through the cardDrawn and cardDisposed flags: draw, then lay out the phase or hit
 * cards onto completed groups, then discard, after which SelectNextPlayer resets both flags. Stock
 * cards are never taken from a fixed deck; each one is generated with a fresh id from
 * cardIdSequence, and GameState can deep-copy itself through BinaryFormatter.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using Phase10;
using UnityEngine;

namespace Phase10
{
    public class Game
    {
        /// <summary>
        /// Shared generator for phase generation, random skip targets and the colors FreezeGroup
        /// gives wild cards. Stock cards use each GameState's own stockPileRandom instead.
        /// </summary>
        public static readonly System.Random RND = new System.Random();

        /// <summary>
        /// Indexed by player position, so settings.Players must not exceed the four entries here.
        /// </summary>
        private static readonly string[] DEFAULT_PLAYER_NAMES = { "", "Nora", "Bianca", "Konrad" };

        public static GameState StartNewGame(GameSettings settings)
        {
            // gameSettings is assigned before any card is dealt, because GetNextCardFromStock
            // reads gameSettings.Difficulty.
            GameState state = new GameState() { gameSettings = settings };
            if (settings.RandomPhases)
            {
                state.Phases = GenerateRandomPhases();
            }
            else
            {
                state.Phases = GetClassicPhases();
            }
            // Phases must already be set here, because AddPlayer assigns Phases[0]. Players get
            // the ids "0", "1" and so on. The first player added is dealt without the wild-card
            // boost that the later players receive.
            for (int i = 0; i < settings.Players; i++)
            {
                state.AddPlayer(i.ToString(), DEFAULT_PLAYER_NAMES[i]);
            }
            // The discard pile starts with one value card, because valueOnly rejects skips and
            // wild cards.
            state.discardPile.Push(state.GetNextCardFromStock(true, false));
            state.SortCards();
            return state;
        }

        /// <summary>
        /// Builds ten distinct phases. Each phase needs 4 to 8 cards in total, either in one goal
        /// or split across two goals.
        /// </summary>
        private static List<Phase> GenerateRandomPhases()
        {
            int minCards = 4;
            int maxCards = 8;
            List<Phase> random = new List<Phase>();
            // Duplicates are dropped by the Contains check below, so the loop keeps drawing until
            // ten phases are accepted.
            while (random.Count < 10)
            {
                Phase p = null;
                // The upper bound of Random.Next is exclusive, hence maxCards + 1.
                int goalCards = RND.Next(minCards, maxCards + 1);
                if (RND.Next(0, 2) == 0)
                {
                    p = new Phase(GenerateRandomGoal(goalCards), null);
                }
                else
                {
                    // Odd totals give the extra card to the second goal. Example: 7 cards become
                    // goals of 3 and 4.
                    int cards1 = goalCards / 2;
                    int cards2 = cards1 + (goalCards % 2);
                    p = new Phase(GenerateRandomGoal(cards1), GenerateRandomGoal(cards2));
                }
                if (!random.Contains(p))
                {
                    random.Add(p);
                }
            }
            return random;
        }

        /// <summary>
        /// Chooses a goal kind with four equally likely outcomes. Two of them produce a SetGoal, so
        /// sets come up half the time, runs a quarter and same-color goals a quarter.
        /// </summary>
        private static PhaseGoal GenerateRandomGoal(int cards)
        {
            switch (RND.Next(0, 4))
            {
                case 0:
                    // Only this SetGoal branch caps the length at 5. The default branch keeps the
                    // full count.
                    cards = Math.Min(5, cards);
                    return new SetGoal(cards);
                case 1:
                    return new RunGoal(cards);
                case 2:
                    return new SameColorGoal(cards);
                default:
                    return new SetGoal(cards);
            }
        }

        /// <summary>
        /// The fixed list of ten phases used when RandomPhases is off. Entries with null have a
        /// single goal.
        /// </summary>
        private static List<Phase> GetClassicPhases()
        {
            List<Phase> phases = new List<Phase>();
            phases.Add(new Phase(new SetGoal(3), new SetGoal(3)));
            phases.Add(new Phase(new SetGoal(3), new RunGoal(4)));
            phases.Add(new Phase(new SetGoal(4), new RunGoal(4)));
            phases.Add(new Phase(new RunGoal(7), null));
            phases.Add(new Phase(new RunGoal(8), null));
            phases.Add(new Phase(new RunGoal(9), null));
            phases.Add(new Phase(new SetGoal(4), new SetGoal(4)));
            phases.Add(new Phase(new SameColorGoal(7), null));
            phases.Add(new Phase(new SetGoal(5), new SetGoal(2)));
            phases.Add(new Phase(new SetGoal(5), new SetGoal(3)));
            return phases;
        }

        /// <summary>
        /// Performs at most one action for the current player and returns true when it changed
        /// something. The caller repeats the call until it returns false, which happens when a
        /// phase has been won, when it is player index 0's turn, or on an unexpected state.
        /// </summary>
        public static bool ComputeNextStep(GameState state)
        {
            if (state.PhaseWinner != null)
            {
                return false;
            }
            PlayerState playerState = state.CurrentPlayerState;
            // A pending ActionCard means this player was hit by a skip. Marking the turn as drawn
            // and disposed makes the next call move straight on to the next player.
            if (playerState.ActionCard != null)
            {
                playerState.ActionCard = null;
                state.cardDisposed = true;
                state.cardDrawn = true;
                Debug.Log("Player skip the round: " + playerState.Name);
                return true;
            }
            // Both flags are set, so the turn is over. The log line prints the name of the player
            // who just finished.
            if (state.cardDrawn && state.cardDisposed)
            {
                state.SelectNextPlayer();
                Debug.Log("Select next player: " + playerState.Name);
                state.cardDrawn = false;
                state.cardDisposed = false;
                return true;
            }
            // Player index 0 is never driven by this loop. The loop stops and waits for external
            // calls such as TakeCardFromStock and DisposeCard.
            if (state.currentPlayerIndex == 0)
            {
                return false;
            }
            if (!state.cardDrawn)
            {
                Debug.Log("Player: " + playerState.Name + " draw card");
                TakeBestCard(state);
                state.cardDrawn = true;
                return true;
            }
            else if (playerState.PhaseCompleted)
            {
                Debug.Log("Player: " + state.CurrentPlayerState.Name + " hit card");
                // Each successful hit ends the call. Later calls keep hitting one card at a time
                // until none fit, and then fall through to the discard step.
                if (HitCard(state))
                {
                    return true;
                }
            }
            else
            {
                // Once the phase is laid out, the next call sees PhaseCompleted and switches to
                // hitting. If it cannot be laid out, control falls through to discarding.
                if (CompletePhase(state))
                {
                    Debug.Log("Player: " + state.CurrentPlayerState.Name + " phase complete");
                    return true;
                }
                else
                {
                    Debug.Log("Player: " + state.CurrentPlayerState.Name + " phase not complete");
                }
            }
            if (!state.cardDisposed)
            {
                Debug.Log("Player: " + state.CurrentPlayerState.Name + " dispose card");
                DisposeCard(state);
                state.cardDisposed = true;
                return true;
            }
            // Reached only if the card was already disposed without the turn having been closed.
            Debug.LogError("Unexpected state. Abort AI loop");
            return false;
        }

        /// <summary>
        /// Chooses and removes the computer player's discard. A skip card in hand always goes first
        /// and is played on another player. Otherwise, while the phase is open, the chosen card is
        /// the non-wild card whose removal leaves the highest EvaluateCards score.
        /// </summary>
        public static void DisposeCard(GameState state)
        {
            PlayerState playerState = state.CurrentPlayerState;
            if (playerState.HandCards.Count < 1)
            {
                return;
            }
            List<Card> group1;
            List<Card> group2;
            Card card = playerState.HandCards.Find((c) => { return c.IsSkipCard; });
            if (card != null)
            {
                state.RemoveCard(card);
                DisposeSkipCard(state, card);
                return;
            }
            // The next player's state is used to avoid discarding a card they could hit once their
            // phase is down.
            PlayerState nextPlayerState = state.GetPlayerState(state.NextPlayerIndex);
            if (!playerState.PhaseCompleted)
            {
                // Starting at 0 means a candidate is only chosen when its removal scores above 0.
                // Otherwise the fallbacks below apply.
                int bestScore = 0;
                for (int i = 0; i < playerState.HandCards.Count; i++)
                {
                    Card candidate = playerState.HandCards[i];
                    if (candidate.IsWildCard)
                    {
                        continue;
                    }
                    if (nextPlayerState.PhaseCompleted && state.CanHitCardAnywhere(candidate))
                    {
                        continue;
                    }
                    // Temporarily removes the candidate so the rest of the hand can be scored,
                    // then reinserts it at the same index. This keeps the hand order and the loop
                    // index intact.
                    playerState.HandCards.RemoveAt(i);
                    int score = playerState.CurrentPhase.EvaluateCards(playerState.HandCards, out group1, out group2);
                    if (score > bestScore)
                    {
                        bestScore = score;
                        card = candidate;
                    }
                    playerState.HandCards.Insert(i, candidate);
                }
            }
            // Fallbacks: the first value card, and failing that the first card in hand.
            if (card == null)
            {
                card = playerState.HandCards.Find((c) => { return c.IsValueCard; });
            }
            if (card == null)
            {
                card = playerState.HandCards[0];
            }
            state.RemoveCard(card);
            if (card.IsSkipCard)
            {
                DisposeSkipCard(state, card);
            }
            else
            {
                state.discardPile.Push(card);
            }
        }

        /// <summary>
        /// Picks which other player receives a skip card as their ActionCard. Players already
        /// holding an ActionCard are excluded. The code tries, in order, the candidate with the
        /// fewest hand cards if that player has completed their phase, then the player furthest
        /// ahead in phase numbers, then a random eligible player.
        /// </summary>
        public static void DisposeSkipCard(GameState state, Card cardToDispose)
        {
            PlayerState currentPlayerState = state.CurrentPlayerState;
            PlayerState target = null;
            List<PlayerState> states = state.PlayerStates.FindAll((s) =>
            {
                return s != currentPlayerState && s.ActionCard == null;
            });
            // A strict comparison keeps the earliest player on ties. Example: hand sizes 5, 3, 3
            // pick the first player with 3.
            foreach (PlayerState candidate in states)
            {
                if (target == null)
                {
                    target = candidate;
                }
                else if (target.HandCards.Count > candidate.HandCards.Count)
                {
                    target = candidate;
                }
            }
            if (target != null && target.PhaseCompleted)
            {
                target.ActionCard = cardToDispose;
                return;
            }
            // Second rule: among eligible players, the one whose phase number is highest and above
            // the current player's. On equal phase numbers, the later player in the list wins.
            target = null;
            foreach (PlayerState candidate in state.PlayerStates)
            {
                if (candidate == currentPlayerState || candidate.ActionCard != null)
                {
                    continue;
                }
                if (candidate.currentPhaseNumber > currentPlayerState.currentPhaseNumber)
                {
                    if (target != null && target.currentPhaseNumber > candidate.currentPhaseNumber)
                    {
                        continue;
                    }
                    target = candidate;
                }
            }
            if (target != null)
            {
                target.ActionCard = cardToDispose;
                return;
            }
            // With no eligible player at all, the skip card simply goes onto the discard pile.
            if (states.Count < 1)
            {
                state.discardPile.Push(cardToDispose);
                return;
            }
            target = states[RND.Next(0, states.Count)];
            target.ActionCard = cardToDispose;
        }

        /// <summary>
        /// Lays the current phase down when EvaluateCards returns a first group. The returned cards
        /// move from the hand into FirstGroup, and into SecondGroup when the phase has a second
        /// goal.
        /// </summary>
        private static bool CompletePhase(GameState state)
        {
            PlayerState pstate = state.CurrentPlayerState;
            List<Card> group1;
            List<Card> group2;
            pstate.CurrentPhase.EvaluateCards(pstate.HandCards, out group1, out group2);
            if (group1 != null)
            {
                pstate.FirstGroup.AddRange(group1);
                RemoveAll(pstate.HandCards, group1);
                if (pstate.CurrentPhase.SecondGoal != null)
                {
                    pstate.SecondGroup.AddRange(group2);
                    RemoveAll(pstate.HandCards, group2);
                }
                pstate.PhaseCompleted = true;
                return true;
            }
            return false;
        }

        /// <summary>
        /// Removes one matching occurrence per listed item. Card matching is by Id.
        /// </summary>
        private static void RemoveAll<T>(List<T> removeFrom, List<T> toBeRemoved)
        {
            foreach (T t in toBeRemoved)
            {
                removeFrom.Remove(t);
            }
        }

        /// <summary>
        /// Hits at most one hand card per call, onto the first completed group that accepts it. The
        /// hand is copied to an array because TryHit removes the card from HandCards while the loop
        /// is running.
        /// </summary>
        public static bool HitCard(GameState state)
        {
            PlayerState playerState = state.CurrentPlayerState;
            foreach (Card card in playerState.HandCards.ToArray())
            {
                if (TryHit(card, state, false))
                {
                    return true;
                }
            }
            return false;
        }

        private static void TakeBestCard(GameState state)
        {
            SelectBestCardToDrawn(state);
        }

        /// <summary>
        /// Players who have completed their phase draw for hitting, and all others draw toward
        /// completing their phase.
        /// </summary>
        private static void SelectBestCardToDrawn(GameState state)
        {
            if (state.CurrentPlayerState.PhaseCompleted)
            {
                SelectBestCardToDrawnToHit(state);
            }
            else
            {
                SelectBestCardToDrawnToCompletePhase(state);
            }
        }

        private static void SelectBestCardToDrawnToHit(GameState state)
        {
            PlayerState playerState = state.CurrentPlayerState;
            Card card = null;
            // The top discard is taken only if a dry-run hit shows it could be placed on some
            // completed group. Otherwise a stock card is generated.
            if (state.discardPile.Count > 0 && TryHit(state.discardPile.Peek(), state, true))
            {
                card = state.discardPile.Pop();
            }
            if (card == null)
            {
                card = state.GetNextCardFromStock(false, true);
            }
            state.RemoveCard(card);
            playerState.HandCards.Add(card);
        }

        /// <summary>
        /// Tries to place a card on a completed player's group. Players are checked in list order,
        /// and for each one the first goal's end, then its start, then the same for the second
        /// goal. With dryRun set, it only reports whether a place exists and changes nothing.
        /// </summary>
        private static bool TryHit(Card card, GameState state, bool dryRun)
        {
            if (card.IsSkipCard)
            {
                return false;
            }
            foreach (PlayerState pstate in state.PlayerStates)
            {
                if (!pstate.PhaseCompleted)
                {
                    continue;
                }
                else if (pstate.CurrentPhase.FirstGoal.CanAppendToGroup(pstate.FirstGroup, card))
                {
                    // RemoveCard takes the card out of every hand and group before it is added, so
                    // it is never held in two lists at once.
                    if (!dryRun)
                    {
                        state.RemoveCard(card);
                        pstate.FirstGroup.Add(card);
                    }
                    return true;
                }
                else if (pstate.CurrentPhase.FirstGoal.CanPrependToGroup(pstate.FirstGroup, card))
                {
                    if (!dryRun)
                    {
                        state.RemoveCard(card);
                        pstate.FirstGroup.Insert(0, card);
                    }
                    return true;
                }
                else if (pstate.CurrentPhase.SecondGoal == null)
                {
                    continue;
                }
                else if (pstate.CurrentPhase.SecondGoal.CanAppendToGroup(pstate.SecondGroup, card))
                {
                    if (!dryRun)
                    {
                        state.RemoveCard(card);
                        pstate.SecondGroup.Add(card);
                    }
                    return true;
                }
                else if (pstate.CurrentPhase.SecondGoal.CanPrependToGroup(pstate.SecondGroup, card))
                {
                    if (!dryRun)
                    {
                        state.RemoveCard(card);
                        pstate.SecondGroup.Insert(0, card);
                    }
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Draws for a player whose phase is still open, and is meant to be called only when the
        /// turn has not drawn yet. It does not set cardDrawn; ComputeNextStep does that.
        /// </summary>
        public static void SelectBestCardToDrawnToCompletePhase(GameState state)
        {
            PlayerState playerState = state.CurrentPlayerState;
            if (state.discardPile.Count < 1)
            {
                playerState.HandCards.Add(state.GetNextCardFromStock(false, true));
                return;
            }
            List<Card> completeGroup;
            List<Card> incompleteGroup;
            int currentScore = playerState.CurrentPhase.EvaluateCards(playerState.HandCards, out completeGroup, out incompleteGroup);
            // The top discard is taken tentatively so the hand can be scored with it included.
            Card card = state.discardPile.Pop();
            playerState.HandCards.Add(card);
            List<Card> newGroup1;
            List<Card> newGroup2;
            int newScore = playerState.CurrentPhase.EvaluateCards(playerState.HandCards, out newGroup1, out newGroup2);
            // The discard is kept only if it raises the score by more than 4. Example: going from
            // 10 to 15 keeps it, while 10 to 14 puts it back.
            if (newScore - currentScore > 4)
            {
                return;
            }
            // Undo: the card was appended last, so removing the last hand card and pushing it back
            // restores the pile's top. Then a stock card is drawn instead.
            playerState.HandCards.RemoveAt(playerState.HandCards.Count - 1);
            state.discardPile.Push(card);
            Card nextCard = state.GetNextCardFromStock(false, true);
            playerState.HandCards.Add(nextCard);
        }
    }

    /// <summary>
    /// Game settings.
    /// </summary>
    [Serializable()]
    public class GameSettings
    {
        /// <summary>
        /// Are phases randomly generated?
        /// </summary>
        public bool RandomPhases;

        /// <summary>
        /// Difficulty. Value from 0 (easy) to 100 (hard).
        /// </summary>
        public float Difficulty;

        /// <summary>
        /// Number of players.
        /// </summary>
        public int Players = 4;

        public override string ToString()
        {
            return string.Format("[GameSettings: RandomPhases={0}, Difficulty={1}, Players={2}]", RandomPhases, Difficulty, Players);
        }
    }

    /// <summary>
    /// A stack held in a list whose last element is the top.
    /// </summary>
    [Serializable()]
    public class Pile
    {
        public List<Card> pile = new List<Card>();

        public int Count
        {
            get
            {
                return pile.Count;
            }
        }

        public void Push(Card c)
        {
            this.pile.Add(c);
        }

        /// <summary>
        /// Returns null rather than throwing when the pile is empty. Pop behaves the same way.
        /// </summary>
        public Card Peek()
        {
            if (this.pile.Count < 1)
            {
                return null;
            }
            return this.pile[this.pile.Count - 1];
        }

        public Card Pop()
        {
            if (this.pile.Count < 1)
            {
                return null;
            }
            Card result = this.pile[this.pile.Count - 1];
            this.pile.RemoveAt(pile.Count - 1);
            return result;
        }

        public void Clear()
        {
            this.pile.Clear();
        }

        /// <summary>
        /// Returns a copy, so changing the returned list does not change the pile.
        /// </summary>
        public List<Card> AsList
        {
            get
            {
                return new List<Card>(this.pile);
            }
        }
    }

    /// <summary>
    /// Representing the game state.
    /// </summary>
    [Serializable()]
    public class GameState
    {
        /// <summary>
        /// Cards dealt to each player by InitiateHandcards.
        /// </summary>
        private const int INITIAL_HAND_CARDS = 10;
        /// <summary>
        /// Scales Difficulty (0 to 100) into the percent chance of turning a computer player's
        /// stock card into a wild card. Example: Difficulty 100 gives 50 percent, and 0 never
        /// changes a card.
        /// </summary>
        private static float DIFFICULTY_PERCENT_FACTOR = 0.5f;
        public List<Phase> Phases = new List<Phase>();

        public List<PlayerState> PlayerStates = new List<PlayerState>();

        /// <summary>
        /// Discard pile.
        /// </summary>
        public Pile discardPile = new Pile();

        /// <summary>
        /// Index of current player (index of player state).
        /// </summary>
        public int currentPlayerIndex;

        /// <summary>
        /// Player has drawn card?
        /// </summary>
        public bool cardDrawn = false;

        /// <summary>
        /// Player has dispose card?
        /// </summary>
        public bool cardDisposed = false;

        ///<summary>
        /// Card id counter.
        ///</summary>
        public int cardIdSequence = 0;

        /// <summary>
        /// Current round count.
        /// </summary>
        public int currentRound = 0;

        /// <summary>
        /// Settings.
        /// </summary>
        public GameSettings gameSettings;
        /// <summary>
        /// Stock pile random generator.
        /// </summary>
        private System.Random stockPileRandom = new System.Random();

        public GameState()
        {
        }

        /// <summary>
        /// Copies the whole state by writing it to memory and reading it back. The copy's stock
        /// generator continues from the same internal state as the original's.
        /// </summary>
        public GameState DeepClone()
        {
            using (MemoryStream ms = new MemoryStream())
            {
                Serialize(ms);
                // The stream is rewound, because Deserialize reads from the current position.
                ms.Position = 0;
                return Deserialize(ms);
            }
        }

        public void Serialize(Stream output)
        {
            BinaryFormatter bf = new BinaryFormatter();
            // The same surrogate selector is used for writing and reading, so the System.Random
            // fields round-trip symmetrically.
            bf.SurrogateSelector = RandomSurrogate.Selector();
            bf.Serialize(output, this);
        }

        public static GameState Deserialize(Stream input)
        {
            BinaryFormatter bf = new BinaryFormatter();
            // The binder rejects any type it does not allow before the object is built.
            bf.Binder = new GameStateBinder();
            bf.SurrogateSelector = RandomSurrogate.Selector();
            return (GameState)bf.Deserialize(input);
        }

        /// <summary>
        /// Writes and restores System.Random through its own fields, since this runtime does not
        /// serialize it, so that the stock generator travels with the state.
        /// </summary>
        private sealed class RandomSurrogate : ISerializationSurrogate
        {
            /// <summary>
            /// Every instance field of System.Random, public or not, as found by reflection on this
            /// runtime. Both directions use this same list, so the stored names match on read.
            /// </summary>
            private static readonly FieldInfo[] FIELDS = typeof(System.Random).GetFields(BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public);

            public static SurrogateSelector Selector()
            {
                SurrogateSelector selector = new SurrogateSelector();
                selector.AddSurrogate(typeof(System.Random), new StreamingContext(StreamingContextStates.All), new RandomSurrogate());
                return selector;
            }

            public void GetObjectData(object obj, SerializationInfo info, StreamingContext context)
            {
                foreach (FieldInfo field in FIELDS)
                {
                    info.AddValue(field.Name, field.GetValue(obj));
                }
            }

            /// <summary>
            /// Fills the uninitialized object passed in, field by field, and returns that same
            /// instance.
            /// </summary>
            public object SetObjectData(object obj, SerializationInfo info, StreamingContext context, ISurrogateSelector selector)
            {
                foreach (FieldInfo field in FIELDS)
                {
                    field.SetValue(obj, info.GetValue(field.Name, field.FieldType));
                }
                return obj;
            }
        }

        /// <summary>
        /// Restricts deserialization to the types a game state consists of.
        /// </summary>
        private sealed class GameStateBinder : SerializationBinder
        {
            public override Type BindToType(string assemblyName, string typeName)
            {
                // Resolves the type without throwing. An unresolvable name gives null and is
                // rejected in the same way as a disallowed type.
                Type type = Type.GetType(typeName + ", " + assemblyName, false);
                if (type == null || !IsAllowed(type))
                {
                    throw new SerializationException("Type not allowed in game state: " + typeName);
                }
                return type;
            }

            /// <summary>
            /// Decides recursively from a type's structure. Example: List&lt;Card&gt; passes,
            /// because the generic type lives in System.Collections.Generic and Card is in this
            /// assembly, while List&lt;object&gt; fails on its argument.
            /// </summary>
            private static bool IsAllowed(Type type)
            {
                if (type.IsArray)
                {
                    return IsAllowed(type.GetElementType());
                }
                // Delegates are checked before the assembly test, so even delegate types declared
                // in this assembly are refused.
                if (typeof(Delegate).IsAssignableFrom(type))
                {
                    return false;
                }
                if (type.Assembly == typeof(GameState).Assembly)
                {
                    return true;
                }
                if (type.IsPrimitive || type.IsEnum || type == typeof(string) || type == typeof(System.Random))
                {
                    return true;
                }
                if (type.IsGenericType && type.Namespace == "System.Collections.Generic")
                {
                    foreach (Type argument in type.GetGenericArguments())
                    {
                        if (!IsAllowed(argument))
                        {
                            return false;
                        }
                    }
                    return true;
                }
                return false;
            }
        }

        /// <summary>
        /// Phase winner.
        /// </summary>
        /// <value>The phase winner.</value>
        public PlayerState PhaseWinner
        {
            // The first player in list order who has completed the phase and emptied their hand.
            get
            {
                foreach (PlayerState state in PlayerStates)
                {
                    if (state.HasWonPhase)
                    {
                        return state;
                    }
                }
                return null;
            }
        }

        /// <summary>
        /// Game winner.
        /// </summary>
        /// <returns>The game winner.</returns>
        public PlayerState GameWinner
        {
            // Considers only players on the last phase index.
            get
            {
                List<PlayerState> finalPlayerStates = PlayerStates.FindAll(ps => ps.currentPhaseNumber == Phases.Count - 1);
                if (finalPlayerStates.Count < 1)
                {
                    return null;
                }
                // A single last-phase player wins as soon as their phase is completed, even before
                // anyone empties their hand.
                if (finalPlayerStates.Count == 1 && finalPlayerStates[0].PhaseCompleted)
                {
                    return finalPlayerStates[0];
                }
                // With several players on the last phase, the decision waits until someone has won
                // the round.
                PlayerState phaseWinner = PhaseWinner;
                if (phaseWinner == null)
                {
                    return null;
                }
                // Among last-phase players who completed it, the lowest OverallPoints wins. The
                // ascending sort puts that player first.
                List<PlayerState> candidates = finalPlayerStates.FindAll(ps => ps.PhaseCompleted);
                if (candidates.Count < 1)
                {
                    return null;
                }
                candidates.Sort((a, b) => a.OverallPoints - b.OverallPoints);
                return candidates[0];
            }
        }

        /// <summary>
        /// Players which has completed their current phase.
        /// </summary>
        public List<PlayerState> PlayersWithCompletedPhase
        {
            get
            {
                return PlayerStates.FindAll(ps => ps.PhaseCompleted == true);
            }
        }

        /// <summary>
        /// Computes the card points.
        /// </summary>
        public void ComputeCardPoints()
        {
            // Guard against double counting. roundPoints has one entry per scored round, so a
            // player is scored only if this round has no entry yet. Example: in round 0 the count
            // is 0, so points are added; a second call sees a count of 1 and skips.
            foreach (PlayerState state in PlayerStates)
            {
                if (state.roundPoints.Count <= currentRound)
                {
                    state.AddPointsFromHandcards();
                }
            }
        }

        public void SortCards()
        {
            foreach (PlayerState state in PlayerStates)
            {
                state.SortCards();
            }
        }

        /// <summary>
        /// Advances to the next round. Player index 0 starts, a new value card seeds the discard
        /// pile, and players who completed their phase move up one phase, capped at the last one.
        /// Every player then gets a new hand and empty groups.
        /// </summary>
        public void StartNexRound()
        {
            currentRound++;
            currentPlayerIndex = 0;
            discardPile.Clear();
            discardPile.Push(GetNextCardFromStock(true, false));
            cardDrawn = false;
            cardDisposed = false;
            for (int i = 0; i < PlayerStates.Count; i++)
            {
                PlayerState ps = PlayerStates[i];
                if (ps.PhaseCompleted)
                {
                    if (ps.currentPhaseNumber < Phases.Count - 1)
                    {
                        ps.currentPhaseNumber++;
                    }
                    ps.CurrentPhase = Phases[ps.currentPhaseNumber];
                }
                ps.ActionCard = null;
                // Only the player at index 0 is dealt without the difficulty wild-card boost.
                InitiateHandcards(ps, i != 0);
                ps.FirstGroup.Clear();
                ps.SecondGroup.Clear();
                ps.PhaseCompleted = false;
            }
            SortCards();
        }

        /// <summary>
        /// Requires Phases to be filled first, because the new player starts on Phases[0].
        /// </summary>
        public PlayerState AddPlayer(string uuid, string name)
        {
            PlayerState state = new PlayerState(uuid, name);
            PlayerStates.Add(state);
            state.CurrentPhase = Phases[0];
            state.currentPhaseNumber = 0;
            // The first player added is dealt without the wild-card boost, and every later player
            // with it.
            InitiateHandcards(state, PlayerStates.Count > 1);
            return state;
        }

        public void InitiateHandcards(PlayerState ps, bool forAIPlayer)
        {
            ps.HandCards.Clear();
            for (int i = 0; i < INITIAL_HAND_CARDS; i++)
            {
                ps.HandCards.Add(GetNextCardFromStock(false, forAIPlayer));
            }
        }

        /// <summary>
        /// Generates up to 50 candidate cards. With valueOnly set, skips and wilds are rejected.
        /// For a computer player the chosen card may be turned into a wild card with a chance set
        /// by Difficulty. Every candidate consumes an id, including rejected ones, so ids stay
        /// unique.
        /// </summary>
        public Card GetNextCardFromStock(bool valueOnly, bool forAIPlayer)
        {
            int tries = 0;
            while (tries++ < 50)
            {
                Card card = GenerateRandomCard(cardIdSequence++);
                if (valueOnly && !card.IsValueCard)
                {
                    continue;
                }
                if (!valueOnly && forAIPlayer)
                {
                    // Turning a card into a wild card also resets its color to 0.
                    if (this.stockPileRandom.Next(0, 100) < DIFFICULTY_PERCENT_FACTOR * this.gameSettings.Difficulty)
                    {
                        Debug.Log("Tune card");
                        card.Value = Card.JOCKER_VALUE;
                        card.color = 0;
                    }
                }
                return card;
            }
            // After 50 rejected tries, the card returned is unfiltered and may be a skip or a wild
            // card.
            Debug.LogWarning("Break loop because of exeeding tries counter");
            return GenerateRandomCard(cardIdSequence++);
        }

        /// <summary>
        /// Draws from 108 equally likely slots. Slots 104 to 107 (4 of 108) give a skip, slots 96
        /// to 103 (8) give a wild card, and slots 0 to 95 give a value from 1 to 12 in color 1 to
        /// 4. Special cards get color 5.
        /// </summary>
        public Card GenerateRandomCard(int id)
        {
            int randomValue = stockPileRandom.Next(0, 108);
            int computedValue = 0;
            // The color is drawn for every card, so the generator advances the same way whichever
            // kind results.
            int computedColor = stockPileRandom.Next(1, 5);
            if (randomValue >= 104)
            {
                computedValue = Card.SKIP_VALUE;
                computedColor = 5;
            }
            else if (randomValue >= 96)
            {
                computedValue = Card.JOCKER_VALUE;
                computedColor = 5;
            }
            else
            {
                computedValue = stockPileRandom.Next(1, 13);
            }
            return new Card(id, computedValue, computedColor);
        }

        /// <summary>
        /// Card can hit into any (completed) phase? Either on FirstGroup or on SecondGroup.
        /// </summary>
        /// <param name="card">Card.</param>
        public bool CanHitCardAnywhere(Card card)
        {
            // True as soon as any player's completed groups would accept the card.
            foreach (PlayerState pstate in PlayerStates)
            {
                if (pstate.CanHitCardHere(card)) {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Looks at the current player's own phase. For each goal, it checks whether the card can
        /// join the largest group that FindCompliantGroups finds among the given cards.
        /// </summary>
        private bool MakesTheCardTheLongestGroupLonger(List<Card> cards, Card card)
        {
            Phase currentPhase = CurrentPlayerState.CurrentPhase;
            List<List<Card>> groups = currentPhase.FirstGoal.FindCompliantGroups(cards);
            if (groups.Count > 0)
            {
                // Sorts in descending order of size, so groups[0] is the largest.
                groups.Sort(delegate (List<Card> a, List<Card> b) {
                    return b.Count - a.Count;
                });
                if (currentPhase.FirstGoal.CanAddCardToGroup(groups[0], card))
                {
                    return true;
                }
            }
            if (currentPhase.SecondGoal != null)
            {
                groups = currentPhase.SecondGoal.FindCompliantGroups(cards);
                if (groups.Count > 0)
                {
                    groups.Sort(delegate (List<Card> a, List<Card> b)
                    {
                        return b.Count - a.Count;
                    });
                    if (currentPhase.SecondGoal.CanAddCardToGroup(groups[0], card))
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Takes a stock card without the difficulty boost, at most once per turn because of the
        /// cardDrawn guard.
        /// </summary>
        public void TakeCardFromStock()
        {
            if (cardDrawn)
            {
                return;
            }
            cardDrawn = true;
            PlayerState playerState = CurrentPlayerState;
            Card newCard = GetNextCardFromStock(false, false);
            playerState.HandCards.Add(newCard);
        }

        public void TakeCardFromDisposePile()
        {
            // Does nothing if the turn has already drawn or the pile is empty, so cardDrawn stays
            // false in both cases.
            if (cardDrawn || discardPile.Count < 1)
            {
                return;
            }
            cardDrawn = true;
            Card card = discardPile.Pop();
            PlayerState ps = GetPlayerState(currentPlayerIndex);
            ps.HandCards.Add(card);
        }

        /// <summary>
        /// Moves the given card from wherever it is held onto the discard pile and marks the turn
        /// as disposed. It does not check cardDrawn.
        /// </summary>
        public void DisposeCard(Card card)
        {
            RemoveCard(card);
            discardPile.Push(card);
            cardDisposed = true;
        }

        public void SelectNextPlayer()
        {
            currentPlayerIndex = NextPlayerIndex;
            cardDrawn = false;
            cardDisposed = false;
        }

        public int NextPlayerIndex
        {
            get
            {
                // Wraps around to the first player. Example: with 4 players, index 3 is followed
                // by 0.
                int nextIndex = currentPlayerIndex + 1;
                if (nextIndex >= PlayerStates.Count)
                {
                    nextIndex = 0;
                }
                return nextIndex;
            }
        }

        public PlayerState CurrentPlayerState
        {
            get { return GetPlayerState(currentPlayerIndex); }
        }

        /// <summary>
        /// Returns null for an index past the last player.
        /// </summary>
        public PlayerState GetPlayerState(int playerIndex)
        {
            if (playerIndex >= PlayerStates.Count)
            {
                return null;
            }
            return PlayerStates[playerIndex];
        }

        /// <summary>
        /// Returns -1 when no player has the given id.
        /// </summary>
        public int GetPlayerIndex(string playerId)
        {
            for (int i = 0; i < PlayerStates.Count; i++)
            {
                if (PlayerStates[i].PlayerId.Equals(playerId))
                {
                    return i;
                }
            }
            return -1;
        }

        public int GetPlayerIndex(PlayerState playerState)
        {
            return PlayerStates.IndexOf(playerState);
        }

        /// <summary>
        /// Removes the card from every player's hand and groups, matching by Id, so the caller need
        /// not know who holds it.
        /// </summary>
        public void RemoveCard(Card card)
        {
            foreach (PlayerState ps in PlayerStates)
            {
                ps.HandCards.Remove(card);
                ps.FirstGroup.Remove(card);
                ps.SecondGroup.Remove(card);
            }
        }
    }
}
