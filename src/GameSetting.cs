/*
 * Pause-style menu for a dungeon run: the right button restores time scale 1 and closes with
 * selectedIndex 1. The left button asks for confirmation, and on choice 0 closes with
 * selectedIndex 0 and calls the previous PrepareMenu's EndBattle(false).
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class GameSetting : Menu
{
    public int selectedIndex;
    public void OnClickRight()
    {
        selectedIndex = 1;
        Time.timeScale = 1;
        Back();
    }
    
    public void OnClickLeft()
    {
        var dialog = Menus.NewMenu<NormalDialog>();
        dialog.Set(Languege.GetString("ExitDungeonTitle"), Languege.GetString("ExitDungeon"), Languege.GetString("Yes"), Languege.GetString("No"));
        dialog.onClose += (Menu m) => { if (dialog.selectedIndex == 0) { selectedIndex = 0; Back(); Menus.GetPrevMenu<PrepareMenu>().EndBattle(false); } };
        dialog.SetAnim(MenuAnimType.moveIn, MenuAnimType.moveOut);
        Menus.Show(dialog);
    }
}
