using System;
using System.Reflection;
using UnityEngine;

/// <summary>
/// The game in this process, on a fresh save: the engine and the statics that outlive a scene are
/// reset, then the start's Main scene is loaded.
/// </summary>
public static class World
{
    public static string Start()
    {
        var save = Play.NewSave();
        Environment.SetEnvironmentVariable("GAME_SAVE_DIR", save);
        Environment.SetEnvironmentVariable("GAME_TIME_SERVER", Environment.GetEnvironmentVariable("GAME_TIME_SERVER") ?? Play.NoTimeServer);
        Engine.Reset();
        typeof(UserData).GetField("file", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
        Languege.STRINGS = null;
        // Guide points and events are static: guides of an earlier game must not answer them.
        foreach (var field in typeof(GuideDefines).GetFields(BindingFlags.Public | BindingFlags.Static))
        {
            if (field.FieldType == typeof(GuidePoint))
            {
                field.SetValue(null, new GuidePoint());
            }
        }
        GuideDefines.dynamicGuidePoints.Clear();
        GuideDefines.onEnterMenu = go => { };
        GuideDefines.onHeroLevelUp = hero => { };
        GuideDefines.onNewTurn = () => { };
        GuideDefines.onFeatureUnlock = (feature, go) => { };
        Soomla.Store.StoreEvents.OnCurrencyBalanceChanged = null;
        Soomla.Store.StoreEvents.OnMarketPurchase = null;
        ChartboostSDK.Chartboost.didDisplayRewardedVideo = null;
        ChartboostSDK.Chartboost.didDismissRewardedVideo = null;
        ChartboostSDK.Chartboost.didCompleteRewardedVideo = null;
        Scenes.Register();
        Engine.LoadLevel("Main");
        Engine.Frame(1f / 30);
        return save;
    }
}
