// The start: does the host's part of the engine. It builds the two scenes as the editor held them,
// loads start_menu, takes one typed command a line and prints what the screen shows.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Object = UnityEngine.Object;

/// <summary>
/// Drives the game from text: each call runs a number of engine frames and then writes the active
/// scene as lines, listing canvases with their labels and buttons, rows of cards, cameras and
/// sounds heard.
/// </summary>
public static class Host
{
    /// <summary>
    /// One frame's time step; Run turns seconds into frames with it, so the default 0.25 s is 15
    /// frames and "wait 1.5" is 90.
    /// </summary>
    const float FRAME = 1f / 60f;

    static List<Sprite> shapes;
    static cardBehavior cardPrefab;
    /// <summary>
    /// Maps a button name to its canvas and action. Each scene builder clears and refills it, so
    /// only the loaded scene's buttons can be pressed or shown.
    /// </summary>
    static readonly Dictionary<string, (Canvas canvas, Action press)> buttons = new Dictionary<string, (Canvas, Action)>();

    /// <summary>
    /// The loop ends at end of input, or once Application.Quit has been called during a command's
    /// frames.
    /// </summary>
    public static void Main()
    {
        Console.WriteLine(Start());
        string line;
        while (!Application.hasQuit && (line = Console.ReadLine()) != null)
            Console.WriteLine(Command(line));
    }

    /// <summary>Registers the scenes, loads start_menu and returns the first screen.</summary>
    public static string Start()
    {
        // The assets (blank placeholder sprites, the card prefab) are made before any scene loads,
        // so they stay out of every scene.
        shapes ??= Enumerable.Range(0, 12).Select(i => new Sprite { name = ((char)('A' + i)).ToString() }).ToList();
        // The ??= stops a later Start from building these again. By then a scene is active, and a
        // GameObject made then would join that scene instead of staying an asset.
        cardPrefab ??= CardPrefab();
        SceneManager.scenes["start_menu"] = StartMenu;
        SceneManager.scenes["game"] = Game;
        // Start is called between frames, so the load happens at once and StartMenu builds the
        // scene before the first frame runs.
        SceneManager.LoadScene("start_menu");
        return Run(0.25f, "");
    }

    /// <summary>Carries out one command, runs its frames and returns the screen.</summary>
    public static string Command(string line)
    {
        string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        // argument is null when the line has only one word; said holds a message printed before
        // the screen.
        string command = words.FirstOrDefault() ?? "", argument = words.ElementAtOrDefault(1), said = "";
        // Every command runs 15 frames unless wait is given a number. "wait x" fails the parse and
        // ends as an unknown command.
        float seconds = 0.25f;
        // This matches only for click with the card's id as text. Cards sees only active cards in
        // the scene, so a removed card gives the no-card message.
        cardBehavior card = Cards().FirstOrDefault(c => command == "click" && c.card_id.ToString() == argument);
        // Only the first of the following frames sees the key, since the loop clears pressed keys
        // after each frame.
        if (command == "esc")
            Input.Press(KeyCode.Escape);
        else if (command == "wait" && float.TryParse(argument, NumberStyles.Float, CultureInfo.InvariantCulture, out float wait))
            seconds = wait;
        else if (card != null)
            PlayerLoop.Click(card.gameObject);
        else if (command == "click")
            said = "no card " + argument + " on the table\n";
        else if (!buttons.TryGetValue(command, out var button))
            said = "unknown command: " + line + "\n";
        else if (button.canvas.gameObject.activeInHierarchy)
            button.press();
        else
            said = "the button " + command + " is not on the screen\n";
        return Run(seconds, said);
    }

    public static cardBehavior[] Cards() => Object.FindObjectsOfType<cardBehavior>();

    static string Run(float seconds, string said)
    {
        // Rounds to whole frames, so 0.5 s gives 30. Zero or negative seconds run no frames and
        // only print the screen.
        for (int frame = (int)Math.Round(seconds / FRAME); frame > 0; frame--)
            PlayerLoop.RunFrame(FRAME);
        return said + Screen();
    }

    static string Screen()
    {
        string screen = "scene " + SceneManager.GetActiveScene().name + "\n";
        // Only active canvases appear, so a hidden canvas and its buttons are left out of the
        // text.
        foreach (Canvas canvas in Object.FindObjectsOfType<Canvas>())
        {
            // Only Text objects whose parent is this canvas count as its labels.
            IEnumerable<string> labels = Object.FindObjectsOfType<Text>().Where(t => t.transform.parent == canvas.transform).Select(t => t.text);
            IEnumerable<string> pressable = buttons.Where(b => b.Value.canvas == canvas).Select(b => "[" + b.Key + "]");
            screen += canvas.gameObject.name + " canvas: " + string.Join(" ", labels.Concat(pressable)) + "\n";
        }
        // Cards with exactly the same y form a row. Rows print from the top (y 0 before -3.5), and
        // each row runs left to right.
        foreach (var row in Cards().GroupBy(c => c.transform.position.y).OrderByDescending(r => r.Key))
            screen += string.Join(" ", row.OrderBy(c => c.transform.position.x).Select(c => "[" + c.card_id + " " + Face(c) + "]")) + "\n";
        foreach (Camera camera in Object.FindObjectsOfType<Camera>())
            screen += string.Format(CultureInfo.InvariantCulture, "camera at ({0}, {1}), size {2}\n", camera.transform.position.x, camera.transform.position.y, camera.orthographicSize);
        if (AudioSource.heard.Count > 0)
            screen += "heard: " + string.Join(", ", AudioSource.heard) + "\n";
        // Cleared after every screen, so a screen lists only the sounds played since the one
        // before.
        AudioSource.heard.Clear();
        return screen;
    }

    // The shape's name while the card's shape sprite shows, else ? for a card face down.
    static string Face(cardBehavior card) =>
        Object.FindObjectsOfType<SpriteRenderer>().FirstOrDefault(r => r.transform.parent == card.transform)?.sprite.name ?? "?";

    /// <summary>
    /// Built before any scene exists, so the card and its shape object are assets handed to
    /// game_controller. Instantiate copies component fields, so every clone refers to these same
    /// sprites and clip.
    /// </summary>
    static cardBehavior CardPrefab()
    {
        GameObject card = new GameObject("card", typeof(SpriteRenderer), typeof(AudioSource), typeof(cardBehavior));
        cardBehavior behavior = card.GetComponent<cardBehavior>();
        // The renderer starts with the same sprite object that card_back_image holds.
        behavior.card_back_image = card.GetComponent<SpriteRenderer>().sprite = new Sprite { name = "card back" };
        behavior.card_front_image = new Sprite { name = "card front" };
        behavior.child_sprite_object = new GameObject("shape", typeof(SpriteRenderer));
        behavior.card_flip_audio = new AudioClip { name = "flip" };
        return behavior;
    }

    /// <summary>
    /// An inactive canvas stays out of the screen text, and its buttons answer "not on the screen".
    /// </summary>
    static Canvas NewCanvas(string name, bool showing)
    {
        GameObject canvas = new GameObject(name, typeof(Canvas));
        canvas.SetActive(showing);
        return canvas.GetComponent<Canvas>();
    }

    static void StartMenu()
    {
        // Clear drops the game scene's again and menu buttons, whose objects the load has removed.
        buttons.Clear();
        Canvas main = NewCanvas("main", true);
        Canvas help = NewCanvas("help", false);
        GameObject label = new GameObject("card_label", typeof(Text));
        // Parented to main so Screen prints its text on the main canvas line and hides it with
        // main.
        label.transform.parent = main.transform;
        UIState state = new GameObject("UIState", typeof(UIState)).GetComponent<UIState>();
        state.card_label = label.GetComponent<Text>();
        state.mainCanvas = main;
        state.helpCanvas = help;
        PlayButton play = new GameObject("play", typeof(PlayButton)).GetComponent<PlayButton>();
        // Under main, so it is inactive whenever main is.
        play.transform.parent = main.transform;
        buttons["less"] = (main, state.decreaseDifficulty);
        buttons["more"] = (main, state.increaseDifficulty);
        buttons["help"] = (main, state.clickHelp);
        buttons["play"] = (main, () => play.onClickPlayButton("game"));
        // back belongs to help, so it can be pressed only while help shows.
        buttons["back"] = (help, state.clickHelpBack);
    }

    static void Game()
    {
        buttons.Clear();
        Camera camera = new GameObject("Main Camera", typeof(Camera)).GetComponent<Camera>();
        // Starts at the origin; the screen written after the frames shows where it ends up.
        camera.transform.position = new Vector3(0f, 0f, -10f);
        Canvas victory = NewCanvas("victory", false);
        game_controller controller = new GameObject("game_controller", typeof(game_controller), typeof(AudioSource)).GetComponent<game_controller>();
        // The same twelve sprites are handed over on every load of the game.
        controller.cardImages = shapes;
        controller.cardPrefab = cardPrefab;
        controller.myCamera = camera;
        controller.victoryCanvas = victory;
        controller.cardMatchAudio = new AudioClip { name = "match" };
        controller.victoryFanfareAudio = new AudioClip { name = "fanfare" };
        // Both belong to the victory canvas, so they can be pressed only once it is showing.
        buttons["again"] = (victory, controller.playAgainClick);
        buttons["menu"] = (victory, () => controller.goBackClick("start_menu"));
    }
}
