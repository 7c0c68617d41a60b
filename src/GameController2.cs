/*
 * Drives a card game round on screen: it reads the shared game state held by ApplicationState,
 * pushes it into four player views plus the stock and discard piles, and keeps one card object per
 * card id. Drag handlers and buttons call the public move methods, which snapshot the state for
 * undo, change it, then call SynchronizeUI. Ending the local turn starts a coroutine that lets
 * Game.ComputeNextStep play the other players step by step, syncing after each step. Every sync
 * also checks for a phase or game winner and, on the first one found, shows an end dialog whose OK
 * button loads the summary scene.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;
using Phase10;
using UnityEngine.Events;
using UnityEngine.UI;

public class GameController2 : MonoBehaviour
{
    /// <summary>
    /// Set in Awake; the goal piles and hand piles reach the shared state and the card object cache
    /// through it.
    /// </summary>
    public static GameController2 Instance;

    /// <summary>
    /// Calls FakeState first when ApplicationState has no state yet, then returns
    /// ApplicationState's current object on every read, so a snapshot restored by UndoLastMove is
    /// seen by every reader at once.
    /// </summary>
    public static GameState GameStateStastic
    {
        get
        {
            if (ApplicationState.Instance.gameState == null)
            {
                ApplicationState.Instance.FakeState();
            }
            return ApplicationState.Instance.gameState;
        }
    }

    public GameState GameState
    {
        get { return GameStateStastic; }
    }

    public CardController2 cardPrefab;
    public StockPileController2 stockPile;
    public DiscardPileController2 discardPile;
    public StapleLayout actionCardDiscardPile;
    public PlayerController2 player0;
    public PlayerController2 player1;
    public PlayerController2 player2;
    public PlayerController2 player3;
    public OkDialogControlller okDialog;
    public GameObject Fireworks;
    public GameObject GameLoseAudio;
	public GameObject PhaseLoseAudio;
    public GameObject PhaseWinAudio;
    public GameObject GameWinAudio;
    public GameObject GameStartAudio;
    public Transform draggedCardContainer;
    public SceneLoader sceneLoader;

    public Color cardColor1;
    public Color cardColor2;
    public Color cardColor3;
    public Color cardColor4;
    public Color cardColor5;
    /// <summary>
    /// Built in Start with Color.clear at index 0 and the five inspector colors at indexes 1 to 5,
    /// so Colors[0] is transparent.
    /// </summary>
    public Color[] Colors;

    /// <summary>
    /// Cache keyed by Card.Id and filled by GetCardGameObjectForCard; SynchronizeUI moves every
    /// entry into draggedCardContainer before the views take their cards back.
    /// </summary>
    private Dictionary<int, CardController2> CardGameObjects = new Dictionary<int, CardController2>();

    /// <summary>
    /// Keeps ShowPhaseEndsDialog to one run per scene, even though every later SynchronizeUI finds
    /// the same winner again.
    /// </summary>
    private bool _dialogShown = false;

    /// <summary>
    /// Deep copies of the state pushed before each local move; UndoLastMove pops the newest one.
    /// </summary>
    private Stack<GameState> moveHistory = new Stack<GameState>();

    bool firstLoad = true;

    void Awake()
    {
        Instance = this;
        Application.targetFrameRate = 30;

    }


    // Use this for initialization
    void Start()
    {
        Colors = new[] { Color.clear, cardColor1, cardColor2, cardColor3, cardColor4, cardColor5 };
        player0.ConfigPlayerUI(GameState.GetPlayerState(0));
        player1.ConfigPlayerUI(GameState.GetPlayerState(1));
        player2.ConfigPlayerUI(GameState.GetPlayerState(2));
        player3.ConfigPlayerUI(GameState.GetPlayerState(3));
        LoadInterstitial();

        GameStartAudio.SetActive(true);

        // Invoke finds SynchronizeUI by its name, so renaming that method means changing this
        // string too.
        Invoke("SynchronizeUI", 1);
    }

    private void LoadInterstitial()
    {
        AdManager.Instance.LoadInterstitial(gameObject);
    }

    // Update is called once per frame
    void Update()
    {
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            ShowExitGameDialog();
        }
    }

    private void MakeAIMoves()
    {
        StartCoroutine(MakeAiMovesImpl());
    }

    /// <summary>
    /// Waits one game-speed interval, moves to the next player and redraws, then repeats
    /// ComputeNextStep until it returns false, redrawing and waiting after each step. The state is
    /// saved only if the last sync finds no winner. UndoLastMove stops this coroutine partway
    /// through.
    /// </summary>
    IEnumerator MakeAiMovesImpl()
    {
        float waitTime = AppSettingsController.gameSpeed;
        yield return new WaitForSeconds(waitTime);

        GameState.SelectNextPlayer();
        SynchronizeUI();
        yield return new WaitForSeconds(waitTime);

        while (Game.ComputeNextStep(GameState))
        {
            GC.Collect();
            SynchronizeUI();
            yield return new WaitForSeconds(waitTime);
        }

        GC.Collect();

        if (SynchronizeUI())
        {
            ApplicationState.Instance.SaveState();
            yield return new WaitForSeconds(waitTime);
        }
    }

    /// <summary>
    /// Both winner checks lead to the same point count and dialog, and ShowPhaseEndsDialog picks
    /// the message itself. A true result makes SynchronizeUI return false, and that stops the AI
    /// moves.
    /// </summary>
    public bool CheckAndHandlePhaseEnd()
    {
        if (GameState.PhaseWinner != null)
        {
            GameState.ComputeCardPoints();
            ShowPhaseEndsDialog();
            return true;
        }

        if (GameState.GameWinner != null)
        {
            GameState.ComputeCardPoints();
            ShowPhaseEndsDialog();
            return true;
        }

        return false;
    }

    private PlayerController2 GetPlayerControllert(int playerIndex)
    {
        switch (playerIndex)
        {
            case 0:
                return player0;
            case 1:
                return player1;
            case 2:
                return player2;
            case 3:
                return player3;
            default:
                return null;
        }
    }

    /// <summary>
    /// This is a lazy sequence, so cards are fetched or created and tagged with their pile only as
    /// the caller enumerates it, and each new enumeration repeats that work.
    /// </summary>
    public IEnumerable<CardController2> GetCardObjects(List<Card> pile, bool showBackside = false, bool disableDrag = true)
    {
        foreach (var c in pile)
        {
            CardController2 card = GetCardGameObjectForCard(c, showBackside);
            card.pile = pile;
            card.ShowBackside = showBackside;
            card.dragDisabled = disableDrag;
            yield return card;
        }
    }

    /// <summary>
    /// Full redraw: every cached card is first moved into draggedCardContainer, then each view
    /// takes the cards it shows. The children still found in that container afterwards go to the
    /// action card discard pile. Returns false once a phase or game winner exists.
    /// </summary>
    public bool SynchronizeUI()
    {
        if (firstLoad)
        {
            // The start sound plays on the first sync only.
            gameObject.GetComponent<AudioSource>().Play();
            firstLoad = false;
        }

        player0.SetPlayerActive(GameState.currentPlayerIndex == 0);
        player1.SetPlayerActive(GameState.currentPlayerIndex == 1);
        player2.SetPlayerActive(GameState.currentPlayerIndex == 2);
        player3.SetPlayerActive(GameState.currentPlayerIndex == 3);

        foreach (var card in CardGameObjects.Values)
        {
            card.transform.SetParent(draggedCardContainer, true);
        }

        player0.SynchronizeUI();
        player1.SynchronizeUI();
        player2.SynchronizeUI();
        player3.SynchronizeUI();
        stockPile.SynchronizeUI();
        discardPile.SynchronizeUI();

        var actionCards = new List<CardController2>();
        for (int i = 0; i < draggedCardContainer.transform.childCount; i++)
        {
            Transform child = draggedCardContainer.transform.GetChild(i);
            CardController2 card = child.GetComponent<CardController2>();
            // Children without a CardController2 are skipped.
            if (card == null) continue;
            actionCards.Add(card);
        }

        actionCardDiscardPile.SetCards(actionCards);
        actionCardDiscardPile.LayoutChildren(true);

        FreezeCompletedGroups();

        return !CheckAndHandlePhaseEnd();
    }

    /// <summary>
    /// For each player whose phase is completed, the phase goals freeze their groups. Each group's
    /// Card instances are then written back into the cached card objects, so those objects reflect
    /// the group after freezing. The second goal is handled only when the phase has one.
    /// </summary>
    private void FreezeCompletedGroups()
    {
        foreach (var p in GameState.PlayerStates)
        {
            if (!p.PhaseCompleted) continue;

            p.CurrentPhase.FirstGoal.FreezeGroup(p.FirstGroup);
            SyncCardObjectToCards(p.FirstGroup);

            if (p.CurrentPhase.SecondGoal != null)
            {
                p.CurrentPhase.SecondGoal.FreezeGroup(p.SecondGroup);
                SyncCardObjectToCards(p.SecondGroup);
            }
        }
    }

    private void SyncCardObjectToCards(List<Card> cards)
    {
        foreach (var card in cards)
        {
            GetCardGameObjectForCard(card).Card = card;
        }
    }

    /// <summary>
    /// The snapshot is taken before the card leaves its place and becomes the target player's
    /// action card. Giving an action card always ends the local turn.
    /// </summary>
    public void GiveActionCardToPlayer(int playerIndex, Card card)
    {
        SaveMovePoint();
        GameState.RemoveCard(card);
        GameState.GetPlayerState(playerIndex).ActionCard = card;

        EndLocalPlayerTurn();
    }

    public void TakeCardFromStockForCurrentPlayer()
    {
        // The snapshot is taken before the draw, so an undo returns to the state before the card
        // was drawn.
        SaveMovePoint();
        GameState.TakeCardFromStock();
        SynchronizeUI();
    }



    public void TakeCardFromDisposePileForCurrentPlayer()
    {
        SaveMovePoint();
        GameState.TakeCardFromDisposePile();
        SynchronizeUI();
    }

    /// <summary>
    /// The local player's action card is cleared, and the other players move only if the sync finds
    /// no winner.
    /// </summary>
    public void EndLocalPlayerTurn()
    {
        GameState.GetPlayerState(0).ActionCard = null;

        if (SynchronizeUI())
        {
            MakeAIMoves();
        }
    }

    /// <summary>
    /// A game winner takes precedence over a phase winner, and index 0 means the local player won.
    /// For example, a game winner at index 2 gives the game_winner text plus that player's name,
    /// counts one lost game and plays the lose sound. Every path that reaches the dialog sets OK to
    /// the summary scene and saves the state before the dialog opens.
    /// </summary>
    void ShowPhaseEndsDialog()
    {
        if (_dialogShown)
        {
            return;
        }

        _dialogShown = true;

        UnityAction okAction = LoadMainMenu;
        string message = string.Empty;

        var gameWinner = GameState.GameWinner;
        if (gameWinner != null)
        {
            int gameWinnerIndex = GameState.GetPlayerIndex(gameWinner);
            if (gameWinnerIndex == 0)
            {
                message = I18nText.GetI18nString("you_won_the_game");
                PlayerStatisticsController.IncGamesWon();
                Fireworks.SetActive(true);
                GameWinAudio.SetActive(true);
            }
            else
            {
                message = I18nText.GetI18nString("game_winner") + gameWinner.Name;
                PlayerStatisticsController.IncGamesLost();
                GameLoseAudio.SetActive(true);
            }
            okAction = ShowCurrentGameSummary;
        }
        else
        {
            var phaseWinner = GameState.PhaseWinner;
            if (phaseWinner == null) return;

            int phaseWinnerIndex = GameState.GetPlayerIndex(phaseWinner);
            if (phaseWinnerIndex == 0)
            {
                message = I18nText.GetI18nString("you_won_the_phase");
                PhaseWinAudio.SetActive(true);

            }
            else
            {
                message = I18nText.GetI18nString("phase_winner") + phaseWinner.Name;
				PhaseLoseAudio.SetActive(true);
            }

            okAction = ShowCurrentGameSummary;
        }

        print(message);
        ApplicationState.Instance.SaveState();
        okDialog.ShowDialog(message, I18nText.GetI18nString("ok"), okAction, null, null);
    }

    public void ShowCurrentGameSummary()
    {
        sceneLoader.LoadGameSummaryScene(true);
    }

    /// <summary>
    /// A known id reuses the cached object: its Card is refreshed, its pulsate animation is stopped
    /// and its face is set. An unknown id gets a new object, named after the card and cached under
    /// its id.
    /// </summary>
    public CardController2 GetCardGameObjectForCard(Card card, bool backside = false)
    {
        CardController2 cardController = null;
        if (CardGameObjects.ContainsKey(card.Id))
        {
            cardController = CardGameObjects[card.Id];
            cardController.Card = card;
            cardController.GetComponent<Animator>().SetBool("pulsate", false);
            cardController.ShowBackside = backside;
            return cardController;
        }

        cardController = CreateNewCardObject(card);
        cardController.Card = card;
        cardController.ShowBackside = backside;
        cardController.gameObject.name = card.ToString();
        CardGameObjects[card.Id] = cardController;
        return cardController;
    }

    private CardController2 CreateNewCardObject(Card card)
    {
        var go = (GameObject)GameObject.Instantiate(cardPrefab.gameObject);
        var cc = go.GetComponent<CardController2>();
        // A new card starts at the stock pile's position and size, so it visibly moves out of the
        // stock when a view lays it out.
        stockPile.GetComponent<RectTransform>().PositionAndScaleToMatch(cc.transform);
        return cc;
    }

    public void ShowExitGameDialog()
    {
        okDialog.ShowDialog(I18nText.GetI18nString("exit_game"),
            I18nText.GetI18nString("yes"),
            LoadMainMenu,
            I18nText.GetI18nString("cancel"),
            okDialog.CloseDialog);
    }

    public void LoadMainMenu()
    {
        sceneLoader.LoadMainMenuScene(true);
    }

    public void SaveMovePoint()
    {
        // The snapshot is a deep clone, so later changes to the live state don't reach it.
        moveHistory.Push(GameState.DeepClone());
    }

    /// <summary>
    /// Works only on the local player's turn. It stops every coroutine on this object, including
    /// the AI moves, restores the newest snapshot if there is one, and redraws; with an empty
    /// history it only redraws.
    /// </summary>
    public void UndoLastMove()
    {
        if (GameState.currentPlayerIndex != 0)
        {
            return;
        }

        StopAllCoroutines();

        if (moveHistory.Count > 0)
        {
            ApplicationState.Instance.gameState = moveHistory.Pop();
        }
        SynchronizeUI();
    }
}
