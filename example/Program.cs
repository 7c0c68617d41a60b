// The start: does the engine's part for the table screen, and no more, so that a person can play
// from a terminal. It sets the table up, runs the engine's frames, and turns each command line
// into what a player or the engine would do.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Phase10;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public static class Program
{
    /// <summary>
    /// Printed for an unknown command and after every input error that Main catches.
    /// </summary>
    private const string USAGE = @"Commands:
  show                              the screen: active objects, texts, cards and dialogs
  wait SECONDS                      let the engine's clock run on
  click NAME                        click an object (a path such as Player1/FirstGoal also works)
  drag CARD TARGET                  drag the card with that id onto an object or onto another card
  key escape                        press Escape
  new PLAYERS [random] [DIFFICULTY] a new game, then the table anew
  continue                          the saved game, then the table anew
  next                              the next round, saved, then the table anew";

    /// <summary>
    /// Indexed by the card's color number: 0 is none, and 1 to 5 follow cardColor1 to cardColor5 as
    /// TableScene.SetUp sets them, so color 4 prints as blue.
    /// </summary>
    private static readonly string[] COLOR_NAMES = { "none", "red", "yellow", "green", "blue", "black" };
    /// <summary>
    /// OpenTable replaces this table; show, Find and FindCard always search from it.
    /// </summary>
    private static GameController2 table;

    /// <summary>
    /// Each non-blank line is echoed after &gt; so the output reads as a transcript. Only the three
    /// caught exception kinds print a message and the usage and let the loop go on; any other
    /// exception ends the program.
    /// </summary>
    public static void Main()
    {
        // No byte order mark is written, and the accented and Cyrillic texts of I18nText come out
        // as UTF-8.
        Console.OutputEncoding = new System.Text.UTF8Encoding(false);
        OpenTable();
        string line;
        while ((line = Console.ReadLine()) != null)
        {
            string[] words = line.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 0)
            {
                continue;
            }
            Console.WriteLine("> " + line);
            try
            {
                Run(words);
            }
            catch (Exception e) when (e is IndexOutOfRangeException || e is FormatException || e is ArgumentException)
            {
                Console.WriteLine(e.Message);
                Console.WriteLine(USAGE);
            }
        }
    }

    private static void Run(string[] words)
    {
        switch (words[0])
        {
            case "show":
                Show(table.transform, "");
                break;
            case "wait":
                // Invariant culture, so 0.5 parses the same under every locale.
                EngineLoop.Run(float.Parse(words[1], CultureInfo.InvariantCulture));
                break;
            case "click":
                Click(Find(words[1]));
                break;
            case "drag":
                Drag(FindCard(words[1]), Find(words[2]));
                break;
            // The guard reads words[1], so a bare key throws and is caught in Main, and any key
            // but escape falls through to the usage.
            case "key" when words[1] == "escape":
                EngineLoop.PressKey(KeyCode.Escape);
                EngineLoop.Step();
                break;
            case "new":
                float difficulty;
                // Difficulty is the last word only when there are more than two words. Thus new 3
                // random 0.5 gives 0.5 and new 3 random gives 0, while new 3 parses 3 but has only
                // two words, so it also gives 0.
                ApplicationState.Instance.StartNewGame(new GameSettings
                {
                    Players = int.Parse(words[1]),
                    RandomPhases = words.Contains("random"),
                    Difficulty = float.TryParse(words.Last(), NumberStyles.Float, CultureInfo.InvariantCulture, out difficulty) && words.Length > 2 ? difficulty : 0
                });
                OpenTable();
                break;
            case "continue":
                ApplicationState.Instance.LoadState();
                OpenTable();
                break;
            case "next":
                // The round is advanced before saving, so the saved game is already the next
                // round.
                ApplicationState.Instance.gameState.StartNexRound();
                ApplicationState.Instance.SaveState();
                OpenTable();
                break;
            default:
                Console.WriteLine(USAGE);
                break;
        }
    }

    /// <summary>
    /// The table anew, as when its scene is loaded: Awake runs as the objects are made, Start on
    /// the first frame.
    /// </summary>
    private static void OpenTable()
    {
        if (table != null)
        {
            UnityEngine.Object.Destroy(table.gameObject);
        }
        table = TableScene.SetUp();
        EngineLoop.Step();
    }

    /// <summary>
    /// Prints depth first, indenting two spaces per level, and skips an inactive object with its
    /// whole subtree. A card is one line and its children are not listed. An object whose Animator
    /// has hidden set gets its own line but nothing below it.
    /// </summary>
    private static void Show(Transform transform, string indent)
    {
        if (!transform.gameObject.activeSelf)
        {
            return;
        }
        string shown = transform.name;
        CardController2 card = transform.GetComponent<CardController2>();
        if (card != null)
        {
            shown = card.Card == null || card.ShowBackside ? "card (back)"
                : string.Format("card {0}: {1} {2}", card.Card.Id, card.Card.StringValue, COLOR_NAMES[card.Card.color]);
        }
        Text text = transform.GetComponent<Text>();
        if (text != null && text.text != "")
        {
            shown += " \"" + text.text + "\"";
        }
        Animator animator = transform.GetComponent<Animator>();
        bool hidden = Hidden(transform);
        if (animator != null)
        {
            shown += hidden ? " (hidden)" : "";
            shown += animator.GetBool("pulsate") ? " (pulsating)" : "";
            shown += animator.GetBool("on") ? " (on turn)" : "";
        }
        Console.WriteLine(indent + shown);
        if (card == null && !hidden)
        {
            foreach (Transform child in transform)
            {
                Show(child, indent + "  ");
            }
        }
    }

    /// <summary>
    /// A dialog whose Animator has "hidden" set: what is below it does not show.
    /// </summary>
    private static bool Hidden(Transform transform)
    {
        Animator animator = transform.GetComponent<Animator>();
        return animator != null && animator.GetBool("hidden");
    }

    /// <summary>
    /// The first object of that name that shows, depth first; a path's parts are looked for in turn.
    /// </summary>
    private static GameObject Find(string path)
    {
        // A path that parses as an integer is taken as a card id, so an object named only with
        // digits cannot be found by name.
        int id;
        if (int.TryParse(path, out id))
        {
            return FindCard(path).gameObject;
        }
        Transform found = table.transform;
        // Each part is searched anywhere below the last match, not only among its direct children.
        foreach (string name in path.Split('/'))
        {
            found = FindBelow(found, name);
            if (found == null)
            {
                throw new ArgumentException("Nothing named " + path + " shows.");
            }
        }
        return found.gameObject;
    }

    /// <summary>
    /// The first match in child order wins. Nothing inside a hidden object is searched, but a
    /// hidden object can still match its own name from its parent.
    /// </summary>
    private static Transform FindBelow(Transform parent, string name)
    {
        if (Hidden(parent))
        {
            return null;
        }
        foreach (Transform child in parent)
        {
            if (!child.gameObject.activeSelf)
            {
                continue;
            }
            Transform found = child.name == name ? child : FindBelow(child, name);
            if (found != null)
            {
                return found;
            }
        }
        return null;
    }

    private static CardController2 FindCard(string id)
    {
        // Ids are compared as text, so 07 does not find card 7.
        CardController2 card = Cards(table.transform).FirstOrDefault(c => c.Card != null && c.Card.Id.ToString() == id);
        if (card == null)
        {
            throw new ArgumentException("No card " + id + " shows.");
        }
        return card;
    }

    /// <summary>
    /// Yields lazily, parents first, and unlike Show it also looks inside cards. A hidden object
    /// can itself be yielded, but nothing below it is.
    /// </summary>
    private static IEnumerable<CardController2> Cards(Transform parent)
    {
        if (Hidden(parent))
        {
            yield break;
        }
        foreach (Transform child in parent)
        {
            if (child.gameObject.activeSelf)
            {
                CardController2 card = child.GetComponent<CardController2>();
                if (card != null)
                {
                    yield return card;
                }
                foreach (CardController2 below in Cards(child))
                {
                    yield return below;
                }
            }
        }
    }

    private static void Click(GameObject target)
    {
        // A Button wins over a click handler; an object with neither gets no click, yet a frame
        // still runs.
        Button button = target.GetComponent<Button>();
        if (button != null)
        {
            button.onClick.Invoke();
        }
        else if (target.GetComponent<IPointerClickHandler>() != null)
        {
            target.GetComponent<IPointerClickHandler>().OnPointerClick(new PointerEventData { position = target.transform.position, pointerEnter = target });
        }
        EngineLoop.Step();
    }

    private static void Drag(CardController2 card, GameObject target)
    {
        // There are no moves in between: the drag begins at the card's position, and both later
        // events carry the target's position and pointerEnter.
        card.OnBeginDrag(new PointerEventData { position = card.transform.position, pointerEnter = card.gameObject });
        PointerEventData over = new PointerEventData { position = target.transform.position, pointerEnter = target };
        card.OnDrag(over);
        card.OnEndDrag(over);
        EngineLoop.Step();
    }
}
