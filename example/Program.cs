using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text;
using UnityEngine;

/// <summary>
/// Does the engine's part: builds the game's scene as the scene file would, runs its frames on the
/// stand-in engine, takes one action a line from standard input and prints the screen after each.
/// </summary>
public static class Program
{
    public static void Main(string[] args)
    {
        // With no argument, prefs go to prefs.txt in the working directory; Build treats a null
        // path as memory only.
        Build(args.Length > 0 ? args[0] : "prefs.txt");
        Engine.Run(2);
        Console.Write(Draw());
        string line;
        // Ends when a script calls Application.Quit, which sets Engine.QuitRequested, or when
        // standard input runs out.
        while (!Engine.QuitRequested && (line = Console.ReadLine()) != null)
        {
            Act(line);
            // Notices are checked right after the action and before any frames run, because they
            // can hide again as time passes.
            foreach (GameObject notice in new[] { GameController.Instance.lackGoldObj, GameController.Instance.commingObj }.Where(o => o.activeSelf))
                Console.WriteLine("notice: " + notice.name);
            Engine.Run(2);
            Console.Write(Draw());
        }
        // Also reached when input simply ends, so the shutdown and its saving happen either way.
        Engine.Quit();
    }

    /// <summary>Clears the engine and builds the scene; PlayerPrefs live in prefsPath (null: memory only).</summary>
    public static void Build(string prefsPath)
    {
        // This must come first: every GameObject made below registers itself with the engine that
        // this call has just cleared.
        Engine.Reset(prefsPath);
        // AddComponent runs Awake at once, so each singleton's Instance is set in the order of
        // these lines.
        Make<RuntimeUtil>("RuntimeUtil").gameObject.AddComponent<AudioSource>();
        Make<User>("User");
        GameController game = Make<GameController>("GameController");
        game.gameObject.AddComponent<AudioSource>();
        Make<AndroidHub>("AndroidHub");
        Make<AdsManager>("AdsManager");
        Map map = Make<Map>("Map");
        Make<Camera>("camera").gameObject.AddComponent<tk2dCamera>();

        // Four themes; every array below is indexed by theme number and must keep User's
        // THEME_COUNT of 4.
        int[] themes = { 0, 1, 2, 3 };
        game.bgs = themes.Select(i => new AudioClip { name = "bg" + i }).ToArray();
        game.SCs = themes.Select(i => new tk2dSpriteCollection { spriteCollection = new tk2dSpriteCollectionData { name = "theme" + i } }).ToArray();
        game.Anims = themes.Select(i => new tk2dSpriteAnimation
        {
            name = "anim" + i,
            clips = new[] { "merge", "gold0", "gold1", "gold2" }.Select(c => new tk2dSpriteAnimationClip { name = c, length = 0.5f }).ToArray(),
        }).ToArray();
        game.banners = themes.Select(i =>
        {
            Banner banner = Make<Banner>("banner" + i);
            // Banner's Awake has already run inside Make, so Awake cannot yet see themeIdx or the
            // sprites set after it.
            banner.themeIdx = i;
            banner.gameObject.AddComponent<tk2dSprite>();
            banner.borderObj = Make<tk2dSprite>("border" + i).gameObject;
            banner.infoObj = Make<tk2dSprite>("info" + i).gameObject;
            return banner;
        }).ToArray();

        AdsButton ads = Make<AdsButton>("adsLinkObject");
        // Set before Fill, which only fills null fields, so these animators stay as wired here.
        ads.anim = Make<tk2dSpriteAnimator>("adsAnim");
        Fill(ads);
        game.adsLinkObject = ads;
        GiftBox gift = Make<GiftBox>("giftLinkObject");
        gift.fxAnim = Make<tk2dSpriteAnimator>("fxAnim");
        gift.goldAnim = Make<tk2dSpriteAnimator>("goldAnim");
        Fill(gift);
        game.giftLinkObject = gift;

        map.goldPrefab = Make<tk2dSprite>("gold").gameObject;
        // Uses the first theme's set, which holds the gold0 to gold2 clips.
        map.goldPrefab.AddComponent<tk2dSpriteAnimator>().Library = game.Anims[0];
        // Kept inactive so GameObject.Find skips it; clones start inactive too, since Instantiate
        // copies activeSelf.
        map.goldPrefab.SetActive(false);
        Fill(map);
        Fill(game);
        game.storyObjs = new[] { map.boardObj.GetComponent<tk2dSprite>() };
        game.langObjs = new[] { game.optionObject, game.resultObject, game.quitObject, game.restartObject, game.creditObject, game.helpObject, game.menuObject, game.optionSoundObject };
    }

    static T Make<T>(string name) where T : Component, new()
    {
        // The object exists before the component is added, so Awake already sees its gameObject.
        return new GameObject(name).AddComponent<T>();
    }

    // Sets each unset public object, sprite, text mesh and sound to one named after its field.
    static void Fill(object target)
    {
        // Only null fields are set, which keeps anything wired earlier in Build; fields of other
        // types stay null.
        foreach (FieldInfo f in target.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance).Where(f => f.GetValue(target) == null))
        {
            if (f.FieldType == typeof(GameObject))
                f.SetValue(target, Make<tk2dSprite>(f.Name).gameObject);
            else if (f.FieldType == typeof(tk2dSprite) || f.FieldType == typeof(tk2dTextMesh))
                f.SetValue(target, typeof(GameObject).GetMethod("AddComponent").MakeGenericMethod(f.FieldType).Invoke(new GameObject(f.Name), null));
            else if (f.FieldType == typeof(AudioClip))
                f.SetValue(target, new AudioClip { name = f.Name });
        }
    }

    /// <summary>One typed action: a key, a drag on the board, or a click that sends a method to an object.</summary>
    public static void Act(string line)
    {
        // Empty entries are dropped, so repeated spaces are harmless and a blank line does
        // nothing.
        string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        KeyCode key;
        if (words.Length == 0)
            return;
        // Key names are tried first, and Enum.TryParse also accepts numbers, so a word such as "2"
        // is taken as a key code.
        if (Enum.TryParse(words[0], out key))
            Engine.Press(key);
        else if (words[0] == "drag")
            Drag(float.Parse(words[1]), float.Parse(words[2]));
        else
        {
            int dot = words[0].IndexOf('.');
            // A bare method name goes to the GameController; "name.Method" goes to the first
            // active object with that name.
            GameObject target = dot < 0 ? GameController.Instance.gameObject : GameObject.Find(words[0].Substring(0, dot));
            if (target == null)
                Console.Error.WriteLine("no object " + words[0].Substring(0, dot));
            else
                target.SendMessage(words[0].Substring(dot + 1), words.Length > 1 ? (object)int.Parse(words[1]) : null);
        }
    }

    // Presses on the board, moves by (dx, dy) screen pixels and lets go, as Unity does for a collider.
    static void Drag(float dx, float dy)
    {
        GameObject board = Map.Instance.gameObject;
        Input.mousePosition = new Vector3(Screen.width / 2f, Screen.height / 2f, 0);
        board.SendMessage("OnMouseDown");
        // A frame between steps lets the game see the press before the move and the move before
        // the release.
        Engine.Frame();
        Input.mousePosition += new Vector3(dx, dy, 0);
        board.SendMessage("OnMouseOver");
        Engine.Frame();
        board.SendMessage("OnMouseUp");
    }

    /// <summary>The screen: open popups by sprite name, the help icons and sound button while open, the HUD, the menu or result panel, and the board.</summary>
    public static string Draw()
    {
        GameController g = GameController.Instance;
        StringBuilder s = new StringBuilder();
        GameObject[] popups = { g.optionObject, g.resultObject, g.quitObject, g.restartObject, g.creditObject, g.helpObject, g.menuObject };
        string open = string.Join(" ", popups.Where(p => p.activeSelf).Select(p => p.GetComponent<tk2dSprite>().CurrentSprite.name));
        s.AppendLine("popups: " + (open.Length == 0 ? "none" : open));
        if (g.helpObject.activeSelf)
        {
            // infoObjs is private and read by reflection, so renaming it breaks this only at run
            // time.
            List<tk2dSprite> icons = (List<tk2dSprite>)typeof(GameController).GetField("infoObjs", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(g);
            s.AppendLine("help: " + string.Join(", ", icons.Prepend(g.helpTitleSprite).Select(i => i.CurrentSprite.name)));
        }
        if (g.optionObject.activeSelf)
            s.AppendLine("option: " + g.optionSoundObject.GetComponent<tk2dSprite>().CurrentSprite.name);
        s.AppendLine("score " + g.scoreText.text + " best " + g.bestScoreText.text + " gold " + g.goldText.text + " level " + g.levelSprite.CurrentSprite.name);
        if (g.menuObject.activeSelf)
            s.AppendLine("menu: " + (g.playSprite.gameObject.activeSelf ? g.playSprite.CurrentSprite.name : "-") + " "
                + (g.menuLevelText.gameObject.activeSelf ? g.menuLevelText.text : g.menuGoldSprite.gameObject.activeSelf ? g.menuGoldText.text : "-"));
        if (g.resultObject.activeSelf)
        {
            GameObject[] links = { g.giftLinkObject.gameObject, g.gameLinkSprite.gameObject, g.adsLinkObject.gameObject, g.rateLinkSprite.gameObject, g.themeLinkSprite.gameObject };
            // Only the first active link, in this order, is listed.
            GameObject link = links.FirstOrDefault(o => o.activeSelf);
            tk2dSprite sprite = link == null ? null : link.GetComponent<tk2dSprite>();
            s.AppendLine("result: score " + g.resultScoreText.text + " gold " + g.resultGoldText.text + " link " + (sprite ? sprite.CurrentSprite.name : link ? link.name : "none"));
        }
        for (int y = 0; y < 4; y++)
        {
            for (int x = 0; x < 4; x++)
            {
                // cells is indexed [row, column]; row 0 prints first.
                Tile t = Map.Instance.cells[y, x];
                // A hidden tile prints as "."; a tile holding a coin gets "$"; each cell is padded
                // to four characters.
                s.Append((t.unitSpr.gameObject.activeSelf ? t.val + (t.goldAnim ? "$" : "") : ".").PadRight(4));
            }
            s.AppendLine();
        }
        return s.ToString();
    }
}
