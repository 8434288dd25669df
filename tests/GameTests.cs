// The menu and the game, played through the host's scenes and the stand-in's frame loop. UIState's
// count and the scene are static, so the tests stay in this one class and run one at a time.
using System.Diagnostics;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

/// <summary>
/// Each test begins with Host.Start, which reloads start_menu and drops the previous scene. It then
/// plays through commands typed the way a user would.
/// </summary>
public class GameTests
{
    /// <summary>
    /// Runs the commands in order and keeps only the last screen; with no commands it returns "".
    /// </summary>
    static string Do(params string[] commands) => commands.Aggregate("", (screen, command) => Host.Command(command));

    static string Run(params string[] commands)
    {
        Host.Start();
        return Do(commands);
    }

    /// <summary>
    /// Four "less" reach 8 from any count between 8 and 24, and each "more" then adds 4. So
    /// Count(16) is four less and two more.
    /// </summary>
    static string[] Count(int cards) => [.. Enumerable.Repeat("less", 4), .. Enumerable.Repeat("more", (cards - 8) / 4)];

    /// <summary>
    /// Single throws if no card, or more than one card, has this id.
    /// </summary>
    static cardBehavior Card(int id) => Host.Cards().Single(c => c.card_id == id);

    /// <summary>
    /// The text Screen writes for this card when it is face up.
    /// </summary>
    static string Up(int id) => $"[{id} {Card(id).shape_image.name}]";

    // Two cards of one shape and a card of another.
    static (int, int, int) Pick()
    {
        cardBehavior a = Host.Cards()[0];
        // Relies on every shape being dealt exactly twice.
        return (a.card_id, Host.Cards().First(c => c != a && c.shape_image == a.shape_image).card_id, Host.Cards().First(c => c.shape_image != a.shape_image).card_id);
    }

    static string Win()
    {
        string screen = null;
        // ToList fixes the pairs before the clicks remove cards. The 1.5 s wait lets each pair
        // vanish before the next is clicked.
        foreach (int[] pair in Host.Cards().GroupBy(c => c.shape_image).Select(g => g.Select(c => c.card_id).ToArray()).ToList())
            screen = Do("click " + pair[0], "click " + pair[1], "wait 1.5");
        // null when no cards are on the table.
        return screen;
    }

    [Fact]
    public void TheProgramOpensOnTheMenuAndEscapeQuits()
    {
        using Process host = Process.Start(new ProcessStartInfo("dotnet", [typeof(Host).Assembly.Location]) { RedirectStandardInput = true, RedirectStandardOutput = true });
        // esc on the menu should end the program's read loop.
        host.StandardInput.WriteLine("esc");
        // Killing the process on timeout keeps a hung program from outliving the test.
        bool ended = host.WaitForExit(20000);
        if (!ended)
            host.Kill();
        Assert.True(ended);
        string output = host.StandardOutput.ReadToEnd();
        // The blank line comes from WriteLine after a screen that already ends in a newline. A
        // fresh process starts at 16 cards.
        Assert.StartsWith("scene start_menu\nmain canvas: 16 Cards [less] [more] [help] [play]\n\n", output);
        Assert.DoesNotContain("help canvas", output);
    }

    [Fact]
    public void TheCountStepsFrom8To24AndStaysThere()
    {
        Run(Count(8));
        Assert.Contains("main canvas: 8 Cards", Host.Command("less"));
        // The fifth more leaves the count at 24.
        foreach (int cards in new[] { 12, 16, 20, 24, 24 })
            Assert.Contains($"main canvas: {cards} Cards", Host.Command("more"));
    }

    [Fact]
    public void HelpAndBackSwapTheCanvases()
    {
        string help = Run("help");
        Assert.Contains("help canvas: [back]", help);
        Assert.DoesNotContain("main canvas", help);
        string back = Host.Command("back");
        Assert.Contains("main canvas", back);
        Assert.DoesNotContain("help canvas", back);
    }

    /// <summary>
    /// Cards lie 2.5 apart in x and 3.5 apart in y, row by row. Every case has four rows, so the y
    /// centre is -5.25. The x centre is half of (columns - 1) * 2.5, so 3 columns give 2.5.
    /// </summary>
    [Theory]
    [InlineData(8, 2, "1.25")]
    [InlineData(12, 3, "2.5")]
    [InlineData(16, 4, "3.75")]
    public void PlayDealsTheChosenCountFaceDown(int cards, int columns, string centre)
    {
        string screen = Run([.. Count(cards), "play"]);
        Assert.StartsWith("scene game", screen);
        // Counts the face-down cards.
        Assert.Equal(cards, Regex.Matches(screen, @"\[\d+ \?\]").Count);
        Assert.All(Host.Cards().GroupBy(c => c.shape_image), shape => Assert.Equal(2, shape.Count()));
        Assert.All(Host.Cards(), c => Assert.Equal(new Vector2(2.5f * (c.card_id % columns), -3.5f * (c.card_id / columns)), (Vector2)c.transform.position));
        Assert.Contains($"camera at ({centre}, -5.25), size 8.75", screen);
    }

    [Fact]
    public void AMatchedPairVanishesWithTheMatchSound()
    {
        Run([.. Count(8), "play"]);
        var (a, b, _) = Pick();
        string first = Host.Command("click " + a);
        Assert.Contains(Up(a), first);
        Assert.Contains("heard: flip", first);
        Assert.Contains(Up(b), Host.Command("click " + b));
        string gone = Host.Command("wait 1.5");
        Assert.Contains("heard: match", gone);
        Assert.DoesNotContain($"[{a} ", gone);
        Assert.DoesNotContain($"[{b} ", gone);
        // The 8 cards dealt, less the matched pair.
        Assert.Equal(6, Host.Cards().Length);
    }

    [Fact]
    public void AMissedPairTurnsBackAfterItsWaitAndAThirdCardStaysDown()
    {
        Run([.. Count(8), "play"]);
        var (a, b, c) = Pick();
        Host.Command("click " + a);
        Host.Command("click " + c);
        // A third card clicked while two are up is refused.
        string third = Host.Command("click " + b);
        Assert.Contains($"[{b} ?]", third);
        // 0.5 s in, the missed pair still shows; by 1.5 s in total it has turned back.
        string waiting = Host.Command("wait 0.5");
        Assert.Contains(Up(a), waiting);
        Assert.Contains(Up(c), waiting);
        string back = Host.Command("wait 1");
        Assert.Contains($"[{a} ?]", back);
        Assert.Contains($"[{c} ?]", back);
        Assert.Contains(Up(a), Host.Command("click " + a));
    }

    [Fact]
    public void ClicksDuringAFlipOnTheSameCardOrOnAVanishingCardChangeNothing()
    {
        Run([.. Count(8), "play"]);
        var (a, b, c) = Pick();
        // Clicked outside any frame, so the next command's click on c comes while a is still
        // turning over.
        PlayerLoop.Click(Card(a).gameObject);
        string flipping = Host.Command("click " + c);
        Assert.Contains(Up(a), flipping);
        Assert.Contains($"[{c} ?]", flipping);
        Assert.Contains(Up(a), Host.Command("click " + a));
        Host.Command("click " + b);
        // Clicking a during the wait before the matched pair vanishes makes no flip.
        Host.Command("wait 0.6");
        string gone = Do("click " + a, "wait 1");
        Assert.DoesNotContain($"[{a} ", gone);
        Assert.DoesNotContain("flip", gone);
    }

    [Fact]
    public void WinningShowsVictoryAndAgainDealsAfresh()
    {
        Run([.. Count(8), "play"]);
        // An immediate redeal must still give 8 cards.
        Object.FindObjectsOfType<game_controller>()[0].playAgainClick();
        Assert.Equal(8, Host.Cards().Length);
        string won = Win();
        Assert.Contains("victory canvas: [again] [menu]", won);
        Assert.Contains("fanfare", won);
        // again hides the victory canvas and deals 8 cards face down.
        string again = Host.Command("again");
        Assert.DoesNotContain("victory", again);
        Assert.Equal(8, Regex.Matches(again, @"\[\d+ \?\]").Count);
        Assert.Contains("victory canvas", Win());
    }

    [Fact]
    public void EscapeAndTheMenuButtonGoBackToTheChosenCount()
    {
        // esc from the game returns to the menu and keeps the count at 12.
        Assert.StartsWith("scene start_menu\nmain canvas: 12 Cards", Run([.. Count(12), "play", "esc"]));
        Host.Command("play");
        Win();
        // The menu button after a win keeps the count in the same way.
        Assert.StartsWith("scene start_menu\nmain canvas: 12 Cards", Host.Command("menu"));
    }
}
