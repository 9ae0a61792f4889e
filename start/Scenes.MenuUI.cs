using System.Linq;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The title (GameStart), the main menu with its hero picker and feature buttons, the loading,
/// dark and exit dialog menus, Tips, AudioManager, ResHelper and the heroes' bone prefabs; and the
/// test and demo scenes.
/// </summary>
public static partial class Scenes
{
    // Hero bones of data.json (heroes 1..3) with the clip name stem of their combo.
    static readonly string[][] heroBones = { new[] { "Warrior", "slash" }, new[] { "Hunter", "shoot" }, new[] { "Mage", "cast" } };

    public static void BuildMenuUI(Transform menus)
    {
        // GameData loads the tables and the language in its Awake, before any label's Start.
        if (Object.FindObjectOfType<GameData>() == null)
        {
            Build.Add<GameData>("GameData");
        }
        if (Camera.main == null)
        {
            Build.Add<Camera>("Main Camera", null, 0, 0, -10);
        }
        foreach (var bone in heroBones)
        {
            Build.Prefab(ResHelper.bonePath + bone[0], BonePrefab(bone[0], bone[1]));
        }
        Build.Add<ResHelper>("ResHelper");
        Build.Add<AudioManager>("AudioManager");
        var tips = Build.Add<Tips>("Tips", null, 0, 3, -900);
        tips.text = Build.UIText("Text", tips.transform);
        tips.text.gameObject.SetActive(false);

        // The title lies in front of the menus; its collider covers the screen, so it takes the
        // tap and keeps the exit prompt's ray from reaching nothing.
        var title = Build.Add<GameStart>("GameStart", null, 0, 0, -1000);
        Build.Box(title.gameObject, 20, 12);
        title.gameObject.AddComponent<SpriteRenderer>().sprite = Build.Art("title-bg");
        var tap = title.gameObject.AddComponent<tk2dUIItem>();
        tap.sendMessageTarget = title.gameObject;
        tap.SendMessageOnClickMethodName = "OnClick";
        title.preloadFonts = new Font[0];
        title.background = Build.Add<GameBackground>("Background", title.transform, 0, -3);
        var floor = Build.Add<Floor>("Floor", title.background.transform, -9);
        floor.cursor = Build.Obj("Cursor", floor.transform).transform;
        floor.images = new[] { "title-brick" };
        floor.num = 8;
        floor.minDistance = 2;
        floor.maxDistance = 3;
        floor.speed = 1;
        Build.Sprite("Logo", title.transform, "title-logo", 0, 2);
        title.tapStart = Build.Sprite("TapStart", title.transform, "tap-start", 0, -1);
        title.tapStart.gameObject.AddComponent<LangImage>();

        var main = Build.Menu<MainMenu>("MainMenu", menus);
        var c = main.GetComponent<Menu>().content;
        Build.Image("CoinsIcon", c, "icon-coins", -8, 4.5f);
        main.coinsLabel = Label("Coins", c, -7, 4.5f, "{0:0}");
        Build.Image("DiamondsIcon", c, "icon-gems", -5, 4.5f);
        main.diamondsLabel = Label("Diamonds", c, -4, 4.5f, "{0:0}");
        main.levelLabel = Label("Level", c, -7, 3, "Lv {0}");
        main.levelLabel.gameObject.AddComponent<LangNumberLabel>();
        main.expSlider = Build.Image("Exp", c, "exp-bar", -7, 2.4f).gameObject.AddComponent<Slider>();
        main.atkLabel = Label("Atk", c, -7, 1.6f, "ATK {0:0}");
        main.defLabel = Label("Def", c, -7, 1, "DEF {0:0}");
        main.hpLabel = Label("Hp", c, -7, 0.4f, "HP {0:0}");
        main.bonePos = Build.Obj("BonePos", c, -3, -1.5f).transform;
        main.herosWindow = Window("Heros", c, -2, -3.5f, 1.5f);
        for (int i = 1; i <= heroBones.Length; i++)
        {
            var head = Build.Image("Hero" + i, main.herosWindow.grid.transform, "head-" + i);
            head.gameObject.AddComponent<Button>();
            Build.Image("Checkmark", head.transform, "checkmark", 0.3f, -0.3f);
            main.herosWindow.grid.items.Add(head.transform);
        }
        main.skillsButton = TextButton("SkillsButton", c, 4, 1, "Skills").gameObject;
        main.skillsButton.AddComponent<NextMenuButton>().nextMenuName = "SkillsMenu";
        main.runeButton = TextButton("RuneButton", c, 5.5f, 1, "Runes").gameObject;
        main.runeButton.AddComponent<NextMenuButton>().nextMenuName = "RuneMenu";
        // The shop and pvp menus are not in the game's code: these buttons only show.
        main.shopButton = TextButton("ShopButton", c, 7, 1, "Shop").gameObject;
        main.pvpButton = Build.Button("PvpButton", c, 8.5f, 1).gameObject;
        TextButton("PlayButton", c, 6, -3.5f, "Play").onClick.AddListener(main.PlayDungeon);
        menus.GetComponent<Menus>().startMenu = main.GetComponent<Menu>();

        c = Build.Menu<Menu>("DarkMenu", menus).content;
        Build.Image("Dark", c, "dark").color = new Color(0, 0, 0, 0.5f);
        BuildMenuUIDialogs(menus);
    }

    /// <summary>
    /// The loading menu and the exit dialog, which must lie in front of every other menu: BuildMain
    /// may call this last instead (BuildMenuUI then skips it).
    /// </summary>
    public static void BuildMenuUIDialogs(Transform menus)
    {
        if (menus.Find("NormalDialog") != null)
        {
            menus.Find("LoadingMenu").SetAsLastSibling();
            menus.Find("NormalDialog").SetAsLastSibling();
            return;
        }
        var c = Build.Menu<Menu>("LoadingMenu", menus).content;
        Build.Image("Loading", c, "loading").gameObject.AddComponent<LangImageUI>();
        Build.UIText("Text", c, 0, -1).text = "Loading...";
        c.Find("Text").gameObject.AddComponent<LangTextUI>();

        var dialog = Build.Menu<NormalDialog>("NormalDialog", menus);
        c = dialog.content;
        Build.Image("Frame", c, "dialog-frame");
        dialog.titleText = Build.UIText("Title", c, 0, 2);
        dialog.descriptionText = Build.UIText("Description", c, 0, 1);
        var yes = Build.Button("Button1", c, -1.5f, -1.5f);
        var no = Build.Button("Button2", c, 1.5f, -1.5f);
        dialog.button1Text = Build.UIText("Text", yes.transform);
        dialog.button2Text = Build.UIText("Text", no.transform);
        dialog.buttons = new[] { yes, no };
    }

    static Button TextButton(string name, Transform parent, float x, float y, string keyword)
    {
        var button = Build.Button(name, parent, x, y);
        Build.UIText("Text", button.transform).text = keyword;
        button.transform.Find("Text").gameObject.AddComponent<LangTextUI>();
        return button;
    }

    /// <summary>
    /// A bone model as ResHelper loads it: the clips the code plays, and the "GD" (ground) and
    /// "DM" (damage) bones, in the model's pixel units.
    /// </summary>
    public static GameObject BonePrefab(string name, string combo)
    {
        var anim = Build.Add<SmoothMoves.BoneAnimation>(name);
        anim.clips = new[] { "idle01", "run01", "attack01", "attack02", "chant01", "special01", "special02" }
            .Concat(new[] { "01", "02", "03" }.Select(n => combo + n)).ToArray();
        Build.Obj("GD", anim.transform);
        Build.Obj("DM", anim.transform, 0, 70);
        return anim.gameObject;
    }

    public static void BuildTestScenes()
    {
        Engine.RegisterScene("TestBones", () =>
        {
            Build.Add<Camera>("Main Camera", null, 0, 0, -10);
            foreach (var bone in heroBones)
            {
                BonePrefab(bone[0], bone[1]);
            }
            Build.Add<TestBones>("TestBones");
        });
        Engine.RegisterScene("tk2dDemo", () =>
        {
            Build.Add<Camera>("Main Camera", null, 0, 0, -10);
            var spinner = Build.Sprite("Spinner", null, "tk2d-logo").gameObject;
            spinner.AddComponent<tk2dDemoButtonController>();
            var reload = Build.Add<tk2dDemoReloadController>("ReloadController").gameObject;
            DemoButton("SpinLeftButton", -3, spinner, "SpinLeft", "Spin Left");
            DemoButton("SpinRightButton", -1, spinner, "SpinRight", "Spin Right");
            DemoButton("StopButton", 1, spinner, "StopSpinning", "Stop");
            DemoButton("ReloadButton", 3, reload, "Reload", "Reload");
        });
    }

    static void DemoButton(string name, float x, GameObject target, string method, string label)
    {
        var item = Build.Tk2dButton(name, null, x, -3);
        item.sendMessageTarget = target;
        item.SendMessageOnClickMethodName = method;
        item.gameObject.AddComponent<tk2dTextMesh>().text = label;
    }
}
