// The console host (stand-in for the phone, not part of the game): loads the scene, turns typed commands into
// swipes, taps, keys and app events, runs frames of simulated time and prints what the screen shows as text.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Mad;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// All state is static and shared. Watch refreshes logShown, floatsShown and openViews after every
/// frame. Changes compares viewTexts, hudState and heroState once per command, so the output shows
/// only what differs from the previous command.
/// </summary>
public static class Program
{
    /// <summary>
    /// Printed by the help command. The map legend here must match the characters that Ground and
    /// Map produce.
    /// </summary>
    const string Help =
        "commands: n s e w ne nw se sw (or up down left right) swipe | tap NAME | tile X Y | slot N | store N\n" +
        "  type TEXT | back | hold | release | wait SECONDS | pause | resume | quit | rotate | look | buttons | help\n" +
        "  a line starting with # is a comment; every command is followed by 1 s of simulated time\n" +
        "map: @ hero, M monster, N townsfolk, p pet, ! item, ^ trap, > exit, E egg hatcher, # wall, + door, . floor,\n" +
        "  : shop floor, , floor seen before (fog), blank never seen; north is up";

    /// <summary>
    /// Swipe deltas in screen units. Diagonals move 100 on both axes, and the word aliases give the
    /// same vectors as n, s, e and w. Command looks up the lowercased first word here before trying
    /// the switch.
    /// </summary>
    static readonly Dictionary<string, Vector2> Swipes = new Dictionary<string, Vector2> {
        { "n", new Vector2(0, 100) }, { "s", new Vector2(0, -100) }, { "e", new Vector2(100, 0) }, { "w", new Vector2(-100, 0) },
        { "ne", new Vector2(100, 100) }, { "nw", new Vector2(-100, 100) }, { "se", new Vector2(100, -100) }, { "sw", new Vector2(-100, -100) },
        { "up", new Vector2(0, 100) }, { "down", new Vector2(0, -100) }, { "right", new Vector2(100, 0) }, { "left", new Vector2(-100, 0) },
    };
    /// <summary>
    /// These canvas children are always present, so Watch does not report them as views opening or
    /// closing.
    /// </summary>
    static readonly string[] NotViews = { "Hud", "BlockSwipe" };

    /// <summary>
    /// Found once by tag after the scene loads. Watch skips view tracking while it is null, but
    /// most other helpers use it without a check.
    /// </summary>
    static GameObject canvas;
    /// <summary>
    /// Names of the active canvas children, rebuilt by Watch after each frame. Changes and Look
    /// walk this list.
    /// </summary>
    static List<string> openViews = new List<string>();
    /// <summary>
    /// Object-text pairs rather than plain strings, so a pooled line object that is reused with the
    /// same text still counts as a different entry.
    /// </summary>
    static List<KeyValuePair<GameObject, string>> logShown = new List<KeyValuePair<GameObject, string>>();
    /// <summary>
    /// Text and local position of each floating text as last seen. Watch compares against these to
    /// decide whether to print it again.
    /// </summary>
    static Dictionary<GameObject, (string, Vector3)> floatsShown = new Dictionary<GameObject, (string, Vector3)>();
    /// <summary>
    /// Texts last printed for each open view. Watch removes a view's entry when the view closes, so
    /// reopening it prints all its texts again.
    /// </summary>
    static Dictionary<string, string> viewTexts = new Dictionary<string, string>();
    /// <summary>
    /// Occurrences of each distinct error during one command. Cleared before the command runs and
    /// summarised after it.
    /// </summary>
    static Dictionary<string, int> errors = new Dictionary<string, int>();
    /// <summary>
    /// Last HUD line and hero line. Command compares heroState before and after a swipe to notice
    /// that the hero did not move.
    /// </summary>
    static string hudState, heroState;
    /// <summary>
    /// Position of the next unread entry in Debug.Lines, so each debug line is examined exactly
    /// once.
    /// </summary>
    static int debugIndex;
    static bool debugAll;

    public static int Main(string[] args)
    {
        // Masking to 16 bits keeps the default seed in 0..65535. It is printed below so a run can
        // be repeated with --seed.
        int seed = Environment.TickCount & 0xffff;
        string save = "save";
        for (int i = 0; i < args.Length; i++)
        {
            // If the value is missing or not an integer, this test fails and no other flag
            // matches. The argument then reaches the usage branch and the program exits with 2.
            if (args[i] == "--seed" && i + 1 < args.Length && int.TryParse(args[i + 1], out seed)) i++;
            else if (args[i] == "--save" && i + 1 < args.Length) save = args[++i];
            else if (args[i] == "--debug") debugAll = true;
            else { Console.Error.WriteLine("usage: Example [--seed N] [--save DIR] [--debug] < commands"); return 2; }
        }
        // The directory is made absolute and created before persistentDataPath points at it, so
        // anything saved during the run lands there.
        save = Path.GetFullPath(save);
        Directory.CreateDirectory(save);
        Application.persistentDataPath = save;
        UnityEngine.Random.InitState(seed);
        Console.WriteLine("host: seed " + seed + ", save " + save);

        // Guard turns a failing scene build into one printed error instead of ending the host.
        Guard(() => Host.LoadScene(SceneBuilder.Build));
        canvas = GameObject.FindGameObjectWithTag("Canvas");
        // One second of frames lets startup finish before the first look. Changes(false) then
        // records the baseline HUD, hero and view texts without printing them, so the first
        // command prints only its own effects.
        Frames(1f, null);
        Guard(Look);
        Changes(false);

        string line;
        while ((line = Console.ReadLine()) != null)
        {
            line = line.Trim();
            if (line.Length == 0) continue;
            // Comment lines are echoed without the "> " prefix and run no frames.
            if (line.StartsWith("#")) { Console.WriteLine(line); continue; }
            Console.WriteLine("> " + line);
            errors.Clear();
            bool quit = false;
            Guard(() => quit = Command(line));
            // PrintError already printed each key when it first occurred, so only the extra count
            // is shown here. For example, a count of 3 prints "(2 more times)".
            foreach (var e in errors.Where(e => e.Value > 1)) Console.WriteLine("error: (" + (e.Value - 1) + " more times) " + e.Key);
            // Any command, not only quit, can lead the game to request quitting. So the flag is
            // checked after every command and handled the same way as the quit command.
            if (!quit && Application.quitRequested)
            {
                // Application.Quit ends the app: OnApplicationQuit, then exit.
                Guard(Host.Quit);
                Changes();
                quit = true;
            }
            if (quit) { Console.WriteLine("host: the app quit"); return 0; }
        }
        // End of input unloads the scene instead of quitting the app; the exit code is still 0.
        Guard(Host.Unload);
        return 0;
    }

    // Runs one command; true when the app quit.
    static bool Command(string line)
    {
        // A null separator splits on whitespace. The limit of 2 keeps the argument whole, spaces
        // included, for "type TEXT". The line was trimmed and is non-empty, so w[0] exists.
        string[] w = line.Split((char[])null, 2, StringSplitOptions.RemoveEmptyEntries);
        string cmd = w[0].ToLowerInvariant(), arg = w.Length > 1 ? w[1].Trim() : "";
        // Seconds of simulated time to run after the command. wait replaces it, and pause sets it
        // to 0.
        float settle = 1f;
        // For a non-swipe command TryGetValue leaves delta as Vector2.zero. The "stays at" check
        // at the end relies on that.
        if (Swipes.TryGetValue(cmd, out Vector2 delta))
        {
            // Waits up to 3 s for the previous turn to finish before swiping. If the game cannot
            // be reached, the predicate throws, Try yields false, and all 3 s run.
            Frames(3f, () => !Game().turnController.processing);
            Host.Swipe(delta);
        }
        else switch (cmd)
        {
            case "tap":
                if (!Host.TapButton(arg)) Console.WriteLine("error: no button '" + arg + "' on screen (try: buttons)");
                break;
            case "tile":
                int[] xy = Ints(arg, 2);
                if (xy == null) { Console.WriteLine("error: usage: tile X Y"); return false; }
                if (!Host.TapTile(xy[0], xy[1])) Console.WriteLine("error: nothing to tap at " + xy[0] + "," + xy[1]);
                break;
            case "slot":
            case "store":
                int[] n = Ints(arg, 1);
                if (n == null) { Console.WriteLine("error: usage: " + cmd + " N"); return false; }
                // slot taps the bag view ("Inventory") and store taps the "Storage" view.
                TapSlot(cmd == "slot" ? "Inventory" : "Storage", n[0]);
                break;
            case "type":
                // The first active, enabled and interactable InputField in the scene receives the
                // whole rest of the line.
                InputField field = Host.SceneObjects.Where(g => g.activeInHierarchy).Select(g => g.GetComponent<InputField>())
                    .FirstOrDefault(f => f != null && f.enabled && f.interactable);
                if (field == null) Console.WriteLine("error: no text field on screen");
                else { field.text = arg; Console.WriteLine("typed: '" + arg + "' into " + field.name); }
                break;
            case "back": Host.PressKey(KeyCode.Escape); break;
            case "hold": Tap("RestHold"); break;
            case "release": Tap("RestRelease"); break;
            case "wait":
                // The invariant culture makes "0.5" parse the same way on any machine. A negative
                // value is rejected with the usage message.
                if (!float.TryParse(arg, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out settle) || settle < 0f)
                { Console.WriteLine("error: usage: wait SECONDS"); return false; }
                break;
            // A settle time of 0 gives ceil(-0.001) = 0 frames, so no time passes while paused and
            // Settle is skipped.
            case "pause": Host.Pause(); Console.WriteLine("host: app paused"); settle = 0f; break;
            case "resume": Host.Resume(); Console.WriteLine("host: app resumed"); break;
            case "quit": Host.Quit(); Changes(); return true;
            case "rotate":
                // Toggles between portrait and landscape-left. Any orientation other than Portrait
                // counts as landscape here.
                bool portrait = Input.deviceOrientation == DeviceOrientation.Portrait;
                Host.SetOrientation(portrait ? DeviceOrientation.LandscapeLeft : DeviceOrientation.Portrait);
                Frames(settle, null);
                Changes();
                Console.WriteLine("rotate: " + Input.deviceOrientation + ", matchWidthOrHeight " + canvas.GetComponent<CanvasScaler>().matchWidthOrHeight);
                return false;
            // look, buttons, help and unknown commands return before the common tail, so they
            // advance no time.
            case "look": Look(); return false;
            case "buttons": Console.WriteLine("buttons: " + string.Join(" ", Buttons(canvas).Select(ButtonText))); return false;
            case "help": Console.WriteLine(Help); return false;
            default: Console.WriteLine("error: unknown command '" + cmd + "' (try: help)"); return false;
        }
        // Captured before the frames run, because Changes updates heroState.
        string before = heroState;
        Frames(settle, null);
        // Settle runs only when time was actually advanced, so wait 0 and pause skip it.
        if (settle > 0f) Settle();
        Changes();
        // Changes prints nothing for an unchanged hero line, so a swipe that left the hero in
        // place is reported explicitly.
        if (delta != Vector2.zero && heroState == before) Console.WriteLine("hero: stays at " + heroState);
        return false;
    }

    // Typed texts (DOText) take a while: runs on (up to 5 s) until the open views' texts hold still for 1/3 s.
    static void Settle()
    {
        string last = null;
        int still = 0;
        Frames(5f, () => {
            // A view whose texts throw becomes null, which string.Join treats as empty.
            string now = string.Join("\n", openViews.Select(v => Try(() => ViewTexts(Child(canvas, v)))));
            // Any change resets the counter. The first sample never equals the initial null, so at
            // least 11 frames run unless the 5 s run out.
            still = now == last ? still + 1 : 0;
            last = now;
            return still >= 10;
        });
    }

    static void Tap(string name)
    {
        if (!Host.TapButton(name)) Console.WriteLine("error: no button '" + name + "' on screen");
    }

    // Taps slot N of the bag or storage window (the button on that slot), as a finger would.
    static void TapSlot(string view, int index)
    {
        // The true argument includes inactive slots, so N counts hidden slots too; visibility is
        // checked afterwards. A missing view makes Child return null and throws, which Main's
        // Guard reports.
        InventorySlotItem[] slots = Child(canvas, view).GetComponentsInChildren<InventorySlotItem>(true);
        Button button = index >= 0 && index < slots.Length ? slots[index].GetComponent<Button>() : null;
        if (button == null || !button.gameObject.activeInHierarchy || !button.interactable)
            Console.WriteLine("error: " + view.ToLowerInvariant() + " slot " + index + " is not on screen");
        else
            button.onClick.Invoke();
    }

    // Frames of simulated time (stopping early once until holds); new log lines, views and reports are printed
    // in the order they appear.
    static void Frames(float seconds, Func<bool> until)
    {
        // The simulation runs 30 frames per simulated second. Subtracting 1e-3 stops float error
        // from adding a frame: 1 s gives ceil(29.999) = 30 and 0.1 s gives 3.
        int n = (int)Math.Ceiling(seconds * 30f - 1e-3);
        for (int i = 0; i < n; i++)
        {
            // The predicate is tested before each step, so one already true runs no frames. A
            // predicate that throws counts as false.
            if (until != null && Try(until)) return;
            Guard(() => Host.Step());
            // Watch runs after every step so that log lines, floats and view changes print in the
            // frame order they happened.
            Watch();
        }
    }

    static void Watch()
    {
        GameController gc = Game();
        if (gc != null && gc.hud != null && gc.hud.logTextContainer != null)
        {
            var now = new List<KeyValuePair<GameObject, string>>();
            foreach (Transform t in gc.hud.logTextContainer.transform)
            {
                TMP_Text text = t.GetComponent<TMP_Text>();
                if (text != null && t.gameObject.activeInHierarchy) now.Add(new KeyValuePair<GameObject, string>(t.gameObject, text.text));
            }
            // Lines go at the end and leave from the front (their pooled objects are reused): what follows the
            // lines still shown from before is new, also when its text repeats.
            int kept = Math.Min(logShown.Count, now.Count);
            while (kept > 0 && !logShown.Skip(logShown.Count - kept).SequenceEqual(now.Take(kept))) kept--;
            foreach (var entry in now.Skip(kept)) Console.WriteLine("log: " + Plain(entry.Value));
            logShown = now;
        }
        // Floating texts over units (damage, "Missed", emoji): printed when one appears; a reused damage
        // text starts again lower than it rose.
        var floats = new Dictionary<GameObject, (string, Vector3)>();
        foreach (GameObject go in Host.SceneObjects)
        {
            // Only active objects carrying TextMeshFloatGone count as floating texts. Empty texts
            // are skipped below.
            if (!go.activeInHierarchy || go.GetComponent<TextMeshFloatGone>() == null) continue;
            var now = (go.GetComponent<TMP_Text>().text, go.transform.localPosition);
            if (string.IsNullOrEmpty(now.Item1)) continue;
            floats[go] = now;
            // A float that keeps its text and only rises is not printed again. One that disappears
            // drops out of floats, so it prints afresh when it returns.
            if (!floatsShown.TryGetValue(go, out var was) || was.Item1 != now.Item1 || now.Item2.y < was.Item2.y || now.Item2.x != was.Item2.x)
                Console.WriteLine("float: " + Plain(now.Item1) + " over " + Over(go));
        }
        floatsShown = floats;
        if (canvas != null)
        {
            var views = new List<string>();
            foreach (Transform t in canvas.transform)
                if (t.gameObject.activeSelf && !NotViews.Contains(t.name)) views.Add(t.name);
            // Forgetting a closed view's texts makes Changes print them in full when the view
            // reopens.
            foreach (string v in openViews.Except(views)) { Console.WriteLine("close: " + v); viewTexts.Remove(v); }
            foreach (string v in views.Except(openViews)) Console.WriteLine("open: " + v);
            openViews = views;
        }
        // Reports that already carry a "label: " prefix, or that are exactly "quit", print as they
        // are. Any other report gets a "report: " prefix.
        foreach (string r in Host.TakeReports()) Console.WriteLine(r.Contains(": ") || r == "quit" ? r : "report: " + r);
        for (; debugIndex < UnityEngine.Debug.Lines.Count; debugIndex++)
        {
            string d = UnityEngine.Debug.Lines[debugIndex];
            // Without --debug, only lines starting with "Error" or "Exception" are shown.
            if (debugAll || d.StartsWith("Error") || d.StartsWith("Exception")) Console.WriteLine("debug: " + d);
        }
    }

    // The unit a floating text shows over: its parent (emoji), or the one on the tile below it.
    static string Over(GameObject text)
    {
        // The tile is taken one unit below the text. For example, a text at (4.2, 7.9) rounds to x
        // 4 and y round(6.9) = 7.
        int x = Mathf.RoundToInt(text.transform.position.x), y = Mathf.RoundToInt(text.transform.position.y - 1);
        Unit u = text.transform.parent != null ? text.transform.parent.GetComponent<Unit>() : null;
        // A parent Unit wins. The grid lookup runs only without one, and Try covers a missing game
        // or grid.
        Node n = u == null ? Try(() => Game().grid.NodeFromCoordinates(x, y)) : null;
        // A node flagged player stands for the hero, who is not stored as that node's unitObject.
        if (n != null) u = n.player ? Game().player : n.unitObject;
        return u != null ? u.name : x + "," + y;
    }

    // What changed at the end of a command: reports, view texts, HUD figures, the hero's spot.
    static void Changes(bool print = true)
    {
        // Watch runs first so that openViews reflects the current frame before texts are compared.
        Watch();
        foreach (string v in openViews)
        {
            string texts = Try(() => ViewTexts(Child(canvas, v)));
            // A null text means reading the view failed. It is never printed but is stored, so the
            // next good read counts as a change.
            if (print && texts != null && (!viewTexts.TryGetValue(v, out string old) || old != texts))
                Console.WriteLine("view: " + v + ": " + texts);
            viewTexts[v] = texts;
        }
        // Any missing HUD part throws inside HudLine. Try turns that into null, and a null line is
        // not printed.
        string hud = Try(HudLine);
        if (print && hud != null && hud != hudState) Console.WriteLine("hud: " + hud);
        hudState = hud;
        string hero = Try(HeroLine);
        if (print && hero != null && hero != heroState) Console.WriteLine("hero: " + hero);
        heroState = hero;
    }

    static void Look()
    {
        // Look prints everything currently shown, whether or not it changed since the last
        // command.
        Console.WriteLine("hud: " + Try(HudLine));
        Console.WriteLine("game: " + Try(StateLine));
        foreach (string v in openViews)
        {
            GameObject view = Child(canvas, v);
            Console.WriteLine("view: " + v + ": " + ViewTexts(view));
            // Slot lists appear only for views that contain slot items, that is the bag and
            // storage windows.
            if (view.GetComponentInChildren<InventorySlotItem>() != null) Console.WriteLine("  slots: " + Slots(v));
            Console.WriteLine("  buttons: " + string.Join(" ", Buttons(view).Select(ButtonText)));
        }
        // The HUD bars on screen now (Options shows experience and hunger), with their figures.
        foreach (EnergyBarBase bar in new EnergyBarBase[] { Game().hud.ExpBar, Game().hud.HungerBar })
            if (bar != null && bar.gameObject.activeInHierarchy) Console.WriteLine("  bar: " + Plain(bar.GetComponentInChildren<TMP_Text>().text) + " " + Bar(bar));
        // Hud is excluded from openViews, so its buttons are listed separately.
        GameObject hud = Child(canvas, "Hud");
        if (hud != null && hud.activeSelf) Console.WriteLine("  hud buttons: " + string.Join(" ", Buttons(hud).Select(ButtonText)));
        foreach (var l in logShown) Console.WriteLine("  log: " + Plain(l.Value));
        Map();
    }

    static string HudLine()
    {
        HudController h = Game().hud;
        // Returns "?" when the named object or its text component is missing, so the rest of the
        // line still builds.
        string Text(string name)
        {
            GameObject go = Find(canvas, name);
            TMP_Text t = go == null ? null : go.GetComponent<TMP_Text>();
            return t == null ? "?" : Plain(t.text);
        }
        return "HP " + Bar(h.HpBar) + "  hunger " + Bar(h.HungerBar) + "  exp " + Bar(h.ExpBar) + "  level '" + Text("LevelText")
            + "'  coins " + Text("CoinText") + "  gems " + Text("GemText") + "  floor '" + Text("FloorText") + "'"
            // The status panel: each shown status with its turns left (children: icon, turns, name).
            + string.Concat(Find(canvas, "StatusPanel").transform.Cast<Transform>().Where(s => s.gameObject.activeInHierarchy)
                .Select(s => "  " + Plain(s.GetChild(2).GetComponent<TMP_Text>().text) + " " + Plain(s.GetChild(1).GetComponent<TMP_Text>().text)));
    }

    /// <summary>
    /// Prints "?" for a missing bar; otherwise current/max, for example "12/20".
    /// </summary>
    static string Bar(EnergyBarBase bar) => bar == null ? "?" : bar.valueCurrent + "/" + bar.valueMax;

    // The game's state (a private field), whether a turn is being processed, and what holds the input focus.
    static string StateLine()
    {
        GameController gc = Game();
        // Read by reflection because the field is private. The printed state is the value's
        // ToString.
        object state = typeof(GameController).GetField("currentState", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).GetValue(gc);
        GameObject focus = UnityEngine.EventSystems.EventSystem.current == null ? null : UnityEngine.EventSystems.EventSystem.current.currentSelectedGameObject;
        return state + (gc.turnController.processing ? ", turn processing" : "") + (focus != null ? ", focus " + focus.name : "");
    }

    static string HeroLine()
    {
        Player p = Game().player;
        // Returns null without a hero, so Changes neither prints nor compares a real line.
        return p == null ? null : p.currentX + "," + p.currentY + " (floor " + Game().scoreController.Levels + ")";
    }

    // Texts shown in a view (button labels go with their buttons; bag slots are listed apart).
    static string ViewTexts(GameObject view)
    {
        var texts = new List<string>();
        // Only active children are returned, in hierarchy order, so the view text follows the
        // layout.
        foreach (Graphic g in view.GetComponentsInChildren<Graphic>())
        {
            // Handles both TextMeshPro texts and legacy UI Text. Any other Graphic has no text and
            // is skipped.
            string s = g is TMP_Text tmp ? tmp.text : g is Text txt ? txt.text : null;
            if (s == null || !g.enabled || string.IsNullOrWhiteSpace(s) || IsButtonLabel(g) || InSlot(g)) continue;
            texts.Add(Plain(s));
        }
        return string.Join(" | ", texts);
    }

    static bool InSlot(Component c)
    {
        // Starts at the component's own transform and walks up to the root.
        for (Transform t = c.transform; t != null; t = t.parent)
            if (t.GetComponent<InventorySlotItem>() != null) return true;
        return false;
    }

    /// <summary>
    /// Only children named "...Label" directly under a Button count as labels. ButtonText shows
    /// those labels instead.
    /// </summary>
    static bool IsButtonLabel(Component c) =>
        c.transform.parent != null && c.transform.parent.GetComponent<Button>() != null && c.name.EndsWith("Label");

    static string Slots(string view)
    {
        // Any view name other than "Storage" reads the bag.
        Inventory inv = view == "Storage" ? Game().storage : Game().inventory;
        var parts = new List<string>();
        for (int i = 0; i < Definitions.kMaxInventorySlots; i++)
        {
            InventorySlot slot = inv.GetItem(i);
            if (slot == null) continue;
            // An empty slot is listed only when it is locked. Otherwise it is left out entirely.
            if (slot.item <= Definitions.kNoInventoryItem || slot.actualItem == null) { if (slot.locked) parts.Add(i + ":locked"); continue; }
            InventoryItem it = slot.actualItem;
            // The cursed mark appears only once the item is discovered, as the player would see
            // it.
            parts.Add(i + ":" + Plain(it.Title) + (it.equipped ? "[E]" : "") + (it.discovered && it.cursed ? "[cursed]" : "")
                + (it.needPay ? "[unpaid]" : "") + (slot.locked ? "[locked]" : ""));
        }
        return parts.Count == 0 ? "(empty)" : string.Join(", ", parts);
    }

    /// <summary>
    /// Slot buttons are left out because slot and store address them by index.
    /// </summary>
    static IEnumerable<Button> Buttons(GameObject root) =>
        root.GetComponentsInChildren<Button>().Where(b => b.enabled && b.interactable && b.GetComponent<InventorySlotItem>() == null);

    static string ButtonText(Button b)
    {
        TMP_Text label = b.GetComponentsInChildren<TMP_Text>().FirstOrDefault(t => t.name.EndsWith("Label") && t.enabled);
        string text = label == null ? "" : Plain(label.text);
        // The label is shown only when it adds something. For example, a button Ok labelled "OK"
        // prints as Ok, while Buy labelled "Buy 5" prints Buy("Buy 5").
        return text.Length == 0 || string.Equals(text, b.name, StringComparison.OrdinalIgnoreCase) ? b.name : b.name + "(\"" + text + "\")";
    }

    // The map around the hero, 21x11 tiles, north up. Legend: @ hero, M monster, N townsfolk, p pet,
    // ! item, ^ trap, > exit, E egg hatcher, # wall, + door, . floor, : shop floor; seen earlier (fogged): , floor,
    // walls and doors kept; blank: never seen.
    static void Map()
    {
        GameController gc = Game();
        Player p = gc == null ? null : gc.player;
        Node[,] tiles = gc == null || gc.grid == null ? null : gc.grid.Tiles;
        // Prints a placeholder instead of throwing when no game, hero or grid exists yet.
        if (p == null || tiles == null) { Console.WriteLine("map: (none)"); return; }
        bool[,] vis = gc.grid.visibility;
        var seen = new List<string>();
        Console.WriteLine("map: around " + p.currentX + "," + p.currentY + " (x " + (p.currentX - 10) + ".." + (p.currentX + 10) + ")");
        // Rows run from y+5 down to y-5 so that north is up: 11 rows of 21 columns centred on the
        // hero.
        for (int y = p.currentY + 5; y >= p.currentY - 5; y--)
        {
            var row = new System.Text.StringBuilder();
            for (int x = p.currentX - 10; x <= p.currentX + 10; x++)
            {
                // Cells outside the grid, or holding no node, print blank.
                if (x < 0 || y < 0 || x >= tiles.GetLength(0) || y >= tiles.GetLength(1) || tiles[x, y] == null) { row.Append(' '); continue; }
                Node n = tiles[x, y];
                // The visibility array is bounds-checked on its own, since it may be missing or
                // sized differently from the tiles.
                bool visible = vis != null && x < vis.GetLength(0) && y < vis.GetLength(1) && vis[x, y];
                char c = Ground(n, visible);
                if (visible)
                {
                    // The trap shows only when the sprite on its first child is enabled.
                    if (n.trap != null && n.trap.transform.GetChild(0).GetComponent<SpriteRenderer>().enabled) { c = '^'; seen.Add("^ " + n.trap.name + " " + x + "," + y); }
                    // ItemName runs under Try and falls back to the object's name if it throws.
                    if (n.tileObject is Item item && item.gameObject.activeInHierarchy) { c = '!'; seen.Add("! " + Plain(Try(() => item.ItemName) ?? item.name) + " " + x + "," + y); }
                    else if (n.tileObject is EggHatcher) { c = 'E'; TextMeshPro tm = n.tileObject.transform.GetChild(2).GetComponent<TextMeshPro>(); seen.Add("E " + n.tileObject.name + " " + x + "," + y + (tm.gameObject.activeInHierarchy ? " timer '" + Plain(tm.text) + "'" : "")); }
                    // A unit's letter overrides any item or trap letter on the same tile.
                    if (n.unitObject != null && n.unitObject != p && n.unitObject.gameObject.activeInHierarchy)
                    {
                        Unit u = n.unitObject;
                        c = u is Npc ? 'N' : u is Pet ? 'p' : 'M';
                        seen.Add(c + " " + u.name + " " + x + "," + y + " HP " + Try(() => u.Stats.HP + "/" + u.Stats.MaxHP));
                    }
                }
                // Out of view, a trap shown on the minimap (revealed or sprung before) still shows.
                else if (n.trap != null && n.trap.gameObject.activeInHierarchy && n.trap.transform.GetChild(1).GetComponent<SpriteRenderer>().enabled) c = '^';
                // The hero's mark always wins on the hero's own tile.
                if (x == p.currentX && y == p.currentY) c = '@';
                row.Append(c);
            }
            Console.WriteLine("  |" + row + "|");
        }
        foreach (string s in seen) Console.WriteLine("  see: " + s);
    }

    static char Ground(Node n, bool visible)
    {
        // Priority is unseen, exit, door, wall, fog, then shop floor or floor. Out of view, a
        // visited exit, door or wall keeps its sign, and everything else prints ",".
        if (!visible && !n.visited) return ' ';
        if (n.exit) return '>';
        if (n.IsDoor) return '+';
        // Gold walls count as walls. So does any non-walkable tile that is neither floor nor gold
        // floor.
        if (n.IsWall || n.tileType == TileType.GoldWall || (!n.walkable && !n.IsFloor && n.tileType != TileType.GoldFloor)) return '#';
        if (!visible) return ',';
        return n.ShopFloor ? ':' : '.';
    }

    // --- small helpers ---

    static int[] Ints(string arg, int count)
    {
        // The argument must hold exactly count integers. For example, "3 4" with count 2 gives [3,
        // 4], while "3" or "3 x" gives null.
        string[] parts = arg.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        int[] values = new int[count];
        if (parts.Length != count) return null;
        for (int i = 0; i < count; i++) if (!int.TryParse(parts[i], out values[i])) return null;
        return values;
    }

    /// <summary>
    /// Null whenever reading the instance throws.
    /// </summary>
    static GameController Game() => Try(() => GameController.instance);

    /// <summary>
    /// Searches direct children only, by exact name; null when none matches.
    /// </summary>
    static GameObject Child(GameObject parent, string name)
    {
        foreach (Transform t in parent.transform) if (t.name == name) return t.gameObject;
        return null;
    }

    /// <summary>
    /// Depth-first search that includes the root itself; returns the first match.
    /// </summary>
    static GameObject Find(GameObject root, string name)
    {
        if (root == null) return null;
        if (root.name == name) return root;
        foreach (Transform t in root.transform)
        {
            GameObject found = Find(t.gameObject, name);
            if (found != null) return found;
        }
        return null;
    }

    /// <summary>
    /// Strips rich-text tags, trims, and joins lines with " / ". For example,
    /// "&lt;b&gt;Hi&lt;/b&gt;\n  there" becomes "Hi / there".
    /// </summary>
    static string Plain(string s) => s == null ? "" : Regex.Replace(Regex.Replace(s, "<[^>]*>", "").Trim(), @"\s*\n\s*", " / ");

    static T Try<T>(Func<T> f)
    {
        // Swallows any exception and returns the type's default: null, false or 0.
        try { return f(); } catch { return default(T); }
    }

    static void Guard(Action a)
    {
        try { a(); } catch (Exception e) { PrintError(e); }
    }

    // One line per distinct exception (type, message, top frame); repeats are counted.
    static void PrintError(Exception e)
    {
        // Exceptions raised through reflection arrive wrapped, so the inner one is reported
        // instead.
        if (e is System.Reflection.TargetInvocationException && e.InnerException != null) e = e.InnerException;
        string frame = (e.StackTrace ?? "").Split('\n').Select(l => l.Trim()).FirstOrDefault(l => l.Length > 0) ?? "";
        frame = Regex.Replace(frame, @" in \S*[/\\]([^/\\]+:line \d+)", " in $1");
        string key = e.GetType().Name + ": " + e.Message + " " + frame;
        errors.TryGetValue(key, out int count);
        errors[key] = count + 1;
        // Only the first occurrence prints. Main reports the repeat count after the command.
        if (count == 0) Console.WriteLine("error: " + key);
    }
}
