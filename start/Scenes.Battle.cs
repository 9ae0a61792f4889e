/*
 * Builds the battle part of the scene in code and wires each menu's fields and handlers to the
 * objects it creates. BuildBattle loads the game data first, because BattleParts.Prefabs reads its
 * terrain and hero tables to register the prefabs the battle instantiates. It then builds the
 * level map, the prepare menu and the Game object under menus. World fills Game with its top bar,
 * board, two card hands, hero, target and item slots. Next come the win, lose, shop and settings
 * menus, each assigned to a field of Game. BattleParts holds the small builders for labels,
 * captions, grid windows, templates and rows. Game is deactivated last, once all its parts exist.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Unit = AnimationUnit.EffectType;

/// <summary>
/// The battle: the level map, the prepare menu, the Game (board, hero, target, item slots, top bar),
/// its dialogs (win, lose, shop, settings) and the prefabs it loads (Card, Body, GameItem, anims,
/// text effects, terrain backgrounds, monster bones).
/// </summary>
public static partial class Scenes
{
    public static void BuildBattle(Transform menus)
    {
        var data = Lanroro.FileManager.LoadEncryptResourceObject<Model.Data>("data");
        BattleParts.Prefabs(data);

        // Menus built with Build.Menu expose a content transform, and every control of the menu is
        // placed under it.
        var levels = Build.Menu<LevelsMenu2>("LevelsMenu2", menus);
        Build.Button("BackButton", levels.content, -8, 4, levels.OnClickBack);
        levels.nodesWindow = BattleParts.Window("Map", levels.content, -4, 0, 2);
        // The map lies in front of the menu guides' boxes (Scenes.Guides.cs): the new game's guide
        // has no page on it and leaves the first stage to the player's tap.
        levels.nodesWindow.transform.localPosition = new Vector3(-4, 0, -900);
        // The node is built inside the map's grid, then made the grid's hidden template, which is
        // cloned for each entry shown.
        var node = Build.Image("Node", levels.nodesWindow.grid.transform, "map-node-1");
        Build.UIText("No", node.transform, 0, -0.7f);
        BattleParts.Template(levels.nodesWindow, node.transform);

        // Game is created before the prepare menu, because prepare.game and all the dialog fields
        // below refer to it.
        var game = Build.Add<Game>("Game", menus);
        var prepare = Build.Menu<PrepareMenu>("PrepareMenu", menus);
        var content = prepare.content;
        prepare.game = game;
        Build.Button("BackButton", content, -8, 4, prepare.Back);
        // Caption puts a localised Text child on the button whose keyword is the English word
        // passed, here "Start".
        BattleParts.Caption(Build.Button("StartButton", content, 6, -4, prepare.OnClickStart).transform, "Start");
        prepare.titleText = Build.UIText("Title", content, 0, 4);
        prepare.ticketText = Build.UIText("Ticket", content, 3.2f, 4);
        Build.Image("TicketIcon", prepare.ticketText.transform, "icon-ticket", -0.7f, 0);
        prepare.coinsLabel = BattleParts.UILabel("Coins", content, 6, 4, "icon-coins");
        prepare.diamondsLabel = BattleParts.UILabel("Gems", content, 6, 3, "icon-gems");
        prepare.itemsWindow = BattleParts.Window("Items", content, -6, 0.5f, 3);
        // The items row is built inside the window's grid and then hidden as its template, the
        // same way the map node is.
        BattleParts.Template(prepare.itemsWindow, BattleParts.Row(prepare.itemsWindow.grid.transform).transform);

        BattleParts.World(game);

        var win = Build.Menu<WinDialog>("WinDialog", menus);
        content = win.content;
        BattleParts.Caption(Build.Image("Title", content, "title-victory", 0, 4).transform, "Victory");
        win.coinsLabel = BattleParts.UILabel("Coins", content, -3, 2.5f, "icon-coins");
        win.expLabel = BattleParts.UILabel("Exp", content, -3, 1.5f, "icon-exp");
        // Stat places a caption at x 1.5 and returns the value text at x 3, so each stat line
        // reads "Lv", "ATK", "HP", "DEF" beside its number, one unit lower each.
        win.levelText = BattleParts.Stat("Level", content, 2.5f, "Lv");
        win.atkText = BattleParts.Stat("Atk", content, 1.5f, "ATK");
        win.hpText = BattleParts.Stat("Hp", content, 0.5f, "HP");
        win.defText = BattleParts.Stat("Def", content, -0.5f, "DEF");
        // ExpBar is a Slider, so Show prints it as "value" followed by the bar's number.
        win.expSlider = Build.Add<Slider>("ExpBar", content, 3, -1.5f);
        win.levelUpGo = Build.Image("LevelUp", content, "txt-level-up", 5.5f, 2.5f).gameObject;
        // The drops window uses cells of width 1.2, against 3 for the item rows, because each cell
        // holds only an icon.
        win.itemsWindow = BattleParts.Window("Drops", content, -4, -2.5f, 1.2f);
        BattleParts.Template(win.itemsWindow, BattleParts.Icon(win.itemsWindow.grid.transform, true));
        BattleParts.Caption(Build.Button("OKButton", content, 0, -4, win.OnClickOK).transform, "OK");
        game.winDialog = win;

        var lose = Build.Menu<Dialog>("LoseDialog", menus);
        // The lose menu is a plain Dialog with a DefeatDialog added to the same object. The defeat
        // title and the Buttons object belong to the DefeatDialog.
        var defeat = lose.gameObject.AddComponent<DefeatDialog>();
        defeat.lostTitle = Build.Image("LostTitle", lose.content, "title-defeat", 0, 1).gameObject;
        BattleParts.Caption(defeat.lostTitle.transform, "Defeat");
        defeat.button = Build.Obj("Buttons", lose.content, 0, -3);
        // Retry and back are built without a click handler here. They sit under the Buttons object
        // at -2 and 2 from it and are kept in lose.buttons, index 0 retry and 1 back.
        lose.buttons = new[] { Build.Button("RetryButton", defeat.button.transform, -2, 0), Build.Button("BackButton", defeat.button.transform, 2, 0) };
        BattleParts.Caption(lose.buttons[0].transform, "Retry");
        BattleParts.Caption(lose.buttons[1].transform, "Back");
        game.loseDialog = lose;

        var shop = Build.Menu<BattleShopMenu>("BattleShopMenu", menus);
        content = shop.content;
        BattleParts.Caption(Build.Image("Title", content, "title-shop", 0, 4).transform, "Shop");
        shop.itemsWindow = BattleParts.Window("Goods", content, -6, 1, 3);
        BattleParts.Template(shop.itemsWindow, BattleParts.Row(shop.itemsWindow.grid.transform).transform);
        shop.selectedItemsWindow = BattleParts.Window("Selected", content, -3, -2.5f, 1.2f);
        BattleParts.Template(shop.selectedItemsWindow, BattleParts.Icon(shop.selectedItemsWindow.grid.transform, false));
        shop.moneyLabel = BattleParts.UILabel("Money", content, 4, -2, "icon-coins");
        shop.diamondLabel = BattleParts.UILabel("Diamond", content, 4, -3, "icon-gems");
        BattleParts.Caption(Build.Button("BuyButton", content, 6, -4, shop.OnClickBuy).transform, "Buy");
        // The fight button carries the caption key "Attack".
        BattleParts.Caption(Build.Button("FightButton", content, -6, -4, shop.OnClickFight).transform, "Attack");
        game.shopMenu = shop;

        var setting = Build.Menu<GameSetting>("GameSetting", menus);
        BattleParts.Caption(Build.Image("Title", setting.content, "title-settings", 0, 2).transform, "Settings");
        BattleParts.Caption(Build.Button("LeaveButton", setting.content, -2, -1, setting.OnClickLeft).transform, "Leave");
        BattleParts.Caption(Build.Button("ResumeButton", setting.content, 2, -1, setting.OnClickRight).transform, "Resume");
        game.settingDialog = setting;

        // The settings' leave prompt must lie in front of the battle's menus.
        BuildMenuUIDialogs(menus);
        // Game is hidden once it and all its parts exist. Show skips it and its whole subtree
        // until it is activated, but Program.Find still resolves paths under it.
        game.gameObject.SetActive(false);
    }
}

/// <summary>
/// The parts BuildBattle puts together.
/// </summary>
static class BattleParts
{
    public static void World(Game game)
    {
        var t = game.transform;
        var up = Build.Obj("Anchor_Up", t, 0, 4.6f).transform;
        // The settings button is a tk2d button. A tap on it sends the OnClickSettings message to
        // the Game object, not a direct callback.
        var settings = Build.Tk2dButton("SettingButton", up, 8.5f, 0);
        Art(settings.gameObject, "btn-settings");
        settings.sendMessageTarget = game.gameObject;
        settings.SendMessageOnClickMethodName = "OnClickSettings";
        Build.Sprite("Sprite", Build.Obj("Drops", up, -8.5f, 0).transform, "battle-drops");
        // up.Find looks up the Drops object made two lines above by name, because that object was
        // not kept in a variable.
        game.dropsLabel = Label("Number", up.Find("Drops"), 0.6f, 0);
        Build.Sprite("CoinsIcon", up, "icon-coins", -6.8f, 0);
        game.coinsLabel = Label("Coins", up, -6.2f, 0);
        Build.Sprite("RoundIcon", up, "battle-round", -4.8f, 0);
        game.turnsLabel = Label("Round", up, -4.2f, 0);
        game.headGrids = Build.Add<UIGrid>("HeadGrids", up, -1, 0);
        // The head grid's template is hidden by hand, as Template does for the windows' grids.
        game.headGrids.template = Build.Sprite("Head", game.headGrids.transform, "battle-ico-monster").transform;
        game.headGrids.template.gameObject.SetActive(false);
        game.bossComing = Build.Sprite("BossComing", t, "battle-boss-coming", 0, 1).transform;
        // The boss warning text gets an outline and a LangText component, so its "BOSS" text is
        // localised like the captions.
        var warning = Build.TextMesh("Text", game.bossComing);
        warning.text = "BOSS";
        warning.gameObject.AddComponent<TextOutline>();
        warning.gameObject.AddComponent<LangText>();
        // TextPos sits 5 units nearer than the board, at z -5.
        game.textPos = Build.Obj("TextPos", t, 0, 2, -5).transform;
        Build.Add<CameraShake>("Camera", t);

        var board = Build.Add<Board>("Board", t);
        // The side argument mirrors the buff rows at x = -6 * side. CM1 with side 1 puts them at
        // -6, and CM2 with side -1 puts them at 6. CM1's centre is at y -3.6, CM2's at 3.8.
        board.cm1 = Hand("CM1", board.transform, -3.6f, -0.6f, 1);
        board.cm2 = Hand("CM2", board.transform, 3.8f, 0.6f, -1);
        var fight = Build.Tk2dButton("FightButton", board.transform, 6.5f, -3.6f);
        Art(fight.gameObject, "btn-fight");
        // The fight button and the mode selector belong to CM1 only. Both are hidden once wired.
        board.cm1.fightButton = fight.gameObject;
        var selector = Build.Tk2dButton("ModeSelector", board.transform, -6.5f, -3.6f).gameObject.AddComponent<ModelSelector>();
        selector.options = new[] { Build.Sprite("Green", selector.transform, "mode-green").gameObject, Build.Sprite("Blue", selector.transform, "mode-blue").gameObject };
        board.cm1.modeSelector = selector;
        fight.gameObject.SetActive(false);
        selector.gameObject.SetActive(false);
        game.board = board;

        // With side -1 the hero's bone, shadow and hud sit at x -4. Its statuses use CM1's two
        // buff rows.
        game.hero = Fighter("Hero", t, -1);
        game.hero.statusManager.buffPos1 = board.cm1.buffPos1;
        game.hero.statusManager.buffPos2 = board.cm1.buffPos2;
        // The target gets an empty Content object and the second hand, CM2, not a Fighter body.
        game.target = Build.Add<Target>("Target", t);
        game.target.content = Build.Obj("Content", game.target.transform).transform;
        game.target.cm = board.cm2;

        var items = Build.Add<ItemsManager>("Items", t, -8.2f, 0);
        items.slots = new Transform[3];
        for (int i = 0; i < 3; i++)
        {
            // Slots stack downward at y = 0.5 - 1.2 * i: 0.5, -0.7 and -1.9.
            items.slots[i] = Build.Tk2dButton("Slot" + i, items.transform, 0, 0.5f - 1.2f * i).transform;
            Art(items.slots[i].gameObject, "item-slot");
        }
        game.itemsManager = items;
    }

    /// <summary>
    /// One side's cards: the hand around Center (dealt from StartPos), the field, the buff rows
    /// (benefits above), the weight and the played card's name.
    /// </summary>
    static CardsManager Hand(string name, Transform parent, float y, float nameY, int side)
    {
        var cm = Build.Add<CardsManager>(name, parent);
        // DeckPos sits on Center, and StartPos is 8 units along x from it. Both follow Center when
        // the hand is placed at y.
        cm.center = Build.Obj("Center", cm.transform, 0, y).transform;
        cm.deckPos = Build.Obj("DeckPos", cm.center).transform;
        cm.startPos = Build.Obj("StartPos", cm.center, 8).transform;
        cm.fieldPos = Build.Obj("Field", cm.transform).transform;
        cm.buffPos1 = Build.Obj("Buffs1", cm.transform, -6 * side, 1.2f).transform;
        cm.buffPos2 = Build.Obj("Buffs2", cm.transform, -6 * side, 0.2f).transform;
        cm.weightText = Build.TextMesh("Weight", cm.transform, 2.5f, 0);
        // The weight and played-card name texts exist from the start but are hidden.
        cm.weightText.gameObject.SetActive(false);
        cm.cardNameText = Build.TextMesh("CardName", cm.transform, 0, nameY);
        cm.cardNameText.gameObject.SetActive(false);
        return cm;
    }

    /// <summary>
    /// A fighter on side -1 (the hero, left) or 1 (the enemies, right): bone position with the
    /// damage point, hud with hp bar and numbers, shadow, statuses.
    /// </summary>
    static Body Fighter(string name, Transform parent, int side)
    {
        var body = Build.Add<Body>(name, parent);
        body.gameObject.AddComponent<StatusManager>();
        // Every part of the body is offset by 4 * side on x. The hero on side -1 sits at -4, and
        // the Body prefab on side 1 at 4.
        body.bonePos = Build.Obj("BonePos", body.transform, 4 * side, -0.6f).transform;
        // DM is a child of BonePos, so the damage point moves with the bone position.
        body.dm = Build.Obj("DM", body.bonePos).transform;
        body.shadow = Build.Sprite("Shadow", body.transform, "battle-shadow", 4 * side, -0.7f).gameObject;
        body.hud = Build.Obj("Hud", body.transform, 4 * side, 2.4f).transform;
        Build.Sprite("HpBack", body.hud, "battle-hp-back", 0, 0.4f);
        // The hp bar is a clipped sprite at the same point as HpBack, above the hp number.
        body.hpProgress = Build.Add<tk2dClippedSprite>("HpBar", body.hud, 0, 0.4f);
        body.hpLabel = Label("Hp", body.hud, 0, 0);
        Build.Sprite("AtkIcon", body.hud, "icon-atk", -0.9f, -0.4f);
        body.atkLabel = Label("Atk", body.hud, -0.5f, -0.4f);
        Build.Sprite("DefIcon", body.hud, "icon-def", 0.5f, -0.4f);
        body.defLabel = Label("Def", body.hud, 0.9f, -0.4f);
        return body;
    }

    public static void Prefabs(Model.Data data)
    {
        // Each prefab is built as a parentless object and then registered by name with
        // Build.Prefab.
        var card = Build.Add<Card>("Card");
        Build.Box(card.gameObject, 0.8f, 1.2f);
        // The card's 0.8 by 1.2 box and tk2dUIItem make it tappable. Having no pointer click
        // handler, a click on a card falls back to the item's SimulateClick.
        card.gameObject.AddComponent<tk2dUIItem>();
        card.cardAnimMgr = card.gameObject.AddComponent<CardAnimation>();
        card.backGo = Build.Sprite("Back", card.transform, "card-back").gameObject;
        var front = Build.Obj("Front", card.transform).transform;
        card.frontGo = front.gameObject;
        card.bgSprite = Build.Sprite("Bg", front, "card5");
        card.tileSprite = Build.Sprite("Tile", front, "card-slash", 0, 0.1f);
        card.weightSprite = Build.Sprite("Weight", front, "numbers_1", -0.3f, 0.45f);
        card.nameText = Build.TextMesh("Name", front, 0, -0.45f);
        card.maskSprite = Build.Sprite("Mask", card.transform, "card5");
        card.selectSprite = Build.Sprite("Select", card.transform, "card-selected");
        Build.Prefab("Card", card.gameObject);

        // The Body prefab is a fighter built on side 1 with no parent.
        Build.Prefab("Body", Fighter("Body", null, 1).gameObject);

        var item = Build.Add<GameItem>("GameItem");
        item.bgGo = Build.Sprite("Bg", item.transform, "item-bg").gameObject;
        item.runeSprite = Build.Sprite("Rune", item.transform, "rune");
        item.sprite = Build.Sprite("Sprite", item.transform, "icon-potion");
        item.qualitySprite = Build.Sprite("Quality", item.transform, "quality1");
        item.presentSprite = Build.Sprite("Present", item.transform, "icon-potion");
        Build.Prefab("GameItem", item.gameObject);

        // Placeholder effects for the anim names the data uses, each unit of another kind.
        Anim("attack01", Unit.bone_attack01, Unit.hit_shake);
        Anim("skill01", Unit.bone_chant01, Unit.act_aim, Unit.hit);
        Anim("combo01", Unit.bone_special_attack, Unit.fly_everyone, Unit.hit_shake);
        // The drop burst sprite gets a MeshFilter and a JingleObject whose change is (0.1, 0), and
        // is registered under "anims/Drops".
        var drops = Build.Sprite("Drops", null, "battle-drops-burst").gameObject;
        drops.AddComponent<MeshFilter>();
        drops.AddComponent<JingleObject>().change = new Vector2(0.1f, 0);
        Build.Prefab("anims/Drops", drops);
        foreach (var effect in new[] { "physic", "critical", "magic", "heal", "miss" })
        {
            var text = Build.Add<TextEffect>(effect);
            text.textMesh = text.gameObject.AddComponent<tk2dTextMesh>();
            // Only "miss" starts with text, "Miss". The other four start empty. Heal is green and
            // physic white; critical, magic and miss are red, so Show prints " (green)" or "
            // (red)" for them.
            text.textMesh.text = effect == "miss" ? "Miss" : string.Empty;
            text.textMesh.color = effect == "heal" ? Color.green : effect == "physic" ? Color.white : Color.red;
            Build.Prefab("effects/texts/" + effect, text.gameObject);
        }

        // One background prefab is built for each terrain entry, named after its background and
        // registered under "bgs/".
        foreach (var terrain in data.terrainCsvs.Values)
        {
            var name = terrain.background;
            var bg = Build.Add<GameBackground>(name);
            // The sky is pushed back to z 20, behind both floors at z 10 and 5.
            Build.Sprite("Sky", bg.transform, "bg-" + name, 0, 0).transform.localPosition = new Vector3(0, 0, 20);
            // The far strip moves at 0.3 with 3 pieces spaced 3 to 6 apart, at z 10. The near
            // strip moves at 1 with 4 pieces spaced 2 to 4 apart, at z 5.
            bg.floors = new[] { Strip(bg.transform, "Far", name, 0.3f, 3, 3, 6, 10), Strip(bg.transform, "Near", name, 1, 4, 2, 4, 5) };
            Build.Prefab("bgs/" + name, bg.gameObject);
        }

        // The monsters' bones (the menus register the heroes').
        foreach (var hero in data.heroCsvs.Values)
        {
            if (Resources.Load<GameObject>(ResHelper.bonePath + hero.bone) == null)
            {
                Build.Prefab(ResHelper.bonePath + hero.bone, Scenes.BonePrefab(hero.bone, "slash"));
            }
        }
    }

    static Floor Strip(Transform parent, string name, string bg, float speed, int num, float min, float max, float z)
    {
        // Each strip starts at x -10, y -1 and the given depth, with a Cursor child.
        var floor = Build.Add<Floor>(name, parent, -10, -1, z);
        floor.cursor = Build.Obj("Cursor", floor.transform).transform;
        // For background "cave", the Far strip uses "bg-cave-far1" and "bg-cave-far2".
        floor.images = new[] { "bg-" + bg + "-" + name.ToLower() + "1", "bg-" + bg + "-" + name.ToLower() + "2" };
        floor.speed = speed;
        floor.num = num;
        floor.minDistance = min;
        floor.maxDistance = max;
        return floor;
    }

    static void Anim(string name, params Unit[] types)
    {
        // The package's sequence holds one unit per type, in the order given, each a child named
        // after its type.
        var package = Build.Add<AnimationPackage>(name);
        package.animSequence = types.Select(type =>
        {
            var unit = Build.Add<AnimationUnit>(type.ToString(), package.transform);
            unit.type = type;
            // The effect sprite is named "fx-" plus the type name.
            unit.effect = Build.Sprite("Effect", unit.transform, "fx-" + type).gameObject;
            if (type == Unit.act_aim)
            {
                // Only the aim unit gets an "origin" child, half a unit to the left of its effect.
                Build.Obj("origin", unit.effect.transform, -0.5f, 0);
            }
            // Every unit waits 0.2 and is destroyed 0.3 after, whatever its type.
            unit.waitTime = 0.2f;
            unit.delayDestoryTime = 0.3f;
            unit.audios = new List<AudioUnit>();
            // The aim unit has no sound. A hit's sound starts 0.1 early, and every other unit's
            // sound 0.05 late.
            if (type != Unit.act_aim)
            {
                unit.audios.Add(new AudioUnit { audio = new AudioClip { name = "se-" + type }, delayTime = type == Unit.hit ? -0.1f : 0.05f });
            }
            return unit;
        }).ToArray();
        Build.Prefab("anims/" + name, package.gameObject);
    }

    static void Art(GameObject go, string sprite)
    {
        // A SpriteRenderer is used, so Show prints these buttons as [sprite name].
        go.AddComponent<SpriteRenderer>().sprite = Build.Art(sprite);
    }

    static NumberLabel Label(string name, Transform parent, float x, float y)
    {
        var label = Build.TextMesh(name, parent, x, y).gameObject.AddComponent<NumberLabel>();
        // The NumberLabel is given the TextMesh that Build.TextMesh created on the same object.
        label.testMesh = label.GetComponent<TextMesh>();
        return label;
    }

    public static NumberLabel UILabel(string name, Transform parent, float x, float y, string icon)
    {
        // The icon sits 0.7 to the left of the number.
        Build.Image(name + "Icon", parent, icon, x - 0.7f, y);
        var label = Build.UIText(name, parent, x, y).gameObject.AddComponent<NumberLabel>();
        // Same as Label, but on a UI Text rather than a TextMesh.
        label.text = label.GetComponent<Text>();
        return label;
    }

    public static Text Stat(string name, Transform parent, float y, string caption)
    {
        Build.UIText(name + "Name", parent, 1.5f, y).text = caption;
        return Build.UIText(name, parent, 3, y);
    }

    /// <summary>
    /// A localised label on a button or title.
    /// </summary>
    public static void Caption(Transform parent, string key)
    {
        var text = Build.UIText("Text", parent);
        // The text starts out as the key itself, and LangTextUI holds the same key as its keyword.
        text.text = key;
        text.gameObject.AddComponent<LangTextUI>().keyword = key;
    }

    public static UIGridWindow Window(string name, Transform parent, float x, float y, float cellWidth)
    {
        var window = Build.Add<UIGridWindow>(name, parent, x, y);
        window.grid = Build.Add<UIGrid>("Grid", window.transform);
        // Cell width sets the grid's spacing: 3 for item rows, 2 for map nodes, 1.2 for icons.
        window.grid.cellWidth = cellWidth;
        return window;
    }

    /// <summary>
    /// The grid clones this hidden item for each one it shows.
    /// </summary>
    public static void Template(UIGridWindow window, Transform item)
    {
        window.grid.template = item;
        // Hiding the template keeps it off screen and out of Show's output; only its clones
        // appear.
        item.gameObject.SetActive(false);
    }

    public static Transform Icon(Transform parent, bool quantity)
    {
        var icon = Build.Image("Item", parent, "icon-potion");
        // Drops pass true and get a quantity text at (0.3, -0.4); the shop's selected icons pass
        // false and have none.
        if (quantity)
        {
            Build.UIText("Quantity", icon.transform, 0.3f, -0.4f);
        }
        return icon.transform;
    }

    /// <summary>
    /// A PrepareItem row: the item's frames and icon, name, description, and owned count or price.
    /// </summary>
    public static PrepareItem Row(Transform parent)
    {
        var t = Build.Image("PrepareItem", parent, "prepare-item-bg").transform;
        var row = t.gameObject.AddComponent<PrepareItem>();
        // Rune, icon and quality frames are stacked at the same point (-0.8, 0.6) and drawn over
        // each other.
        row.runeImage = Build.Image("Rune", t, "rune", -0.8f, 0.6f);
        row.iconImage = Build.Image("Icon", t, "icon-potion", -0.8f, 0.6f);
        row.qualityImage = Build.Image("Quality", t, "quality1", -0.8f, 0.6f);
        row.checkGo = Build.Image("Check", t, "check", 0.8f, 0.6f).gameObject;
        row.quantityLabel = Build.UIText("Quantity", t, -0.4f, 0.2f).gameObject.AddComponent<NumberLabel>();
        row.quantityLabel.text = row.quantityLabel.GetComponent<Text>();
        row.nameText = Build.UIText("Name", t, 0, -0.2f);
        row.descText = Build.UIText("Description", t, 0, -0.6f);
        // The owned count and the coin and gem prices share the bottom line at y -1.
        row.ownGo = Build.Obj("Own", t, 0, -1);
        row.ownText = Build.UIText("Text", row.ownGo.transform);
        row.coinsGo = Build.Image("Coins", t, "icon-coins", -0.4f, -1).gameObject;
        row.coinsText = Build.UIText("Text", row.coinsGo.transform, 0.6f, 0);
        row.diamondsGo = Build.Image("Diamonds", t, "icon-gems", -0.4f, -1).gameObject;
        row.diamondsText = Build.UIText("Text", row.diamondsGo.transform, 0.6f, 0);
        return row;
    }
}
