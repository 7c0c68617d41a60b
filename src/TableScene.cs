/*
 * Builds the whole table hierarchy in code in one call. The game controller sits on a root Table
 * object, and under it are an inactive card prefab, the stock, discard and action-card piles, four
 * player seats with hands, goal piles and labels, and the dialogs and buttons. Every object goes
 * through Create, which gives it a RectTransform, a parent, a world position and a size. Each
 * controller field is filled right after its object exists, and nothing here runs game logic.
 */
using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

/// <summary>
/// Sets the table screen up as its scene would: it creates the objects with their components and
/// joins them as the controllers' fields need. The engine then runs Start one frame later.
/// </summary>
public static class TableScene
{
    /// <summary>
    /// A sprite of 100 by 150 pixels at 100 pixels per unit comes out at 1 by 1.5 units, the same
    /// as this size.
    /// </summary>
    private static readonly Vector2 CARD_SIZE = new Vector2(1, 1.5f);
    /// <summary>
    /// There is one seat per player index: 0 bottom, 1 left, 2 top and 3 right, so no more than
    /// four players can be placed.
    /// </summary>
    private static readonly Vector3[] SEATS = { new Vector3(0, -3.5f), new Vector3(-6.5f, 0), new Vector3(0, 3.5f), new Vector3(6.5f, 0) };

    public static GameController2 SetUp()
    {
        GameObject table = new GameObject("Table", typeof(AudioSource));
        GameController2 gameController = table.AddComponent<GameController2>();
        // The order matters: colors 1 to 5 are red, yellow, green, blue and black, and Program's
        // COLOR_NAMES repeats that order.
        gameController.cardColor1 = Color.red;
        gameController.cardColor2 = Color.yellow;
        gameController.cardColor3 = Color.green;
        gameController.cardColor4 = Color.blue;
        gameController.cardColor5 = Color.black;

        GameObject prefabs = Create(table, "Prefabs", Vector3.zero, Vector2.zero);
        // The prefab card sits under this inactive object. Program's show, click and card lookup
        // skip inactive subtrees, so they never see it.
        prefabs.SetActive(false);
        GameObject card = Create(prefabs, "Card", Vector3.zero, CARD_SIZE, typeof(SpriteRenderer), typeof(Animator), typeof(CardController2));
        card.GetComponent<SpriteRenderer>().sprite = Sprite.Create(new Texture2D(100, 150), new Rect(0, 0, 100, 150), new Vector2(0.5f, 0.5f), 100);
        gameController.cardPrefab = card.GetComponent<CardController2>();
        gameController.cardPrefab.valueLabel = Create(card, "Value", Vector3.zero, CARD_SIZE, typeof(Text)).GetComponent<Text>();

        GameObject stock = Create(table, "StockPile", new Vector3(-0.8f, 0), CARD_SIZE, typeof(Animator), typeof(StockPileController2));
        gameController.stockPile = stock.GetComponent<StockPileController2>();
        // Instantiate copies the active flag, and the prefab card itself is active, so this clone
        // shows once it is under the stock while the prefab stays out of sight.
        gameController.stockPile.topCard = ((GameObject)UnityEngine.Object.Instantiate(card)).GetComponent<CardController2>();
        gameController.stockPile.topCard.transform.SetParent(stock.transform);
        stock.GetComponent<RectTransform>().PositionAndScaleToMatch(gameController.stockPile.topCard.transform);

        GameObject discard = Create(table, "DiscardPile", new Vector3(0.8f, 0), CARD_SIZE, typeof(StapleLayout), typeof(DiscardPileController2));
        gameController.discardPile = discard.GetComponent<DiscardPileController2>();
        gameController.discardPile.cardContainer = discard.GetComponent<StapleLayout>();
        gameController.actionCardDiscardPile = Create(table, "ActionCardDiscardPile", new Vector3(2.4f, 0), CARD_SIZE, typeof(StapleLayout)).GetComponent<StapleLayout>();

        // All four seats are built whatever player count the game has.
        gameController.player0 = CreatePlayer(table, gameController, 0);
        gameController.player1 = CreatePlayer(table, gameController, 1);
        gameController.player2 = CreatePlayer(table, gameController, 2);
        gameController.player3 = CreatePlayer(table, gameController, 3);

        GameObject dialog = Create(table, "OkDialog", Vector3.zero, new Vector2(6, 3), typeof(Animator), typeof(OkDialogControlller));
        // The dialog starts hidden. Program reads this flag, so nothing inside the dialog can be
        // found or clicked until the flag is cleared.
        dialog.GetComponent<Animator>().SetBool("hidden", true);
        gameController.okDialog = dialog.GetComponent<OkDialogControlller>();
        gameController.okDialog.textField = Create(dialog, "Text", new Vector3(0, 0.5f), new Vector2(6, 1), typeof(Text)).GetComponent<Text>();
        // Passing null adds no listener here.
        gameController.okDialog.btOk = CreateButton(dialog, "OkButton", new Vector3(-1.5f, -1), null);
        gameController.okDialog.btCancel = CreateButton(dialog, "CancelButton", new Vector3(1.5f, -1), null);

        // These objects are inactive from the start, so show and Find skip them.
        gameController.Fireworks = CreateInactive(table, "Fireworks");
        gameController.GameLoseAudio = CreateInactive(table, "GameLoseAudio");
        gameController.PhaseLoseAudio = CreateInactive(table, "PhaseLoseAudio");
        gameController.PhaseWinAudio = CreateInactive(table, "PhaseWinAudio");
        gameController.GameWinAudio = CreateInactive(table, "GameWinAudio");
        gameController.GameStartAudio = CreateInactive(table, "GameStartAudio");
        gameController.draggedCardContainer = Create(table, "DraggedCards", Vector3.zero, Vector2.zero).transform;
        gameController.sceneLoader = Create(table, "SceneLoader", Vector3.zero, Vector2.zero, typeof(SceneLoader)).GetComponent<SceneLoader>();
        // Wired straight to the game controller; as a UnityAction, UndoLastMove must take no
        // arguments and return nothing.
        CreateButton(table, "UndoButton", new Vector3(7, -4.2f), gameController.UndoLastMove);
        return gameController;
    }

    /// <summary>
    /// Player 0 differs from the rest: it is the only one with face-up hand cards, a hand 8 wide
    /// rather than 3, and a phase-complete dialog. Labels sit relative to the seat, so player 1 at
    /// (-6.5, 0) gets its name at (-9, 0.3).
    /// </summary>
    private static PlayerController2 CreatePlayer(GameObject table, GameController2 gameController, int index)
    {
        Vector3 seat = SEATS[index];
        GameObject playerObject = Create(table, "Player" + index, seat, new Vector2(4, 3), typeof(Animator), typeof(PlayerController2));
        PlayerController2 player = playerObject.GetComponent<PlayerController2>();
        player.gameController = gameController;
        player.playerIndex = index;
        player.showHandCardsBackside = index != 0;
        player.labelPlayerName = Create(playerObject, "Name", seat + new Vector3(-2.5f, 0.3f), new Vector2(2, 0.4f), typeof(Text)).GetComponent<Text>();
        player.labelPhaseName = Create(playerObject, "Phase", seat + new Vector3(-2.5f, -0.3f), new Vector2(2, 0.4f), typeof(Text)).GetComponent<Text>();

        GameObject hand = Create(playerObject, "Hand", seat, new Vector2(index == 0 ? 8 : 3, CARD_SIZE.y), typeof(HorizontalCardLayout2), typeof(HandCardPileController2));
        player.handCards = hand.GetComponent<HandCardPileController2>();
        player.handCards.playerController = player;
        player.handCards.cardContainer = hand.GetComponent<HorizontalCardLayout2>();
        player.handCards.playersHandcards = index == 0;

        // The goal piles sit halfway between the seat and the centre, 1.6 to either side. For
        // player 0, seat (0, -3.5) gives (-1.6, -1.75) and (1.6, -1.75).
        player.firstGoal = CreateGoalPile(playerObject, player, "FirstGoal", seat * 0.5f - new Vector3(1.6f, 0));
        player.secondGoal = CreateGoalPile(playerObject, player, "SecondGoal", seat * 0.5f + new Vector3(1.6f, 0));
        player.actionCardPanel = Create(playerObject, "ActionCard", seat + new Vector3(2.5f, 0), CARD_SIZE, typeof(StapleLayout)).GetComponent<StapleLayout>();
        player.phaseCompletedInidicator = Create(playerObject, "PhaseCompleted", seat + new Vector3(-2.5f, 0.8f), new Vector2(0.5f, 0.5f));
        if (index == 0)
        {
            // The dialog sits at a fixed spot rather than relative to the seat, which suits only
            // player 0; it too starts hidden.
            GameObject dialog = Create(playerObject, "PhaseCompleteDialog", new Vector3(0, -1.2f), new Vector2(3, 1), typeof(Animator));
            dialog.GetComponent<Animator>().SetBool("hidden", true);
            CreateButton(dialog, "ConfirmButton", new Vector3(0, -1.2f), player.PhaseCompleteConfirmed);
            player.phaseCompleteDialog = dialog.GetComponent<RectTransform>();
        }
        return player;
    }

    private static GoalPileController2 CreateGoalPile(GameObject playerObject, PlayerController2 player, string name, Vector3 position)
    {
        GameObject pile = Create(playerObject, name, position, new Vector2(3, 1.2f), typeof(HorizontalCardLayout2), typeof(GoalPileController2));
        GoalPileController2 goal = pile.GetComponent<GoalPileController2>();
        goal.playerController = player;
        goal.cardContainer = pile.GetComponent<HorizontalCardLayout2>();
        // The label is a sibling of the pile under the player, 0.8 above it, and its name adds
        // Label to the pile's name. A path like Player1/FirstGoal therefore reaches the pile
        // itself.
        goal.labelGoal = Create(playerObject, name + "Label", position + new Vector3(0, 0.8f), new Vector2(3, 0.4f), typeof(Text)).GetComponent<Text>();
        return goal;
    }

    private static Button CreateButton(GameObject parent, string name, Vector3 position, UnityAction onClick)
    {
        Button button = Create(parent, name, position, new Vector2(1.5f, 0.5f), typeof(Button)).GetComponent<Button>();
        // The label child gets a Text component but no string here.
        Create(button.gameObject, "Label", position, new Vector2(1.5f, 0.5f), typeof(Text));
        if (onClick != null)
        {
            button.onClick.AddListener(onClick);
        }
        return button;
    }

    private static GameObject CreateInactive(GameObject parent, string name)
    {
        GameObject created = Create(parent, name, Vector3.zero, Vector2.zero);
        created.SetActive(false);
        return created;
    }

    /// <summary>
    /// RectTransform always leads the type list, so GameObject makes it the transform and
    /// GetComponent&lt;RectTransform&gt; below finds it even when no other types are given.
    /// </summary>
    private static GameObject Create(GameObject parent, string name, Vector3 position, Vector2 size, params Type[] components)
    {
        Type[] types = new Type[components.Length + 1];
        types[0] = typeof(RectTransform);
        components.CopyTo(types, 1);
        GameObject created = new GameObject(name, types);
        created.transform.SetParent(parent.transform);
        created.transform.position = position;
        created.GetComponent<RectTransform>().sizeDelta = size;
        return created;
    }
}
