/*
 * Builds the skill card menu, the skill upgrade menu and the rune menu under the shared menus
 * transform; BuildMain runs it after BuildMenuUI, which makes the MainMenu that the Back buttons
 * of the skill and rune menus lead to. The card grid, the power-up grid and the materials grid
 * each get one child in their items list. Label, Window and Back build the number labels, grid
 * windows and back buttons, and BuildMenuUI also uses Label and Window.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The skills menu (a row of cards, each with its power-up buttons), the skill upgrade menu, the
/// rune menu and the MenuIcon prefab. The main menu's SkillsButton and RuneButton lead here by
/// NextMenuButton (Scenes.MenuUI.cs); the Back buttons lead to the main menu.
/// </summary>
public static partial class Scenes
{
    public static void BuildSkills(Transform menus)
    {
        // One MenuIcon object does two jobs: it is registered here as the "MenuIcon" prefab, and
        // at the end of this method it becomes the template of the rune bag grid.
        var iconPrefab = IconPrefab();
        Build.Prefab("MenuIcon", iconPrefab.gameObject);
        // MainMenu must already be under menus. If it is not, Find gives null and the GetComponent
        // call throws.
        var mainMenu = menus.Find("MainMenu").GetComponent<Menu>();

        var skills = Build.Menu<SkillsMenu>("SkillsMenu", menus);
        var content = skills.GetComponent<Menu>().content;
        Back(content, mainMenu);
        skills.coinsLabel = Label("Coins", content, 6, 4, "{0:0}");
        Build.Image("CoinsIcon", content, "icon-coins", 5, 4);
        skills.window = Window("Cards", content, -9, 1, 6);
        // The card grid holds this single SkillButton as its item, and the card's own Buttons grid
        // holds a single PowerUpSkillButton.
        var card = Build.Obj("SkillButton", skills.window.grid.transform).AddComponent<SkillButton>();
        skills.window.grid.items.Add(card.transform);
        card.frameImage = Build.Image("Frame", card.transform, "card2", 0, 1.5f);
        card.iconImage = Build.Image("Icon", card.transform, "card-sunder", 0, 1.5f);
        card.nameText = Build.UIText("Name", card.transform, 0, 0.5f);
        card.descriptionText = Build.UIText("Description", card.transform, 0, -0.5f);
        card.buttonsGrid = Build.Add<UIGrid>("Buttons", card.transform, -2.2f, -1.7f);
        card.buttonsGrid.cellWidth = 1.1f;
        var powerUp = Build.Button("PowerUpSkillButton", card.buttonsGrid.transform, 0, 0);
        powerUp.gameObject.AddComponent<PowerUpSkillButton>();
        card.buttonsGrid.items.Add(powerUp.transform);

        var upgrade = Build.Menu<UpgradeSkillMenu>("UpgradeSkillMenu", menus);
        content = upgrade.GetComponent<Menu>().content;
        upgrade.titleImage = Build.Image("Title", content, "title-power-up", 0, 3.5f);
        upgrade.nameText = Build.UIText("Name", content, 0, 2.5f);
        upgrade.descriptionText = Build.UIText("Description", content, 0, 1.5f);
        // The materials grid holds a single MaterialIcon built from the same quality, sprite and
        // quantity parts as MenuIcon, but with no button.
        upgrade.materialsGrid = Build.Add<UIGrid>("Materials", content, -1, -0.5f);
        upgrade.materialsGrid.cellWidth = 1.2f;
        var material = Build.Obj("MaterialIcon", upgrade.materialsGrid.transform).AddComponent<MaterialIcon>();
        upgrade.materialsGrid.items.Add(material.transform);
        material.qualitySprite = Build.Image("Quality", material.transform, "quality1");
        material.sprite = Build.Image("Sprite", material.transform, "icon-coins");
        material.quantityText = Build.UIText("Quantity", material.transform, 0, -0.6f);
        upgrade.confirmButton = Build.Button("ConfirmButton", content, 1.5f, -2.5f);
        upgrade.confirmText = Build.UIText("Text", upgrade.confirmButton.transform);
        upgrade.closeButton = Build.Button("CloseButton", content, -1.5f, -2.5f);

        var rune = Build.Menu<RuneMenu>("RuneMenu", menus);
        content = rune.GetComponent<Menu>().content;
        Back(content, mainMenu);
        rune.atkLabel = Label("Atk", content, 5, 3, "ATK {0:0}");
        rune.defLabel = Label("Def", content, 5, 2, "DEF {0:0}");
        rune.hpLabel = Label("Hp", content, 5, 1, "HP {0:0}");
        rune.suitsText = Build.UIText("Suits", content, 5, -0.5f);
        var slots = Build.Obj("Slots", content, -3, 1.5f).transform;
        // The six slots lie on a circle of radius 1.6 around Slots and run clockwise from the top.
        // Slot 0 is at 90 degrees, (0, 1.6); slot 1 at 30 degrees, about (1.39, 0.8); slot 3 at
        // -90 degrees, (0, -1.6).
        rune.slots = new Transform[6];
        for (int i = 0; i < 6; ++i)
        {
            // Slot i sits where its frame, turned by -60 degrees a slot, points.
            var angle = (90 - i * 60) * Mathf.Deg2Rad;
            rune.slots[i] = Build.Obj("Slot" + i, slots, 1.6f * Mathf.Cos(angle), 1.6f * Mathf.Sin(angle)).transform;
        }
        rune.window = Window("Bag", content, -7, -3, 1.2f);
        rune.window.grid.template = iconPrefab.transform;
    }

    /// <summary>
    /// The MenuIcon prefab: a button with a back frame (empty slots) and, in Content, the rune
    /// frame, the art, the quality frame and the count.
    /// </summary>
    static MenuIcon IconPrefab()
    {
        // The button's own image is a blank hit area, so taps on the icon reach it.
        var image = Build.Image("MenuIcon", null, "icon-back");
        image.sprite = null;
        image.gameObject.AddComponent<Button>();
        var icon = image.gameObject.AddComponent<MenuIcon>();
        icon.backImage = Build.Image("Back", image.transform, "icon-back");
        icon.content = Build.Obj("Content", image.transform);
        icon.rune = Build.Image("Rune", icon.content.transform, "rune");
        icon.sprite = Build.Image("Sprite", icon.content.transform, "icon-coins");
        icon.qualitySprite = Build.Image("Quality", icon.content.transform, "quality1");
        icon.quantityText = Build.UIText("Quantity", icon.content.transform, 0.3f, -0.3f);
        return icon;
    }

    /// <summary>
    /// Puts a NumberLabel on a new UIText and gives it that text and a format string such as "ATK
    /// {0:0}".
    /// </summary>
    static NumberLabel Label(string name, Transform parent, float x, float y, string format)
    {
        var text = Build.UIText(name, parent, x, y);
        var label = text.gameObject.AddComponent<NumberLabel>();
        label.text = text;
        label.format = format;
        return label;
    }

    /// <summary>
    /// The UIGridWindow and its UIGrid share one object, so callers parent grid items to the window
    /// itself.
    /// </summary>
    static UIGridWindow Window(string name, Transform parent, float x, float y, float cellWidth)
    {
        var window = Build.Add<UIGridWindow>(name, parent, x, y);
        window.grid = window.gameObject.AddComponent<UIGrid>();
        window.grid.cellWidth = cellWidth;
        return window;
    }

    /// <summary>
    /// Unlike SkillsButton and RuneButton, which set only nextMenuName, this sets the target menu
    /// directly and sets forward to false.
    /// </summary>
    static void Back(Transform content, Menu mainMenu)
    {
        var back = Build.Button("BackButton", content, -8, 4).gameObject.AddComponent<NextMenuButton>();
        back.nextMenu = mainMenu;
        back.forward = false;
    }
}
