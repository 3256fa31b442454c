/*
 * Exercises the dice game through the stub player under xUnit, with each test driving it the way a
 * user would. The constructor runs before every test and captures console output in a
 * StringWriter. Helpers pick controls out of Player.Drawn, tap their centres and run an extra
 * frame so the result is drawn. Count searches the captured log for ad requests and sounds.
 * Parallel runs are switched off because the scene list, PlayerPrefs, Time.timeScale and
 * Console.Out are static and shared by every test.
 */
using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Each test loads the player's scene on a 480 x 800 screen with a PlayerPrefs file of its own, then
/// drives it with frames, taps and keys as the start command does.
/// </summary>
public class GameTests : IDisposable
{
    /// <summary>
    /// A GUID name in the temp folder means each test starts with no saved settings, and Dispose
    /// deletes the file afterwards.
    /// </summary>
    readonly string prefs = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".txt");
    readonly StringWriter log = new StringWriter();

    public GameTests()
    {
        // Redirecting before Load means the log also holds what startup writes, such as ad
        // requests and DiceHit sounds, so Count sees them.
        Console.SetOut(log);
        Player.Load(480, 800, prefs);
        Player.Frame();
    }

    public void Dispose()
    {
        File.Delete(prefs);
    }

    static Dice[] Dice
    {
        // Only active objects tagged Dice are listed; GetComponent gives null for one whose Dice
        // script was destroyed.
        get { return GameObject.FindGameObjectsWithTag("Dice").Select(g => g.GetComponent<Dice>()).ToArray(); }
    }

    static GUIControl Gui
    {
        get { return GameObject.Find("GUIControl").GetComponent<GUIControl>(); }
    }

    static string Summary
    {
        // Settle treats "--" as a total not yet known and parses anything else as the sum.
        get { return Player.Drawn.Last(d => d.Style.StartsWith("summary")).Text; }
    }

    static Drawing Find(string kind, string text = null, string style = null)
    {
        // Last picks the drawing from the latest frame and throws when nothing matches, so a bare
        // Find call already asserts that the control was drawn.
        return Player.Drawn.Last(d => d.Kind == kind && (text == null || d.Text == text) && (style == null || d.Style == style));
    }

    /// <summary>
    /// Taps the control (at that fraction of its width) and runs one more frame to draw the result.
    /// </summary>
    static void Tap(Drawing d, float across = 0.5f)
    {
        // With across = 0.75 on a control at x = 100 and 200 wide, the tap lands at x = 250,
        // halfway down it.
        Player.Frame(new Vector2(d.Rect.x + d.Rect.width * across, d.Rect.y + d.Rect.height / 2));
        Player.Frame();
    }

    static void Escape()
    {
        // No tap, only the Escape key released in this frame.
        Player.Frame(null, KeyCode.Escape);
        Player.Frame();
    }

    /// <summary>
    /// Taps the roll area. Dices sees the dice moving one frame after they do.
    /// </summary>
    static void Roll()
    {
        // The roll area is the button drawn with empty text and empty style.
        Tap(Find("Button", "", ""));
        Player.Frame();
    }

    static int Settle()
    {
        // After 500 frames still showing "--", int.Parse throws FormatException and the test
        // fails.
        for (int i = 0; i < 500 && Summary == "--"; i++)
        {
            Player.Frame();
        }
        return int.Parse(Summary);
    }

    int Count(string text)
    {
        // The text is read as a regular expression, not as a literal string.
        return Regex.Matches(log.ToString(), text).Count;
    }

    [Fact]
    public void RollShowsTheSumOfTheFaces()
    {
        int first = Settle();
        Assert.Equal(Dice.Sum(d => d.value), first);
        Roll();
        Assert.Equal("--", Summary);
        Assert.Equal(2, Count("interstitial"));
        int total = Settle();
        Assert.Equal(2, Dice.Length);
        Assert.All(Dice, d => Assert.InRange(d.value, 1, 6));
        Assert.Equal(Dice.Sum(d => d.value), total);
    }

    [Fact]
    public void CalculateReadsFlatFacesAndAnUnreadableDieVoidsTheTotal()
    {
        Settle();
        Dice die = Dice[0];
        // Yaw stays at 37 so that a turn about the vertical must not change the face read, e.g.
        // (0, 0) reads 5 and (0, 270) reads 6.
        foreach ((float x, float z, int face) in new[] { (0f, 90f, 1), (180f, 0f, 2), (90f, 0f, 3), (-90f, 0f, 4), (0f, 0f, 5), (0f, 270f, 6) })
        {
            die.transform.rotation = Quaternion.Euler(x, 37, z);
            Assert.Equal(face, die.Calculate());
        }
        // A 30 and 45 degree tilt leaves the die on no flat face; clearing calculated makes the
        // next frame count again and give -1 for both die and total.
        die.transform.rotation = Quaternion.Euler(30, 0, 45);
        Dices dices = GameObject.Find("Dices").GetComponent<Dices>();
        dices.calculated = false;
        Player.Frame();
        Assert.Equal(-1, dices.totalValue);
        Assert.Equal(-1, die.value);
        Assert.Equal(1, die.GetComponent<Rigidbody>().mass);
        Assert.Equal("--", Summary);
        // Settling again gives the die a readable face.
        Settle();
        Assert.InRange(die.value, 1, 6);
    }

    [Fact]
    public void DiceInfoShowsTheFacesLowestFirstAndTheTotal()
    {
        int total = Settle();
        Tap(Find("Button", style: "DiceInfoBtn"));
        Assert.Equal(0, Time.timeScale);
        int[] tiles = Player.Drawn.Where(d => d.Kind == "Texture").Select(d => int.Parse(d.Text)).ToArray();
        // The tiles must come out in ascending order and add up to the shown total.
        Assert.Equal(tiles.OrderBy(v => v), tiles);
        Assert.Equal(total, tiles.Sum());
        Find("Label", "Total: " + total);
        // Tapping at 0.3 of the window width closes it; time runs again and the settings button is
        // drawn.
        Tap(Find("Window"), 0.3f);
        Assert.Equal(1, Time.timeScale);
        Find("Button", style: "SettingsBtn");
    }

    [Fact]
    public void DiceInfoSortsPositiveValuesLeavesZerosAndTotalsOnlyFaces()
    {
        Settle();
        // Positive values 5, 3, 9 and 1 are sorted into the non-zero slots while the zeros stay
        // put. The dialog later draws only 1, 3 and 5, and the label says Total: 9.
        GameObject.Find("GUIControl").BroadcastMessage("OnDiceInfoReady", new[] { 5, 0, 3, 0, 9, 1, 0, 0, 0, 0, 0, 0 }, SendMessageOptions.DontRequireReceiver);
        Assert.Equal(new[] { 1, 0, 3, 0, 5, 9, 0, 0, 0, 0, 0, 0 }, Gui.diceValues);
        Player.Frame();
        Tap(Find("Button", style: "DiceInfoBtn"));
        Assert.Equal(new[] { "1", "3", "5" }, Player.Drawn.Where(d => d.Kind == "Texture").Select(d => d.Text));
        Find("Label", "Total: 9");
    }

    [Fact]
    public void SettingsKeepTheCountWithinOneToTwelveAndRespawnTheDice()
    {
        Tap(Find("Button", style: "SettingsBtn"));
        Assert.Equal(0, Time.timeScale);
        // From the default of two dice, one + gives three, which is saved under DiceCount and
        // respawned.
        Tap(Find("Button", "+"));
        Tap(Find("Button", style: "CloseBtn"));
        Assert.Equal(1, Time.timeScale);
        Assert.Equal(3, PlayerPrefs.GetInt("DiceCount", 0));
        Assert.Equal(3, Dice.Length);

        Tap(Find("Button", style: "SettingsBtn"));
        // Three taps on - from 3 stop at 1, and twelve taps on + from 1 stop at 12, so the count
        // is clamped.
        for (int i = 0; i < 3; i++)
        {
            Tap(Find("Button", "-"));
        }
        Find("Label", "1");
        for (int i = 0; i < 12; i++)
        {
            Tap(Find("Button", "+"));
        }
        Find("Label", "12");
    }

    [Fact]
    public void ColourPickersColourTheDiceAndTheWalls()
    {
        Tap(Find("Button", style: "SettingsBtn"));
        // The first "none" styled control opens the dice colour picker; the last one, tapped
        // below, opens the background picker.
        Tap(Player.Drawn.First(d => d.Style == "none"));
        Find("Label", "Dice color");
        // A slider tap at 0.75 leads to the green 0.5 asserted on the dice, and a tap at 0.25 to
        // the blue -0.5 on the walls.
        Tap(Find("Slider"), 0.75f);
        Tap(Find("Button", style: "CloseBtn"));
        Find("Label", "Settings");
        Tap(Find("Button", style: "CloseBtn"));
        Assert.All(Dice, d => Assert.Equal(0.5f, d.transform.Find("Dice002").GetComponent<Renderer>().material.color.g, 3));

        Tap(Find("Button", style: "SettingsBtn"));
        Tap(Player.Drawn.Last(d => d.Style == "none"));
        Find("Label", "Background color");
        Tap(Find("Slider"), 0.25f);
        Tap(Find("Button", style: "CloseBtn"));
        foreach (Transform wall in GameObject.Find("Walls").transform)
        {
            Assert.Equal(-0.5f, wall.GetComponent<Renderer>().material.color.b, 3);
        }
    }

    [Fact]
    public void SavedSettingsComeBackAfterARestart()
    {
        // Defaults are two dice with sound on; Yes turns sound off and two + raise the count to
        // four.
        Assert.Equal(2, Dice.Length);
        Assert.All(Dice, d => Assert.True(d.Sound));
        Tap(Find("Button", style: "SettingsBtn"));
        Tap(Find("Button", "Yes"));
        Tap(Find("Button", "+"));
        Tap(Find("Button", "+"));
        Tap(Find("Button", style: "CloseBtn"));

        // Reloading with the same file must bring back four silent dice and show No on the sound
        // button.
        Player.Load(480, 800, prefs);
        Player.Frame();
        Assert.Equal(4, Dice.Length);
        Assert.All(Dice, d => Assert.False(d.Sound));
        Tap(Find("Button", style: "SettingsBtn"));
        Find("Button", "No");
    }

    [Fact]
    public void EscapeGoesBackOneLevelThenQuits()
    {
        Tap(Find("Button", style: "SettingsBtn"));
        // Escape backs out one level at a time: picker, then settings, then the game with time
        // running, and only then does it quit.
        Tap(Player.Drawn.First(d => d.Style == "none"));
        Escape();
        Find("Label", "Settings");
        Escape();
        Assert.Equal(1, Time.timeScale);
        Assert.False(Player.Quit);
        Escape();
        Assert.True(Player.Quit);
    }

    [Fact]
    public void LandingDicePlayTheirSoundOnlyWithSoundsOn()
    {
        Settle();
        int before = Count("sound: DiceHit");
        Roll();
        Settle();
        // Each of the two dice logs DiceHit once when it lands.
        Assert.Equal(before + 2, Count("sound: DiceHit"));

        Tap(Find("Button", style: "SettingsBtn"));
        Tap(Find("Button", "Yes"));
        Tap(Find("Button", style: "CloseBtn"));
        before = Count("sound: DiceHit");
        Roll();
        Settle();
        Assert.Equal(before, Count("sound: DiceHit"));
    }

    [Fact]
    public void AFallenDieIsDroppedAndTheDiceRespawn()
    {
        GameObject fallen = GameObject.FindGameObjectsWithTag("Dice")[0];
        // Below y = 0 the die counts as fallen: one frame later its Dice script is gone and the
        // next frame respawns a full pair.
        fallen.transform.position = new Vector3(0, -1, 0);
        Player.Frame();
        Assert.Null(fallen.GetComponent<Dice>());
        Player.Frame();
        Assert.DoesNotContain(fallen, GameObject.FindGameObjectsWithTag("Dice"));
        Assert.Equal(2, Dice.Length);
        Assert.All(Dice, d => Assert.NotNull(d));
    }

    [Theory]
    [InlineData(320, 0, 44, false)]
    [InlineData(480, 90, 44, false)]
    [InlineData(800, 119, 53.333, true)]
    [InlineData(1280, 119, 60, true)]
    public void LayoutFollowsTheScreenHeight(int height, float adArea, float close, bool title)
    {
        Player.Load(480, height, prefs);
        Assert.Equal(adArea, Gui.adAreaHeight);
        Assert.Equal(close, Gui.closeSize, 2);
        Assert.Equal(title, GameObject.Find("DiceDomeGUIText") != null);
    }

    [Fact]
    public void ShadowLabelWithoutAShadowStyleDrawsTheShadowFirst()
    {
        IxdanoUtility.GUILabelShadow(new Rect(10, 10, 50, 20), "6", new GUIStyle { name = "plain" });
        // The shadow copy is drawn first, offset by 2 in x and y, then the label at its own rect.
        Assert.Equal(new[] { "Label '6' plain (12, 12, 50, 20)", "Label '6' plain (10, 10, 50, 20)" },
            Player.Drawn.TakeLast(2).Select(d => d.ToString()));
    }
}
