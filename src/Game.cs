/*
 * Runs one battle stage as a chain of rounds. GameStart resets state through Init, loads bones,
 * background and items, then sets currentRound to -1 and calls RoundStart, which takes the next
 * entry of rounds and runs the hero toward it. On arrival a shop target opens the shop and any
 * other starts the board; the board's onBoardDone, hooked in Start, calls RoundEnd, which ends the
 * game on death, grants rewards and wins after the last round, or starts the next round.
 */
using UnityEngine;
using System.Collections;

using System.Collections.Generic;
using System.Linq;
using Holoville.HOTween;
using Lanroro;



public class Game : Singleton<Game>{
	#region game values
	public HeroInfo[] rounds;
	public SceneInfo sceneInfo;
	public HeroInfo heroInfo;
	public ItemInfo[] items;
	public TerrainInfo terrainInfo;
	#endregion
	#region runtime game data
	/// <summary>
	/// Index into rounds; GameStart sets it to -1 so the first RoundStart lands on 0, and
	/// turnsLabel shows it plus one.
	/// </summary>
	public int currentRound = 0;
	public int coins = 0;
	public int exp = 0;
	public Board board;
	public Body hero;
	public Target target;
	public tk2dSprite backgroundSprite;
	public SpriteRenderer backbarSprite;
	public NumberLabel turnsLabel;
	public NumberLabel coinsLabel;
	public NumberLabel dropsLabel;
	public List<ItemInfo> drops = new List<ItemInfo>();
	public float expRate = 1.0f;
	public ItemsManager itemsManager;
	#endregion
	
	
	#region UI
	public GameSetting settingDialog;
	public WinDialog winDialog;
	public Dialog loseDialog;
	public BattleShopMenu shopMenu;
	public Transform menus;
	public Transform textPos;
	public Transform bossComing;
	public UIGrid headGrids;
	#endregion
	
	#region background objects
	public GameBackground background;
	#endregion
	

	
	/// <summary>
	/// The running hero-run sequence; cleared when it completes and killed by Init so its update
	/// callbacks stop moving the target.
	/// </summary>
	public Sequence moveSeq;
	
	void Start(){
		board.onBoardDone += () => {
			StartCoroutine(RoundEnd());
		};
	}
	public void Init(){
		bossComing.gameObject.SetActive(false);
		terrainInfo = sceneInfo.GetTerrainInfo();
		rounds = sceneInfo.GetRoundsHero().ToArray();
		hero.info = heroInfo;
		if(moveSeq != null){
			HOTween.Kill(moveSeq);
			moveSeq = null;
		}
		expRate = 1.0f;
		coins = 0;
		exp = 0;
		coinsLabel.Number = coins;
		turnsLabel.Number = 1;
		drops.Clear();
		dropsLabel.Number = drops.Count;
		GuideDefines.pInitGame.Apply(gameObject);
		
		// The 1.76-unit strip is split by round count and given rounds.Length+1 icons: hero in
		// slot 0, monsters in slots 1 to Length-1, boss last. Example: 4 rounds give 0.44-wide
		// cells holding hero, three monsters and boss.
		headGrids.cellWidth = 1.76f/rounds.Length;
		// Stops any tween left on the hero icon, which RunToTarget moves toward each round's slot.
		if(headGrids.items.Count > 0){
			HOTween.Kill(headGrids.items[0]);
		}
		headGrids.Enlarge(rounds.Length+1);
		headGrids.GetItem<SpriteRenderer>(0).sprite = ResHelper.GetSprite("battle-ico-"+heroInfo.data.id);
		for(int i=1;i < rounds.Length; ++i){
			headGrids.GetItem<SpriteRenderer>(i).sprite = ResHelper.GetSprite("battle-ico-monster");
		}
		headGrids.GetItem<SpriteRenderer>(rounds.Length).sprite = ResHelper.GetSprite("battle-ico-boss");
	}
	public IEnumerator GameStart(){
		Init();
		yield return StartCoroutine(ResHelper.LoadHeroBones());
		// Bones for every round's body load under the Monster group, the same group ClearResources
		// releases.
		yield return StartCoroutine(ResHelper.LoadBones(System.Array.ConvertAll<HeroInfo, string>(
			rounds, delegate(HeroInfo info) {
				return info.bone;
			}), "Monster"));
		
		if(background != null){
			Destroy(background.gameObject);
		}
		ResourceRequest request = Resources.LoadAsync(terrainInfo.background);
		yield return request;
		background = ((GameObject)GameObject.Instantiate(request.asset)).GetComponent<GameBackground>();
		background.transform.parent = this.transform;
		background.transform.localPosition = Vector3.zero;
		AudioManager.Play(terrainInfo.bgm, true, 1.0f);
		hero.Init();
		board.cm1.Clear();
		board.cm1.SetHost(hero);
		board.cm1.Init();
		
		board.cm2.hidden = true;
		itemsManager.Init();
		foreach(ItemInfo info in items){
			itemsManager.AddItem(info);
		}
		
		// The hero enters each stage at full hp, refreshing only when a change was needed.
		if(hero.hp != hero.hpMax.IntValue){
			hero.hp = hero.hpMax.IntValue;
			hero.Refresh();
		}
		currentRound = -1;
		RoundStart();
	}
	public void GameOver(){
		Debug.Log("Game Over!!!!!!");
		Menus.Show(loseDialog);
		loseDialog.HideButton(0, sceneInfo.ticket != 0);		
		
		SingletonAuto<FlurryManager>.Instance.LogEvent("level_end", 
			new Dictionary<string, string>(){
				{"difficulty", sceneInfo.desc.difficulty.ToString()},
				{"level", sceneInfo.desc.level.ToString()},
				{"heroLevel", heroInfo.level.ToString()},
				{"heroJob", heroInfo.id.ToString()},
				{"won", "0"}
			});
		
	}
	/// <summary>
	/// Old level, exp and stats are read before drops, carried items, money and exp are granted and
	/// saved, and the new values after, so the dialog can show the difference.
	/// </summary>
	public void GameWin(){
		Debug.Log("Game Win!!!!!!");
		
		winDialog.itemInfos = drops;
		winDialog.coins = coins;
		winDialog.exp = exp;
		winDialog.oldLevel = heroInfo.level;
		winDialog.oldExp = heroInfo.GetExpProgress();
		winDialog.oldAtk = heroInfo.atk.initial.RoundToInt();
		winDialog.oldHp = heroInfo.hp.initial.RoundToInt();
		winDialog.oldDef = heroInfo.def.initial.RoundToInt();
		
		foreach(ItemInfo item in drops){
			UserData.Instance.itemMgr.AddItem(item.id, item.quantity);
		}
		
		// Unused battle items whose carry effect is add_at_end_round go back to the player's
		// inventory.
		foreach(ItemInfo item in  itemsManager.GetLeftItems()){
			if(item.desc.carryEffect == items_carry_effect.add_at_end_round){
				UserData.Instance.itemMgr.AddItem(item.id, item.quantity);
			}
		}
		sceneInfo.UnlockNext();
		UserData.Instance.AddMoney(coins);
		UserData.Instance.heroMgr.currentHeroInfo.AddExp(exp);
		UserData.Save();
		
		winDialog.newLevel = heroInfo.level;
		winDialog.newExp = heroInfo.GetExpProgress();
		winDialog.newAtk = heroInfo.atk.initial.RoundToInt();
		winDialog.newHp = heroInfo.hp.initial.RoundToInt();
		winDialog.newDef = heroInfo.def.initial.RoundToInt();
		
		Menus.Show(winDialog);
		
		// The upgrade event and level-up guide fire only when the granted exp changed the level.
		if(winDialog.newLevel != winDialog.oldLevel){
			SingletonAuto<FlurryManager>.Instance.LogEvent("hero_upgrade", 
				new Dictionary<string, string>{
					{"job", heroInfo.id.ToString()},
					{"level", winDialog.newLevel.ToString()}
				});
			
			GuideDefines.onHeroLevelUp(heroInfo);
		}
		
		SingletonAuto<FlurryManager>.Instance.LogEvent("level_end", 
			new Dictionary<string, string>(){
				{"difficulty", sceneInfo.desc.difficulty.ToString()},
				{"level", sceneInfo.desc.level.ToString()},
				{"heroLevel", winDialog.oldLevel.ToString()},
				{"heroJob", heroInfo.id.ToString()},
				{"won", "1"}
			});
			
		
	}
	public void RoundStart(){
		currentRound ++;
		turnsLabel.Number = (currentRound+1);
		target.info = rounds[currentRound];
		target.Init();
		StartCoroutine(RunToTarget());
	}
	public IEnumerator RunToTarget(){
		SmoothMoves.AnimationStateSM bone = hero.bone["run01"];
		bone.speed = 1;
		hero.bone.PlayCrossFade("run01", 0.1f);
		
		float speed = 1.35f;
		
		float maxBoneSpeed = 2.0f;
		float meter = UnityEngine.Random.Range(7, 10);
		// Bone speed ramps 1 to 2 over 30% of the run, holds 2 for 50% and returns to 1 over 20%,
		// averaging 0.3*1.5+0.5*2+0.2*1.5 = 1.75, the factor here. Random.Range's integer overload
		// gives 7, 8 or 9 meters; 8 meters at 1.35*1.75 = 2.3625 per second take about 3.39 s.
		float duration = meter / (speed * ((1+maxBoneSpeed)*0.25f+maxBoneSpeed*0.5f));
		
		target.content.localPosition = new Vector3(meter, 0, 0);
		// Each tween update moves target and background by this frame's run distance; on overshoot
		// d shrinks by the deficit so the target stops at x 0, e.g. meter 0.03 with d 0.05 gives d
		// 0.03.
		System.Action move = () => {	
			float d = speed * bone.speed * Time.smoothDeltaTime ;
			
			meter -= d;
			if(meter < 0){
				d += meter;
				meter = 0;
			}
			target.content.localPosition -= new Vector3(d, 0);
			background.Move(-d);
		};
		Sequence seq = new Sequence(new SequenceParms().OnComplete(()=>{
			moveSeq = null;
		}));
		seq.Append(HOTween.To(bone, duration*0.3f, new TweenParms().Prop("speed", maxBoneSpeed)
			.Ease(EaseType.Linear).OnUpdate(()=>{
			move();
		})));
		seq.Append(HOTween.To(bone, duration*0.5f, new TweenParms().Prop("speed", maxBoneSpeed)
			.Ease(EaseType.Linear).OnUpdate(()=>{
			move();
		})));
		seq.Append(HOTween.To(bone, duration*0.2f, new TweenParms().Prop("speed", 1.0f)
			.Ease(EaseType.Linear).OnUpdate(()=>{
			move();
		})));
		seq.Play();
		moveSeq = seq;
		
		// The hero icon slides to the slot of the round being entered, offset -0.1 in z, over the
		// run duration.
		HOTween.To(headGrids.items[0], duration, "localPosition",
			headGrids.items[currentRound+1].localPosition - new Vector3(0,0,0.1f), false, EaseType.EaseInOutSine, 0.0f);
		
		yield return new WaitForSeconds(duration);
		
		hero.bone.PlayCrossFade("idle01", 0.1f);
		if(target.isShop()){
			OpenShop();
		}else{
			if(target.body.info.isBoss){
				bossComing.gameObject.SetActive(true);
				// Eight toggles 0.3 s apart flash the banner for 2.4 s, ending at alpha 1 before
				// it is hidden.
				int alpha = 1;
				bossComing.UpdateAlpha(alpha, true);
				for(int i=0; i < 8; ++i){
					yield return new WaitForSeconds(0.3f);
					alpha = 1- alpha;
					bossComing.UpdateAlpha(alpha, true);
				}
				bossComing.gameObject.SetActive(false);
			}
			board.StartBoard();
		}
		
	}
	
	/// <summary>
	/// Credits the defeated target: non-negative coins with a 0.5 s label count-up, its item drop,
	/// and exp scaled by expRate and rounded. A positive heal is waited on instead of the coin
	/// delay; shop targets give nothing.
	/// </summary>
	public IEnumerator FillBouns(){
		float wait = 0;
		if(!target.isShop()){
			if(target.body.info.coins >= 0){
				coins += target.body.info.coins;
				wait = 0.5f;
				HOTween.To(coinsLabel, wait, "Number", coins);
			}
			if(target.body.info.item != null){
				drops.Add(target.body.info.item);
				dropsLabel.Number = drops.Count;
				AudioManager.Play(target.body.info.item.desc.pickupSound);
			}
			exp += (target.body.info.exp*expRate).RoundToInt();
			if(target.body.info.heal > 0){
				yield return StartCoroutine(hero.Heal(target.body.info.heal));
			}else if(wait > 0){
				yield return new WaitForSeconds(wait);
			}
		}
	}
	
	public void BonusItem(ItemInfo itemInfo){
		drops.Add(itemInfo);
		dropsLabel.Number = drops.Count;
	}
	/// <summary>
	/// On the last round the rewards finish before GameWin reads them; otherwise they run alongside
	/// the next round, which starts after statuses are cleared.
	/// </summary>
	public IEnumerator RoundEnd(){
		if(hero.dead){
			GameOver();
			
			yield break;
		}
		
		var co = StartCoroutine(FillBouns());
		
		
		if(currentRound == rounds.Length - 1){
			yield return co;
			GameWin();
			yield break;
		}
		
		hero.statusManager.RemoveAllStatus();
		
		RoundStart();
	}
	
	public void OnClickSettings(){
		settingDialog.SetAnim(MenuAnimType.scaleIn, MenuAnimType.scaleOut);
		Time.timeScale = 0;
		Menus.Show(settingDialog);
	}
	
	public void ClearResources(){
		hero.statusManager.Clear();
		board.cm1.Clear();
		target.Clear();
		ResHelper.ClearBones("Monster");
	}
	
	
	public void OpenShop(){
		shopMenu.Clear();
		shopMenu.items = sceneInfo.GetGoodsList();
		shopMenu.SetAnim(MenuAnimType.moveIn, MenuAnimType.moveOut);
		shopMenu.onDismiss += OnShopDimiss;
		shopMenu.onClose += OnShopClose;
		Menus.Show(shopMenu);
	}
	
	/// <summary>
	/// Only selectedIndex 1 buys the chosen goods when the menu is dismissed.
	/// </summary>
	void OnShopDimiss(Menu menu){
		if(shopMenu.selectedIndex == 1){
			CollectShopItems();
		}
		
	}
	void CollectShopItems(){
		int count = shopMenu.selectedItemInfos.Count;
		int money = 0;
		int gems = 0;
		foreach(ItemInfo info in shopMenu.selectedItemInfos){
			money += info.money;
			gems += info.diamond;
		}
		
		// If total money or diamonds exceed the balance, the whole purchase is dropped: nothing is
		// charged, animated or logged.
		if(money > UserData.Instance.money){
			return;
		}
		if(gems > UserData.Instance.diamond){
			return;
		}
		AudioManager.Play("se-gold");
		UserData.Instance.ConsumeMoney(money);
		UserData.Instance.ConsumeDiamond(gems);
		UserData.Save();
		
		for(int i=0; i < count; ++i){
			ItemInfo itemInfo = shopMenu.selectedItemInfos[i];
			Transform itemT = shopMenu.selectedItemsWindow.grid.GetItem(i);
			
			itemT.gameObject.SetActive(false);
			GameItem gameItem = GameItem.Create(itemInfo);
			Vector3 startPos = itemT.position;
			// Each item moves 1 unit plus 0.5 per index toward negative z, so item 2 sits 2 units
			// off and items keep distinct depths.
			startPos.z = startPos.z - 1.0f- i * 0.5f;
			gameItem.transform.position = startPos;
			gameItem.Refresh();
			Sequence seq = new Sequence(new SequenceParms().OnComplete(()=>{
				drops.Add(itemInfo);
				dropsLabel.Number = drops.Count;
			}));
			// Items start 0.1 s apart, then move and shrink for 0.35 s and fade for 0.5 s, joining
			// drops when their sequence completes. Item 2 finishes at 1.05 s, before its object is
			// destroyed at 3 s.
			seq.AppendInterval(i*0.1f);
			
			float t = seq.duration;
			Vector3 endPos = GameObject.Find("Drops/Sprite").transform.position;
			
			endPos.z = startPos.z;
			seq.Insert(t, HOTween.To(gameItem.transform, 0.35f, "position", endPos, false, EaseType.EaseOutSine,0.0f));
			seq.Insert(t, HOTween.To(gameItem.transform, 0.35f, "localScale", new Vector3(0.5f, 0.5f, 1.0f), false, EaseType.EaseOutSine,0.0f));
			seq.Append(UIExtensions.FadeOut(gameItem.transform, 0.5f, EaseType.EaseOutSine));
			
			seq.Play();
			
			
			
			
			Destroy(gameItem.gameObject, 3.0f);
		}
		
		
		SingletonAuto<FlurryManager>.Instance.LogEvent("battle_shop", 
				new Dictionary<string, string>(){
					{"difficulty", Singleton<Game>.Instance.sceneInfo.desc.difficulty.ToString()},
					{"level", Singleton<Game>.Instance.sceneInfo.desc.level.ToString()},
					{"heroLevel", Singleton<Game>.Instance.heroInfo.level.ToString()},
					{"heroJob", Singleton<Game>.Instance.heroInfo.id.ToString()},
					{"items", count.ToString()},
					{"money", money.ToString()},
					{"diamonds", gems.ToString()}
				});
			
		
	}
	
	/// <summary>
	/// Index 1 skips this shop round; any other choice starts the board against the current target.
	/// </summary>
	void OnShopClose(Menu menu){
		if(shopMenu.selectedIndex == 1){
			StartCoroutine(SkipTarget());
		}else{
			board.StartBoard();
		}
	}
	
	/// <summary>
	/// Plays the target's death, then RoundEnd; FillBouns credits nothing because the target is a
	/// shop.
	/// </summary>
	IEnumerator SkipTarget(){
		yield return StartCoroutine(target.body.Die());
		StartCoroutine(RoundEnd());
	}
	
}
