using UnityEngine;

/// <summary>
/// The engine's part of the scene files: builds in code the objects the game's code looks up.
/// Each area adds its objects in its own file (Scenes.MenuUI.cs, Scenes.Battle.cs, ...).
/// </summary>
public static partial class Scenes
{
    public static void Register()
    {
        Engine.RegisterScene("Main", BuildMain);
        BuildTestScenes();
    }

    public static void BuildMain()
    {
        var menus = Build.Add<Menus>("Menus").transform;
        BuildMenuUI(menus);
        BuildBattle(menus);
        BuildSkills(menus);
        BuildGuides();
        var videos = Build.Add<RewardVideos>("RewardVideos");
        videos.rewardGems = 5;
        videos.rewardCoins = 100;
    }
}
