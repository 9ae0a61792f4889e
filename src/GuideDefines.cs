/*
 * Static hooks shared by every guide. Fixed GuidePoints are applied when game screens or turns
 * reach them, a by-name table holds dynamic points, and event delegates let guides react to the
 * game. Each delegate starts as an empty lambda, so invoking it works even with no subscribers.
 * Being static, all of this persists for the whole run.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class GuideDefines : MonoBehaviour {
	public static GuidePoint pEnterMainMenu = new GuidePoint();
	public static GuidePoint pEnterSkillMenu = new GuidePoint();
	public static GuidePoint pEnterLevelMap = new GuidePoint();
	public static GuidePoint pEnterPrepareMenu = new GuidePoint();
	public static GuidePoint pNewTurn = new GuidePoint();
	public static GuidePoint pNewTurn2 = new GuidePoint();
	public static GuidePoint pInitGame = new GuidePoint();
	public static GuidePoint pChooseCard = new GuidePoint();
	public static GuidePoint pBeforeFight = new GuidePoint();
	public static GuidePoint pUseItem = new GuidePoint();
	public static GuidePoint pUseItemDone = new GuidePoint();
	public static GuidePoint pEnterRumeMenu = new GuidePoint();
	public static GuidePoint pEnterShopMenu = new GuidePoint();
	
	/// <summary>
	/// Filled by Guide.DyPoint and read by GuideManager.Update.
	/// </summary>
	public static Dictionary<string, GuidePoint> dynamicGuidePoints = new Dictionary<string, GuidePoint>();
	
	public static Action<GameObject> onEnterMenu = (GameObject obj) => {};
	public static Action<HeroInfo> onHeroLevelUp = (HeroInfo obj) => {};
	public static Action onNewTurn = () => {};
	public static Action<string, GameObject> onFeatureUnlock = (string feature, GameObject target) => {};
}
