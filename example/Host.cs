/*
 * The host's part of Unity's editor and player: Build makes the scene, setting serialized fields by
 * reflection, prefabs under an inactive holder; Run does one command (see README.md) and a frame.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// Main, Build and Run share the scene that EngineLoop holds, so Build has to run before any
/// command reaches Run.
/// </summary>
public static class Host
{
    /// <summary>
    /// Seconds per simulated frame. Every command that moves time on runs frames of this length,
    /// and wait cuts its time into them.
    /// </summary>
    private const float FrameTime = 0.02f;

    public static void Main(string[] args)
    {
        // Any first argument other than "select", or no argument, opens the screen in Manage mode.
        Build(args.FirstOrDefault() == "select" ? DeckManager.DeckManagerMode.Select : DeckManager.DeckManagerMode.Manage);
        string line;
        // Stops at end of input, or once Application.Quit has set EngineLoop.Quitting. DeckScreen
        // hooks that call to the manager's back button.
        while (!EngineLoop.Quitting && (line = Console.ReadLine()) != null)
        {
            // A failing command, such as one with a missing word or a path that leads nowhere,
            // prints only its exception message, and the loop goes on with the next line.
            try
            {
                Console.Write(Run(line.Trim()));
            }
            catch (Exception e)
            {
                Console.WriteLine(e.Message);
            }
        }
    }

    public static void Build(DeckManager.DeckManagerMode mode)
    {
        // Reset drops the objects, key presses and quit flag left by an earlier Build, so every
        // Build starts from an empty scene.
        EngineLoop.Reset();
        GameObject prefabs = Make("Prefabs", null);
        // The holder is deactivated before any prefab is added under it. No prefab behaviour
        // therefore gets Awake or Start, and show leaves the whole holder out. Copies made by
        // Instantiate get no parent and take the prefab root's own active flag, so they are
        // active.
        prefabs.SetActive(false);
        var widget = Add<DeckWidget>("DeckWidget", prefabs);
        Transform id = Make("Id", widget).transform;
        Add<MeshRenderer>("Art", id);
        Make("Selected", id).SetActive(false);
        // Each name must be a private instance field declared on the component's own class, and
        // each value must fit the field's type; that is why the hover points and the badge go in
        // as Transforms. The Left and Right cards sit at x -0.6 and 0.6, and their hover points
        // spread them to -1.2 and 1.2 and raise them by 0.2.
        Set(widget, ("mId", id), ("mLeftCard", Place(Add<MeshRenderer>("Left", widget), -0.6f, 0, 0.1f)),
            ("mRightCard", Place(Add<MeshRenderer>("Right", widget), 0.6f, 0, 0.1f)),
            ("mIdHoverPos", Place(Make("IdHover", widget), 0, 0.4f, 0)),
            ("mLeftCardHoverPos", Place(Make("LeftHover", widget), -1.2f, 0.2f, 0.1f)),
            ("mRightCardHoverPos", Place(Make("RightHover", widget), 1.2f, 0.2f, 0.1f)),
            ("mInvalidDeckBadge", Make("InvalidBadge", widget).transform), ("mDeckName", Add<TextMeshPro>("Name", widget)));
        var card = Add<CardObject>("Card", prefabs);
        Set(card, ("mTitle", Add<TextMeshPro>("Title", card)));

        var screen = Add<DeckScreen>("DeckScreen", null);
        var manager = Add<DeckManager>("DeckManager", screen);
        var list = Add<DeckListWidget>("DeckList", manager);
        Set(list, ("mXOffset", 3f), ("mYOffset", -4f), ("mDecksPerRow", 3), ("mDeckWidgetPrefab", widget.gameObject));
        var confirmation = Add<BasicConfirmationDialog>("DeleteConfirmation", manager);
        Set(confirmation, ("mText", Add<TextMeshProUGUI>("Text", confirmation)),
            ("mCancelButton", Add<Button>("Cancel", confirmation)), ("mConfirmButton", Add<Button>("Confirm", confirmation)));
        // The dialogs are hidden before the first frame. Their Awake, which for the import dialog
        // hooks up the Save button, waits until they are first shown.
        confirmation.gameObject.SetActive(false);
        var import = Add<ImportDeckDialog>("ImportDialog", manager);
        Set(import, ("mInput", Add<TMP_InputField>("Input", import)), ("mSaveButton", Add<Button>("Save", import)),
            ("mErrorText", Add<TextMeshProUGUI>("Error", import)));
        import.gameObject.SetActive(false);
        GameObject topManage = Make("TopBar_Manage", manager);
        GameObject topSelect = Make("TopBar_Select", manager);
        GameObject filters = Make("Filters", manager);
        GameObject bottom = Make("BottomBar_Manage", manager);
        Set(manager, ("mDeckListWidget", list), ("mDeleteDeckConfirmation", confirmation), ("mImportDialog", import),
            ("mTopBar_Manage", topManage.transform), ("mTopBar_Select", topSelect.transform), ("mBottomBar_Manage", bottom.transform),
            ("mBackButton_Manage", Add<Button>("Back", topManage)), ("mBackButton_Select", Add<Button>("Back", topSelect)),
            ("mFilterCorpButton", Add<Button>("Corp", filters)), ("mFilterRunnerButton", Add<Button>("Runner", filters)),
            ("mFilterBothButton", Add<Button>("Both", filters)), ("mEditButton", Add<Button>("Edit", bottom)),
            ("mDeleteButton", Add<Button>("Delete", bottom)), ("mCreateButton", Add<Button>("Create", bottom)),
            ("mGenerateCorpDeckButton", Add<Button>("GenerateCorp", bottom)),
            ("mGenerateRunnerDeckButton", Add<Button>("GenerateRunner", bottom)), ("mImportButton", Add<Button>("Import", bottom)));

        // Make passes RectTransform to the GameObject constructor, which uses it as the object's
        // transform instead of a plain Transform.
        var browser = Make("CardBrowser", screen, typeof(RectTransform), typeof(CardBrowser)).GetComponent<CardBrowser>();
        Set(browser, ("mScrollbar", Add<Scrollbar>("Scrollbar", browser)), ("mCloseButton", Add<Button>("Close", browser)));
        browser.gameObject.SetActive(false);
        Set(screen, ("mDeckManager", manager), ("mCardBrowser", browser), ("mCardPrefab", card), ("mMode", mode),
            ("mBrowserPosition", new Vector3(0, -6, 0)), ("mBrowserSize", new Vector2(16, 9)));
        // The first frame wakes every active behaviour and then starts each one. DeckScreen.Start
        // has therefore loaded the cards and decks and subscribed to its events before the first
        // command.
        EngineLoop.RunFrame(FrameTime);
    }

    public static string Run(string command)
    {
        // The line splits into at most three words, so the third keeps its spaces. For example,
        // "type DeckScreen/DeckManager/ImportDialog/Input My Deck" types "My Deck".
        string[] words = command.Split(' ', 3);
        var eventData = new PointerEventData();
        switch (words[0])
        {
            // An empty line runs no frame.
            case "":
                return "";
            case "click":
                // A click is a press followed by a click. Each is routed on its own, so the two
                // can end at different objects.
                Send<IPointerDownHandler>(words[1], h => h.OnPointerDown(eventData));
                Send<IPointerClickHandler>(words[1], h => h.OnPointerClick(eventData));
                break;
            case "hover":
                Send<IPointerEnterHandler>(words[1], h => h.OnPointerEnter(eventData));
                break;
            case "leave":
                Send<IPointerExitHandler>(words[1], h => h.OnPointerExit(eventData));
                break;
            case "type":
                // A literal backslash-n becomes a line break, so a whole deck fits on one command
                // line. With no third word the field is emptied.
                Find(words[1]).GetComponent<TMP_InputField>().text = words.Length > 2 ? words[2].Replace("\\n", "\n") : "";
                break;
            case "scroll":
                // Parsed with the invariant culture, so "0.5" means one half in any locale.
                Find(words[1]).GetComponent<Scrollbar>().value = float.Parse(words[2], CultureInfo.InvariantCulture);
                break;
            case "key":
                // Parsing ignores case, so "key escape" works. The press is seen by the Update
                // calls of the next frame and is cleared when that frame ends.
                EngineLoop.Press(Enum.Parse<KeyCode>(words[1], true));
                break;
            case "wait":
                // Runs one frame per started FrameTime. For wait 0.05 the time left is 0.05, 0.03
                // and 0.01, so three frames run. Zero or a negative time runs none, and no extra
                // frame follows.
                for (float t = float.Parse(words[1], CultureInfo.InvariantCulture); t > 0; t -= FrameTime)
                {
                    EngineLoop.RunFrame(FrameTime);
                }
                return "";
            case "show":
                var output = new StringBuilder();
                // show runs no frame, so it reports the state left by the last command.
                Show(Roots(), "", output);
                return output.ToString();
            default:
                return $"Unknown command: {command}\n";
        }
        // Each input command is followed by exactly one frame, so whatever its handlers set off in
        // Update has run before the next command.
        EngineLoop.RunFrame(FrameTime);
        return "";
    }

    /// <summary>
    /// Each part of a slash path picks a child at the current level, as in
    /// "DeckScreen/DeckManager/BottomBar_Manage/Edit".
    /// </summary>
    public static GameObject Find(string path)
    {
        List<Transform> level = Roots().Select(r => r.transform).ToList();
        Transform found = null;
        foreach (string part in path.Split('/'))
        {
            // A number is a position counting inactive objects too, and anything else is the first
            // object with that name. Right after Build the top level holds two roots: 0 is the
            // Prefabs holder and 1 the DeckScreen.
            found = int.TryParse(part, out int index) ? level.ElementAtOrDefault(index) : level.FirstOrDefault(t => t.name == part);
            if (found == null)
            {
                throw new ArgumentException($"No object at {path}");
            }
            // The next part is looked up among the found object's children, in child order.
            level = Enumerable.Range(0, found.childCount).Select(found.GetChild).ToList();
        }
        return found.gameObject;
    }

    /// <summary>
    /// Root objects in the order they were created. Destroyed objects are removed from
    /// EngineLoop.Objects, so they drop out of this list too.
    /// </summary>
    private static List<GameObject> Roots() => EngineLoop.Objects.Where(o => o.transform.parent == null).ToList();

    // To the object or its nearest ancestor that handles the event, while the object is active.
    private static void Send<T>(string path, Action<T> handle)
    {
        Transform target = Find(path).transform;
        // The walk stops at the first inactive object, so an event aimed inside a hidden dialog
        // reaches nothing.
        while (target != null && target.gameObject.activeInHierarchy && target.GetComponent<T>() == null)
        {
            target = target.parent;
        }
        if (target != null && target.gameObject.activeInHierarchy)
        {
            handle(target.GetComponent<T>());
        }
    }

    // Names a child by its index where a sibling has the same name.
    private static void Show(List<GameObject> level, string path, StringBuilder output)
    {
        // An object that is inactive by itself is left out together with all its children, so the
        // prefab holder and closed dialogs do not print.
        foreach (Transform t in level.Where(o => o.activeSelf).Select(o => o.transform))
        {
            // If two siblings are both named Card, they print as their sibling indexes, such as 3
            // and 4. These indexes count inactive siblings just as Find does, so any printed path
            // can be given back to click.
            string name = path + (level.Count(s => s.name == t.name) > 1 ? level.IndexOf(t.gameObject).ToString() : t.name);
            // The text of a TMP text component, or else of an input field. Line breaks are escaped
            // so that each object stays on one output line.
            string text = t.GetComponent<TMP_Text>()?.text ?? t.GetComponent<TMP_InputField>()?.text;
            // Numbers are printed in the invariant culture. Only the z rotation and the x scale
            // are shown.
            output.Append(FormattableString.Invariant($"{name} pos={t.localPosition} rot={t.localRotation.eulerAngles.z} scale={t.localScale.x}"))
                .Append(text != null ? $" text=\"{text.Replace("\n", "\\n")}\"" : "")
                .Append(t.GetComponent<MeshRenderer>()?.material.mainTexture is Texture2D texture ? $" texture=\"{texture.name}\"" : "")
                .Append(t.GetComponent<Button>() is Button button ? $" interactable={button.interactable}" : "")
                .AppendLine(t.GetComponent<Scrollbar>() is Scrollbar scrollbar ? FormattableString.Invariant($" value={scrollbar.value}") : "");
            // Children are printed right after their parent, depth first, with the parent's
            // printed name as their prefix.
            Show(Enumerable.Range(0, t.childCount).Select(i => t.GetChild(i).gameObject).ToList(), name + "/", output);
        }
    }

    // parent is a GameObject, a component of one, or null for a root.
    private static GameObject Make(string name, UnityEngine.Object parent, params Type[] components)
    {
        var gameObject = new GameObject(name, components);
        // Because worldPositionStays is false, the object keeps local position zero under its
        // parent. A null parent makes a root.
        gameObject.transform.SetParent((parent as GameObject)?.transform ?? (parent as Component)?.transform, false);
        return gameObject;
    }

    private static T Add<T>(string name, UnityEngine.Object parent) where T : Component => Make(name, parent, typeof(T)).GetComponent<T>();

    private static Transform Place(UnityEngine.Object target, float x, float y, float z)
    {
        // Takes an object or a component and returns its Transform, the type the hover-point
        // fields hold.
        Transform transform = (target as GameObject)?.transform ?? ((Component)target).transform;
        transform.localPosition = new Vector3(x, y, z);
        return transform;
    }

    private static void Set(Component target, params (string Field, object Value)[] fields)
    {
        foreach ((string field, object value) in fields)
        {
            // GetField with NonPublic searches only the runtime type, so a private field declared
            // in a base class is not found. Values are set before the first frame, so Awake and
            // Start already see them.
            target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(target, value);
        }
    }
}
