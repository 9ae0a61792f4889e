/*
 * Represents one combatant on the board. Init copies stats from its HeroInfo, builds the deck and
 * spawns the bone animation. DrawCards refills the hand by weighted random choice. An attack first
 * resolves with the target's CalcHit, then starts the target's DoMiss or BeAttack coroutine, which
 * applies Damage, the counterattack and the drain. Per-turn modifiers live in the temp fields,
 * which ClearTempValues resets. Running animations are counted in the static AnimHelper.boardAnim.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Model;
using SmoothMoves;
using Holoville.HOTween;

public class Body : MonoBehaviour
{
	public bool testing;
	public AnimationPackage testAnimationPackage;

	public int hp;
	public PropertyFloat hpMax;
	public PropertyFloat atk;
	public PropertyFloat def;
	/// <summary>
	/// Effective miss chance is the per-turn bonus plus the base value. CalcHit compares it against
	/// Random.value, so 0.3 gives a 30% miss.
	/// </summary>
	public float dodge
	{
		get
		{
			return tempDodgeRate + bDogge;
		}
	}
	public float bDogge;

	public float crt { get { return (float)info.crt; } }
	/// <summary>
	/// Target hand size is the base amount plus the meditation bonus, minus one while Status_Ban is
	/// active. For example, 5 + 2 - 1 = 6.
	/// </summary>
	public int cardsAmount { get { return bCardsAmount + tempMeditation - (statusManager.CheckStatus(StatusType.Status_Ban) ? 1 : 0); } }
	public int bCardsAmount;
	public float baseDrawRate;

	public string boneName { get { return info.bone; } }

	public string standardCardImage { get { return info.cardImage; } }
	public string modeCardImage { get { return info.cardImage2; } }
	public string standardCardName { get { return info.cardName; } }
	public string anim1 { get { return info.desc.anim1; } }

	public string anim2 { get { return info.desc.anim2; } }

	public string modeCardName { get { return info.cardName2; } }

	/// <summary>
	/// Reads and writes the static AnimHelper.boardAnim, so the count is shared by every Body.
	/// Coroutines raise it when they start and lower it when they finish.
	/// </summary>
	public int inAnim
	{
		get { return AnimHelper.boardAnim; }
		set { AnimHelper.boardAnim = value; }
	}

	public string dodgeAnim;
	public HeroInfo info;
	public bool dead;

	public NumberLabel hpLabel;
	public NumberLabel defLabel;
	public NumberLabel atkLabel;
	public tk2dClippedSprite hpProgress;
	public SmoothMoves.BoneAnimation bone;
	public Transform bonePos;
	public Transform hud;
	public GameObject shadow;

	public float tempDefendRate = 0;
	public float tempDodgeRate = 0;
	public float tempFightBackRate = 0;
	public float tempDrainRate = 0;
	public int tempDamage = 0;
	public int tempMeditation = 0;

	private StatusManager _statusManager;
	public StatusManager statusManager
	{
		get
		{
			if (_statusManager == null)
			{
				_statusManager = GetComponent<StatusManager>();
			}
			return _statusManager;
		}
	}

	/// <summary>
	/// Starts as a no-op so it can be invoked without a null check. Init replaces it.
	/// </summary>
	public System.Action<Body, int> modeEffect = (a, b) => { };
	public List<CardInfo> deck = new List<CardInfo>();
	public List<Card> cards = new List<Card>();
	public Transform dm;

	public int fame = 1;

	/// <summary>
	/// While true, Refresh leaves the hp bar alone so the HpChangeAnim tween is not overwritten.
	/// </summary>
	private bool isHpChanging = false;

	/// <summary>
	/// Loaded from Resources once and cached for every later Create.
	/// </summary>
	public static Body bodyPrefab = null;
	public static Body Create()
	{
		if (bodyPrefab == null)
		{
			bodyPrefab = Resources.Load<Body>("Body");
		}
		var body = Instantiate(bodyPrefab) as Body;
		return body;
	}

	/// <summary>
	/// Requires info to be assigned. The deck is filled only when aiWillSpecialCard is set, taking
	/// cards with level &gt; 0 and zeroing their hand count. Otherwise the deck stays empty and
	/// every draw falls through to a standard card.
	/// </summary>
	public void Init()
	{
		info.Init();
		statusManager.Init();
		dead = false;
		shadow.SetActive(true);
		hpMax = new PropertyFloat(info.hp.IntValue);
		atk = new PropertyFloat(info.atk.IntValue);
		def = new PropertyFloat(info.def.IntValue);
		ClearTempValues();
		// ClearTempValues does not touch tempMeditation, so it is reset here.
		tempMeditation = 0;
		hp = hpMax.IntValue;
		bDogge = (float)info.dodge;
		bCardsAmount = info.cardAmount;
		baseDrawRate = info.drawRate;
		modeEffect = EffectManager.CreateModeEffect(info.modeEffect);

		deck.Clear();
		if (info.aiWillSpecialCard)
		{
			info.cardinfos.ForEach(c =>
			{
				if (c.level > 0)
				{
					c.handQuantity = 0;
					deck.Add(c);
				}
			});
		}

		hud.UpdateAlpha(1, true);
		Refresh();
		CreateBone();
	}

	public void CreateBone()
	{
		bone = ResHelper.SpawnBone(boneName);
		bone.mMeshColor = Color.white;
		// Subtracting the _GD pose puts that point of the bone at bonePos's origin. dm is placed
		// at the _DM pose relative to it.
		var gdPos = ResHelper.Instance.bonePoses[boneName + "_GD"];
		dm.localPosition = ResHelper.Instance.bonePoses[boneName + "_DM"] - gdPos;
		bonePos.localScale = new Vector3(0.015f, 0.015f, 1);
		bone.transform.parent = bonePos;
		bone.transform.localPosition = -gdPos;
		// Mirrors the bone by side through the isRight sign, and again by fame.
		bone.transform.localScale = new Vector3(fame * (info.isRight ? 1 : -1), 1, 1);
		bone.Play("idle01");
	}

	public void Refresh()
	{
		hpLabel.Number = hp;
		defLabel.Number = def.IntValue;
		atkLabel.Number = atk.IntValue;
		if (!dead)
		{
			// Compares the current value with the base value in info: green when above, red when
			// below, white when equal.
			defLabel.testMesh.color = def.IntValue > info.def.IntValue ? Color.green : def.IntValue < info.def.IntValue ? Color.red : Color.white;
			atkLabel.testMesh.color = atk.IntValue > info.atk.IntValue ? Color.green : atk.IntValue < info.atk.IntValue ? Color.red : Color.white;
		}
		if (!isHpChanging) {
			// The bar width is the fraction hp/hpMax, so 30 of 120 gives 0.25.
			hpProgress.ClipRect = new Rect(0, 0, hp * 1.0f / hpMax.IntValue, 1.0f);
		}
	}

	/// <summary>
	/// Not an iterator, so calling it sets the flag and starts the 0.5 s tween right away. On
	/// completion the flag is cleared and Refresh snaps the labels and bar.
	/// </summary>
	public IEnumerator HpChangeAnim()
	{
		isHpChanging = true;
		return 
			HOTween.To(hpProgress, 0.5f, new TweenParms().Prop("ClipRect", new Rect(0, 0, hp * 1.0f / hpMax.IntValue, 1.0f)).OnComplete(() =>
			{
				isHpChanging = false;
				Refresh();
			}))
			.WaitForCompletion();
	}

	public void DrawCards()
	{
		// Captured before the loop because each DrawCard grows cards. With a hand size of 5 and 2
		// cards held, three are drawn. The meditation bonus lasts for this draw only.
		var validAmount = cards.Count;
		for (var i = 0; i < cardsAmount - validAmount; i++)
		{
			DrawCard();
		}
		tempMeditation = 0;
	}

	public void DrawCard()
	{
		// Roulette selection. One roll r walks through the active cards, and r is reduced by each
		// card's chance that it misses. A card already in hand has its chance scaled by the copies
		// remaining: drawRate 0.2, max 3, 1 held gives 0.2·2/3 ≈ 0.133.
		var cs = deck.FindAll(c => c.active);
		if (cs.Count > 0)
		{
			var r = Random.value;
			foreach(var c in cs) {
				var p = c.handQuantity > 0 ? 
					c.drawRate * (c.maxQuantity - c.handQuantity) / c.maxQuantity : 
					c.drawRate;
				if (r < p) {
					cards.Add(c.DrawCard());
					return;
				} else {
					r -= p;
				}
			}

			// Leftover r is compared with the baseDrawRate share per deck card (inactive cards
			// included) times the number of active cards. For example, 0.5/5 · 2 = 0.2. A hit
			// picks an active card uniformly; otherwise a standard card is drawn.
			var perp = baseDrawRate / deck.Count;
			if (r < cs.Count * perp)
			{
				cards.Add(cs[Random.Range(0, cs.Count)].DrawCard());
				return;
			}
		}

		DrawStandardCard();
	}

	public void DrawStandardCard()
	{
		cards.Add(CardInfo.DrawStandardCard(standardCardImage, modeCardImage, standardCardName, modeCardName, anim1, anim2, info.desc.comboAnim));
	}

	/// <summary>
	/// Non-hero bodies scale the extra damage by propBonus. A crit passes 2 as the Damage rate,
	/// doubling the damage and showing "critical". The Damage enumerator is created here but runs
	/// inside the target's BeAttack. On a miss nothing is played.
	/// </summary>
	public HitResult AttackByExtraValue(Body target, float extraDmg = 0, IEnumerator afterEffect = null)
	{
		if (!info.desc.isHero) {
			extraDmg *= info.propBonus;
		}
		var res = target.CalcHit(this);
		if (res == HitResult.hit)
		{
			var atkType = Random.value < crt ? 2 : 1;
			StartCoroutine(PlayAttack(target, res, target.Damage(atk.IntValue + extraDmg, atkType), afterEffect));
		}
		return res;
	}

	/// <summary>
	/// Unlike AttackByExtraValue, this always plays, and PlayAttack sends a miss to DoMiss.
	/// </summary>
	public HitResult Attack(Body target, IEnumerator mainEffect, params IEnumerator[] effects)
	{
		var res = target.CalcHit(this);
		StartCoroutine(PlayAttack(target, res, mainEffect, effects));
		return res;
	}

	public IEnumerator PlayAttack(Body target, HitResult result, IEnumerator mainEffect, params IEnumerator[] effects)
	{
		// Raised and lowered in the same frame, because the target coroutines are started without
		// waiting. Those coroutines do their own counting.
		inAnim++;
		if (result == HitResult.miss)
		{
			StartCoroutine(target.DoMiss(this));
		}
		else
		{
			StartCoroutine(target.BeAttack(this, mainEffect, effects));
		}
		inAnim--;
		yield break;
	}

	public void Defend(float rate)
	{
		tempDefendRate = rate;
	}

	public void FightBack(float rate)
	{
		tempFightBackRate = rate;
	}

	public void Dodge(float rate)
	{
		tempDodgeRate = rate;
	}

	public void Meditation(int num) {
		tempMeditation = num;
	}

	public void ClearTempValues()
	{
		tempDefendRate = 0;
		tempDodgeRate = 0;
		// -1 means no counter. BeAttack fires a counter only for values of 0 or more.
		tempFightBackRate = -1;
		tempDrainRate = 0;
		tempDamage = 0;
	}

	/// <summary>
	/// The text is placed above and in front of the bone and destroyed after 1.5 s. Callers wait
	/// only 1 s.
	/// </summary>
	public IEnumerator PlayTextEffects(string effect, string text = null)
	{
		var goRoot = new GameObject().transform;
		goRoot.position = bonePos.position + new Vector3(0, 1, -3);
		goRoot.localScale = new Vector3(1.5f, 1.5f, 1);
		var go = Instantiate(Resources.Load<Transform>("effects/texts/" + effect)) as Transform;
		if (text != null) {
			var tf = go.GetComponent<TextEffect>();
			if (tf != null) {
				tf.UpdateText(text);
			}
		}
		go.transform.parent = goRoot;
		go.transform.localPosition = Vector3.zero;
		go.transform.localScale = Vector3.one;
		Destroy(goRoot.gameObject, 1.5f);
		yield return new WaitForSeconds(1.0f);
	}

	public IEnumerator PlayAnimationEffect(string effect, Body target, System.Func<HitResult> doEffect)
	{
		AnimationPackage package = null;
		if (testing)
		{
			package = Instantiate(testAnimationPackage) as AnimationPackage;
		} 
		else 
		{
			var prefab = Resources.Load<AnimationPackage>("anims/" + effect);
			if (prefab != null)
			{
				package = Instantiate(prefab) as AnimationPackage;
			} 
			else
			{
				Debug.LogError("Can not find anim: " + effect);
			}
		}

		// Without a package, the effect still applies with no animation. The fame scale mirrors
		// the package.
		if (package != null) {
			package.transform.position = new Vector3(0, 0, -4);
			package.transform.localScale = new Vector3(1 * fame, 1, 1);
			yield return StartCoroutine(package.PlayPackage(bone.transform, target.dm, this, target, doEffect));
		}
		else
		{
			doEffect();
		}
	}

	public IEnumerator Miss()
	{
		if (string.IsNullOrEmpty(dodgeAnim)) {
			StartCoroutine(PlayTextEffects("miss"));
		} else {
			bone.PlayCrossFade(dodgeAnim, 0.1f);
			bone.CrossFadeQueued("idle01", 0.1f);
		}
		yield break;
	}

	public HitResult CalcHit(Body from)
	{
		// Self-targeted actions always hit, and a dodge of 0 or less never misses.
		if (from == this)
		{
			return HitResult.hit;
		}

		if (dodge > 0 && Random.value < dodge)
		{
			return HitResult.miss;
		}

		return HitResult.hit;
	}

	public IEnumerator DoMiss(Body from)
	{
		inAnim++;
		if (from != null) {
			AudioManager.Play(string.Format(from.info.wSound.missString, info.hSound.name), 1);
		}
		// Runs the miss animation together with the board's DefeatChosenCards.
		yield return AnimHelper.PlayIEnumerators(Miss(), Singleton<Board>.Instance.DefeatChosenCards());
		inAnim--;
	}

	public IEnumerator BeAttack(Body from, IEnumerator mainEffect, params IEnumerator[] effects)
	{
		inAnim++;
		// Reset so the counter and drain react only to damage from this hit. Damage adds the hp it
		// removes.
		tempDamage = 0;

		if(mainEffect != null)
		{
			if (from != null) {
				AudioManager.Play(string.Format(from.info.wSound.hitString, info.hSound.name), 1);
			}
            // Waited on before the effects so that dead reflects this hit.
            yield return StartCoroutine(mainEffect);
		}

		if (!dead)
		{
			yield return AnimHelper.PlayIEnumerators(AnimHelper.DoPlayIEnumerators(effects), Singleton<Board>.Instance.DefeatChosenCards());
        }
		else
		{
			// A dead target skips the extra effects but still resolves the chosen cards.
			yield return StartCoroutine(Singleton<Board>.Instance.DefeatChosenCards());
		}

		// The counter is disarmed before it fires, so the attack it starts cannot trigger it
		// again. It needs real damage taken this hit and an attacker other than itself.
		if (tempFightBackRate >= 0 && !dead && tempDamage > 0 && from != null && from != this)
		{
			var fdmg = tempFightBackRate;
			tempFightBackRate = -1;
			// A FightBack status is presented and then removed once the counter is used.
			var status = statusManager.statuses.Find(s => s.type == StatusType.Status_FightBack);
			if (status != null && status.buff != null)
			{
				yield return StartCoroutine(status.buff.Present());
				statusManager.RemoveStatus(StatusType.Status_FightBack);
			}
			
			// The counter plays anim1 and attacks with the stored rate as extra damage. It still
			// goes through CalcHit, so the attacker may dodge it.
			yield return StartCoroutine(PlayAnimationEffect(anim1, from, () =>
			{
				AttackByExtraValue(from, fdmg);
				return HitResult.hit;
			}));
		}

		// The attacker heals a fraction of the damage dealt: 25 damage at a drain of 0.2 gives
		// Heal(5).
		if (from != null && from.tempDrainRate > 0 && !from.dead && tempDamage > 0 && from != this)
		{
			yield return StartCoroutine(from.Heal(Utils.RoundToInt(tempDamage * from.tempDrainRate)));
		}
		
		inAnim--;
	}

	public IEnumerator Damage(float dmg, float rate = 1, bool pierce = false)
	{
		return Damage(dmg, rate, info.desc.wSound, pierce);
	}

	/// <summary>
	/// Subtracts def unless pierce, reduces by tempDefendRate, floors at 1, then multiplies by
	/// rate. For example, 20 damage against def 8 with defend 0.5 gives 6, or 12 at rate 2. Because
	/// of the floor, testing still deals 1.
	/// </summary>
	public IEnumerator Damage(float dmg, float rate, WSType weaponType, bool pierce = false)
	{
		if (testing)
		{
			dmg = 0;
		}
		var finalDmg = dmg;
		if (!pierce) 
		{
			finalDmg = dmg - def.IntValue;
		}

		if (tempDefendRate > 0)
		{
			finalDmg *= 1 - tempDefendRate;
		}

		finalDmg = Mathf.Max(1, finalDmg);
		finalDmg *= rate;

		var oldHp = hp;
		hp -= Utils.RoundToInt(finalDmg);
		// Clamped so hp never drops below 0. tempDamage gets only the hp actually lost.
		hp = Mathf.Max(0, hp);

		tempDamage += (oldHp - hp);

		// The bar tween starts immediately. This coroutine waits for c2 only when hp reaches 0,
		// and then starts Die.
		var c2 = AnimHelper.PlayIEnumerators(HpChangeAnim(), PlayTextEffects(rate > 1 ? "critical" : "physic", (oldHp - hp).ToString()));

		if (hp <= 0) {
			yield return c2;
			StartCoroutine(Die ());
		}
	}

	/// <summary>
	/// Ignores def, defend and the minimum of 1, and does not add to tempDamage.
	/// </summary>
	public IEnumerator Poison(float value)
	{
		var finalDmg = Utils.RoundToInt(value);
		var oldHp = hp;
		hp -= finalDmg;
		hp = Mathf.Max(0, hp);
		Refresh();

		var realDmg = oldHp - hp;

		var c2 = AnimHelper.PlayIEnumerators(HpChangeAnim(), PlayTextEffects("magic", realDmg.ToString()));

		if (hp <= 0)
		{
			yield return c2;
			StartCoroutine(Die());
		}
	}

	public IEnumerator Heal(int value)
	{
		var oldHp = hp;
		hp += value;
		// Capped at hpMax, so the text shows the real gain, which is 0 at full hp.
		hp = Mathf.Min(hp, hpMax.IntValue);
		AnimHelper.PlayIEnumerators(HpChangeAnim(), PlayTextEffects("heal", (hp - oldHp).ToString()));
		yield break;
	}

	public IEnumerator Die()
	{
		// Holds the board animation count until the 1 s wait at the end.
		AnimHelper.boardAnim++;
		dead = true;
		shadow.SetActive(false);
		statusManager.buffPos1.FadeOut(0.5f, EaseType.EaseOutSine);
		statusManager.buffPos2.FadeOut(0.5f, EaseType.EaseOutSine);
		yield return StartCoroutine(hud.FadeOut(0.5f, EaseType.EaseOutSine).WaitForCompletion());
		statusManager.Clear();

		HOTween.To(bonePos, 0.5f, "localScale", new Vector3(0.03f, 0.03f, 1), false,
			EaseType.EaseOutSine, 0);

		HOTween.To(bone, 1, "mMeshColor", new Color(1,1,1,0), false,
			EaseType.EaseOutSine, 0);

		AudioManager.Play("se-die", 1);
		// Loot appears only for fame -1 bodies that are not shops. The item flies to the
		// "Drops/Sprite" position.
		if (fame == -1 && !info.isShop)
		{
			var drops = Instantiate(Resources.Load<GameObject>("anims/Drops")) as GameObject;
			var p = GameObject.Find("Drops/Sprite").transform.position;
			p.z = Singleton<Game>.Instance.textPos.position.z - 0.1f;

			var dropsPos = drops.transform.position;
			dropsPos.z = p.z - 0.5f;
			drops.transform.position = dropsPos;

			dropsPos.z = p.z;
			if (info.item != null)
			{
				var item = GameItem.Create(info.item);
				item.showBg = true;
				item.transform.position = dropsPos;
				item.Refresh();
				var seq = new Sequence();
				// The item drops 0.5 relative, pauses 1.2 s, then moves and shrinks at the same
				// time from l, then fades out.
				seq.Append(HOTween.To(item.transform, 0.1f, "position", new Vector3(0, -0.5f, 0), true, EaseType.EaseOutSine, 0));
				seq.AppendInterval(1.2f);
				var l = seq.duration;
				seq.Insert(l, HOTween.To(item.transform, 0.35f, "position", p, false, EaseType.EaseOutSine, 0));
				seq.Insert(l, HOTween.To(item.transform, 0.35f, "localScale", new Vector3(0.5f, 0.5f, 1), false, EaseType.EaseOutSine, 0));
				seq.Append(item.transform.FadeOut(0.5f, EaseType.EaseOutSine));
				seq.Play();
				Destroy(item.gameObject, 3);
			}
			Destroy(drops, 2);
		}
		yield return new WaitForSeconds(1.0f);
		AnimHelper.boardAnim--;
	}

	public void ClearCards()
	{
		// Destroys each card's GameObject before emptying the list.
		cards.ForEach(card =>
		{
			Destroy(card.gameObject);
		});
		cards.Clear();
	}

	public Transform GetShadow()
	{
		return shadow.transform;
	}
}
