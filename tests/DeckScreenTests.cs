/*
 * One test a job through the example's scene and commands, then the rules the jobs rest on. Each
 * test works on its own copy of StreamingAssets.
 */
using System;
using System.IO;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Each test builds the deck screen in Manage mode over its own temporary copy of StreamingAssets,
/// then drives it through Host.Run text commands (click, type, hover, leave, scroll, key, wait). It
/// checks the result by reading objects found by scene path: their active state, text and local
/// position, and the cards the browser shows. The constructor copies the files, points
/// Application.streamingAssetsPath at the copy, sets the platform and builds the scene; Dispose
/// deletes the copy. Tests never run in parallel, because every test overwrites the same static
/// Application fields and shares Host.
/// </summary>
public class DeckScreenTests : IDisposable
{
    /// <summary>
    /// Manager ends in a slash, so a concatenation such as List gives
    /// "DeckScreen/DeckManager/DeckList".
    /// </summary>
    private const string Manager = "DeckScreen/DeckManager/";
    private const string List = Manager + "DeckList";
    private const string Bottom = Manager + "BottomBar_Manage";
    private const string Confirm = Manager + "DeleteConfirmation";
    private const string Import = Manager + "ImportDialog";
    private const string Browser = "DeckScreen/CardBrowser";
    /// <summary>
    /// xUnit creates a new instance for each test, so every test gets a fresh directory, and
    /// deletes or imports never reach the shipped files.
    /// </summary>
    private readonly string mAssets = Directory.CreateTempSubdirectory().FullName;

    public DeckScreenTests()
    {
        string source = Path.Combine(AppContext.BaseDirectory, "StreamingAssets");
        foreach (string file in Directory.GetFiles(source, "*", SearchOption.AllDirectories))
        {
            // Keeping the relative path preserves subfolders; a file at
            // StreamingAssets/Decks/Corp/meridian.txt is copied to <temp>/Decks/Corp/meridian.txt.
            string copy = Path.Combine(mAssets, Path.GetRelativePath(source, file));
            Directory.CreateDirectory(Path.GetDirectoryName(copy));
            File.Copy(file, copy);
        }
        Application.streamingAssetsPath = mAssets;
        // On this platform, import and delete write deck files, as the Linux tests expect; the
        // Android test shows that they leave the files alone there.
        Application.platform = RuntimePlatform.LinuxPlayer;
        Host.Build(DeckManager.DeckManagerMode.Manage);
    }

    public void Dispose() => Directory.Delete(mAssets, true);

    /// <summary>
    /// Commands run one after another in the order given; Click only prefixes each path with "click
    /// ".
    /// </summary>
    private static void Run(params string[] commands) => Array.ForEach(commands, c => Host.Run(c));
    private static void Click(params string[] paths) => Array.ForEach(paths, p => Host.Run("click " + p));
    private static bool Active(string path) => Host.Find(path).activeInHierarchy;
    private static string Text(string path) => Host.Find(path).GetComponent<TMP_Text>().text;
    private static string Position(string path) => Host.Find(path).transform.localPosition.ToString();
    /// <summary>
    /// Reads each DeckList child by its index, 0, 1, 2 and so on, and takes the text of its Name
    /// child, so the order matches the displayed order.
    /// </summary>
    private static string[] DeckNames() => Enumerable.Range(0, Host.Find(List).transform.childCount).Select(i => Text($"{List}/{i}/Name")).ToArray();
    private static CardObject[] Shown() => Host.Find(Browser).GetComponent<CardBrowser>().GetCardsShown().ToArray();
    /// <summary>
    /// For example, DeckFile("Corp", "meridian") gives &lt;temp&gt;/Decks/Corp/meridian.txt.
    /// </summary>
    private string DeckFile(string folder, string name) => Path.Combine(mAssets, "Decks", folder, name + ".txt");

    [Fact]
    public void StartListsShippedDecksInGridWithTheirCards()
    {
        Assert.Equal(new[] { "Meridian Starter", "Ostrakon Ledger", "Oskar Builds", "Vesna Runs" }, DeckNames());
        // The fourth entry's local position of (0, -4, 0) fixes where the grid puts it.
        Assert.Equal("(0, -4, 0)", Position(List + "/3"));
        // Of the four decks, only the second, Ostrakon Ledger, shows the invalid badge.
        Assert.Equal(new[] { false, true, false, false }, Enumerable.Range(0, 4).Select(i => Active($"{List}/{i}/InvalidBadge")));
        // Corporation: identity, most-copied ICE, agenda. Runner: console, else most copied; icebreaker.
        string[] cards = { "0/Id/Art", "0/Left", "0/Right", "3/Left", "3/Right", "2/Left" };
        // Index 0 is Meridian Starter, 3 is Vesna Runs and 2 is Oskar Builds; each slot's material
        // texture is named after the card it shows.
        Assert.Equal(new[] { "Meridian Dynamics", "Slate Wall", "Orbital Mandate", "Copper Rig", "Chisel", "Spare Battery" },
            cards.Select(c => Host.Find($"{List}/{c}").GetComponent<MeshRenderer>().material.mainTexture.name));
    }

    [Fact]
    public void SideFiltersListOneSideOrBoth()
    {
        Click(Manager + "Filters/Runner");
        Assert.Equal(new[] { "Oskar Builds", "Vesna Runs" }, DeckNames());
        Click(Manager + "Filters/Corp");
        Assert.Equal(new[] { "Meridian Starter", "Ostrakon Ledger" }, DeckNames());
        Click(Manager + "Filters/Both");
        Assert.Equal(4, DeckNames().Length);
    }

    [Fact]
    public void ManageClickMarksOneDeckAndEditShowsIt()
    {
        // Clicking a deck's identity marks it and enables the Edit and Delete buttons.
        Click(List + "/0/Id");
        Assert.True(Active(List + "/0/Id/Selected"));
        Assert.All(new[] { "Edit", "Delete" }, b => Assert.True(Host.Find($"{Bottom}/{b}").GetComponent<Button>().interactable));
        // Clicking another deck's card moves the mark. Edit then shows the identity first, then
        // one card per copy, so Tangle Gate appears twice.
        Click(List + "/1/Left", Bottom + "/Edit");
        Assert.False(Active(List + "/0/Id/Selected"));
        Assert.True(Active(List + "/1/Id/Selected"));
        Assert.Equal(new[] { "Ostrakon Holdings", "Tangle Gate", "Tangle Gate", "Harbor Charter" }, Shown().Select(c => c.CardInstance.CardInfo.Title));
    }

    [Fact]
    public void DeleteRemovesDeckAndFileOnlyWhenConfirmedWithTheDialogHiddenFirst()
    {
        var dialog = Host.Find(Confirm).GetComponent<BasicConfirmationDialog>();
        bool? activeInCallback = null;
        // Records whether the dialog was still active when CancelClicked fired; false proves the
        // dialog is hidden before the event is raised.
        dialog.CancelClicked += () => activeInCallback = dialog.gameObject.activeSelf;
        // Cancel keeps all four decks. The second pass selects the deck again, because the
        // expected deletion shows the same deck is still the target.
        Click(List + "/0/Id", Bottom + "/Delete", Confirm + "/Cancel");
        Assert.Equal(4, DeckNames().Length);
        Assert.False(activeInCallback);
        Click(List + "/0/Id", Bottom + "/Delete", Confirm + "/Confirm");
        Assert.Equal(new[] { "Ostrakon Ledger", "Oskar Builds", "Vesna Runs" }, DeckNames());
        Assert.False(File.Exists(DeckFile("Corp", "meridian")));
    }

    [Fact]
    public void ImportSavesPastedDeckAndRejectsEmptyField()
    {
        // Saving an empty field keeps the dialog open, shows an error and adds no deck.
        Click(Bottom + "/Import", Import + "/Save");
        Assert.True(Active(Import));
        Assert.StartsWith("The deck is empty", Text(Import + "/Error"));
        Assert.Equal(4, DeckNames().Length);
        // The command carries backslash-n escapes, and the saved file holds them as real line
        // breaks with a trailing newline. The file goes under Runner with the space dropped from
        // its name.
        Run($"type {Import}/Input My Deck\\n1 Vesna Wire\\n2 Chisel", $"click {Import}/Save");
        Assert.False(Active(Import));
        Assert.Equal("My Deck", DeckNames()[4]);
        Assert.Equal("My Deck\n1 Vesna Wire\n2 Chisel\n", File.ReadAllText(DeckFile("Runner", "MyDeck")));
    }

    [Fact]
    public void GenerateAddsDeckOfItsSideAndReplacesThePreviousOne()
    {
        // The second GenerateCorp replaces the first generated deck, so only one of each side
        // remains. Each generated deck is listed after its side's decks, and the browser holds the
        // last generated deck, the Runner one.
        Click(Bottom + "/GenerateCorp", Bottom + "/GenerateCorp", Bottom + "/GenerateRunner", Manager + "Filters/Both");
        Assert.All(Shown(), c => Assert.Equal(PlayerSide.Runner, c.CardInstance.CardInfo.Side));
        Assert.Equal(new[] { "Meridian Starter", "Ostrakon Ledger", "Generated Corp Deck", "Oskar Builds", "Vesna Runs", "Generated Runner Deck" }, DeckNames());
    }

    [Fact]
    public void SelectModeShowsClickedDeckWithoutMarkInCentredSlots()
    {
        // Rebuilds the scene in Select mode on top of the Manage build made by the constructor.
        Host.Build(DeckManager.DeckManagerMode.Select);
        Click(List + "/2/Id");
        // In Select mode, clicking a deck marks nothing and shows neither the bottom bar nor a
        // scrollbar.
        Assert.False(Active(List + "/2/Id/Selected") || Active(Bottom) || Active(Browser + "/Scrollbar"));
        // Four cards take slots 4 to 7, the identity last, in slot 7.
        Assert.Equal(new[] { "(-1.76, -5.152, -1)", "(3.52, -5.36, -1.3)" }, Shown().Select(c => c.transform.localPosition.ToString()).Where((p, i) => i % 3 == 0));
    }

    [Fact]
    public void BrowserScrollsMoreThanSevenCardsAndCloses()
    {
        // Meridian Starter has more than seven cards, so the browser scrolls. Moving the scrollbar
        // to 0 shifts the identity from (-5.6, -6, -0.6) to (-5.28, -6, -0.8).
        Click(List + "/0/Id", Bottom + "/Edit");
        CardObject identity = Shown()[0];
        Assert.Equal("(-5.6, -6, -0.6)", identity.transform.localPosition.ToString());
        Run($"scroll {Browser}/Scrollbar 0");
        Assert.Equal("(-5.28, -6, -0.8)", identity.transform.localPosition.ToString());
        Click(Browser + "/Close");
        Assert.False(Active(Browser));
        // Closing the browser also removes its card objects from EngineLoop.Objects.
        Assert.DoesNotContain(identity.gameObject, EngineLoop.Objects);
    }

    [Fact]
    public void HoverEasesCardsToHoverPositionsAndBack()
    {
        // After 0.3 s of hovering over the left card, the identity has risen to y 0.4 and the
        // hovered card has moved to (-1.2, 0.2, 0.1); leaving returns it to (-0.6, 0, 0.1).
        Run($"hover {List}/0/Left", "wait 0.3");
        Assert.Equal("(0, 0.4, 0)", Position(List + "/0/Id"));
        Assert.Equal("(-1.2, 0.2, 0.1)", Position(List + "/0/Left"));
        Run($"leave {List}/0/Left", "wait 0.3");
        Assert.Equal("(-0.6, 0, 0.1)", Position(List + "/0/Left"));
    }

    [Fact]
    public void EscapeClosesConfirmationThenImportThenBrowserAndBackQuits()
    {
        // Opens the browser, the confirmation and the import dialog together. Each Escape then
        // closes the topmost one: confirmation, then import, then browser.
        Click(List + "/0/Id", Bottom + "/Edit", Bottom + "/Delete", Bottom + "/Import");
        Run("key escape");
        Assert.Equal(new[] { false, true, true }, new[] { Active(Confirm), Active(Import), Active(Browser) });
        Run("key escape");
        Assert.Equal(new[] { false, true }, new[] { Active(Import), Active(Browser) });
        Run("key escape");
        Assert.False(Active(Browser));
        // Once every overlay is closed, Back sets EngineLoop.Quitting.
        Click(Manager + "TopBar_Manage/Back");
        Assert.True(EngineLoop.Quitting);
    }

    [Theory]
    [InlineData(" \n", "The deck is empty")]
    [InlineData("X\nthree Slate Wall", "is not <copies> <title>")]
    [InlineData("X\n1 Meridian Dynamics\n1 Slate", "no card called \"Slate\"")]
    [InlineData("X\n1 Meridian Dynamics\n1 Ostrakon Holdings", "exactly one identity, and this one has 2")]
    [InlineData("X\n1 Meridian Dynamics\n1 Chisel", "\"Chisel\" is a Runner card")]
    public void ReadingADeckExplainsEachError(string text, string message)
    {
        // Each case makes Deck.Read throw a FormatException whose message names the problem: blank
        // text, a non-numeric count, an unknown title, two identities, or a card from the other
        // side.
        Assert.Contains(message, Assert.Throws<FormatException>(() => Deck.Read(text, new CardDatabase())).Message);
    }

    [Fact]
    public void DeckIsSupportedOnlyWhenIdentityAndEveryCardAre()
    {
        var database = new CardDatabase();
        var repository = new DeckRepository(database);
        database.GetCardOrNull("Harbor Charter").IsSupported = true;
        // The flags are changed on cards taken from the database. RefreshSupportedDecks recomputes
        // them, so the Meridian deck turns unsupported through its identity alone, and the other
        // Corp deck turns supported.
        database.GetCardOrNull("Meridian Dynamics").IsSupported = false;
        repository.RefreshSupportedDecks();
        Assert.Equal(new[] { false, true }, repository.CorpDecks.Select(d => d.IsSupported));
    }

    [Fact]
    public void WithoutSavingImportAndDeleteLeaveFilesAlone()
    {
        // The platform is switched after the scene is built, and it still stops both writes. So
        // import and delete read the platform when they run, and change only the list.
        Application.platform = RuntimePlatform.Android;
        Click(Bottom + "/Import");
        Run($"type {Import}/Input My Deck\\n1 Vesna Wire", $"click {Import}/Save");
        Click(List + "/0/Id", Bottom + "/Delete", Confirm + "/Confirm");
        Assert.Equal(new[] { "Ostrakon Ledger", "Oskar Builds", "Vesna Runs", "My Deck" }, DeckNames());
        Assert.False(File.Exists(DeckFile("Runner", "MyDeck")));
        Assert.True(File.Exists(DeckFile("Corp", "meridian")));
    }
}
