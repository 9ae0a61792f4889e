/*
 * Turns each Model.EffectType into a delegate that works on two Body objects, b1 acting and b2
 * opposing, or on a HeroInfo. IsUsable builds a check of whether b1 should use an effect now.
 * CreateEffect builds the action that applies it and returns a HitResult. CreateModeEffect builds
 * actions scaled by a count, and CreateRuneEffect builds direct changes to HeroInfo stats. The
 * closures capture value, level and power, so each delegate keeps the numbers it was built with.
 * Lasting effects go through statusManager.AddStatus with two callbacks, where the first undoes
 * exactly what the second adds.
 */
using UnityEngine;

public class EffectManager {
	/// <summary>
	/// Returns a check on the pair (b1, b2); value, level and power are captured only for the heal
	/// cases.
	/// </summary>
	public static System.Func<Body, Body, bool> IsUsable(Model.EffectType effect, float value, int level = 1, int power = 0) {
		switch (effect) {
		case Model.EffectType.HealRate:
		case Model.EffectType.Heal:
			return (b1, b2) => {
				// A heal is used only when b1 is hurt. The chance is 0.5 plus half the share of
				// the heal target that is missing: hpMax 100, hp 80 and HealRate value 0.4 give
				// target 40, missing 20 and a chance of 0.75, and missing at least target always
				// passes.
				if (b1.hp < b1.hpMax) {
					float target = effect == Model.EffectType.HealRate ? b1.hpMax * value : value;
					if (Random.value < 0.5f + 0.5f * ((b1.hpMax - b1.hp) / target)) {
						return true;
					}
				}
				return false;
			};
		case Model.EffectType.Seal:
		case Model.EffectType.Ban:
			return (b1, b2) => {
				// Ban and Seal are not used while b2 already has either status, so neither is
				// stacked onto the other.
				if (b2.statusManager.CheckStatus(StatusType.Status_Ban) || b2.statusManager.CheckStatus(StatusType.Status_Seal)) {
					return false;
				}
				return true;
			};
		case Model.EffectType.Dispel:
			return (b1, b2) => {
				if (b2.statusManager.HasBuffStatus()) {
					return true;
				}
				return false;
			};
		case Model.EffectType.Reform:
			return (b1, b2) => {
				// Reform is used only when b1 holds at most one red or yellow card.
				int count = b1.cards.FindAll((c) => { return c.type == Model.CardType.Card_Red || c.type == Model.CardType.Card_Yellow; }).Count;
				if (count <= 1) {
					return true;
				}
				return false;
			};
		case Model.EffectType.EnhanceAtk:
		case Model.EffectType.EnhanceDef:
		case Model.EffectType.EnhanceDodge:
			return (b1, b2) => {
				// Lasting buffs are used only while b1 is above 30% of hpMax and has more hp than
				// b2's atk.
				if (b1.hp > b2.atk && b1.hp > b1.hpMax * 0.3f) {
					return true;
				}
				return false;
			};
		case Model.EffectType.Defend:
		case Model.EffectType.Counter:
			return (b1, b2) => {
				if (b1.hp > b2.atk) {
					return true;
				}
				return false;
			};
		default:
			return (b1, b2) => {
				return true;
			};
		}
	}

	// b1.attack(b2)
	public static System.Func<Body, Body, HitResult> CreateEffect(Model.EffectType effectType, float value, int level = 1, int power = 0) {
		// Types with no case log a warning and get the fallback below, so the caller never
		// receives null.
		System.Func<Body, Body, HitResult> effect = null;
		switch (effectType) {
		case Model.EffectType.Damage: 
			effect = (b1, b2) => {
				return b1.AttackByExtraValue(b2, value);
			};
			break;
		case Model.EffectType.Heal: 
			effect = (b1, b2) => {
				// The heal amount is rounded first, and the result is passed to a self-targeted
				// Attack; the effect reports hit whatever happens.
				b1.Attack(b1, null, b1.Heal(Utils.RoundToInt(value)));
				return HitResult.hit;
			};
			break;
		case Model.EffectType.Counter: 
			effect = (b1, b2) => {
				// A copy per use, so a non-hero's bonus applies once and the status undoes what it
				// applied.
				var amount = value;
				if (!b1.info.desc.isHero) {
					amount *= b1.info.propBonus;
				}
				// With value 3 and propBonus 1.5, amount is 4.5. FightBack receives 9, and for one
				// turn the status raises def by 4.5, then lowers it by the same 4.5 and returns
				// the pose to idle01.
				b1.FightBack(2 * amount);
				b1.Attack(b1, null, b1.statusManager.AddStatus(StatusType.Status_FightBack, 1, 
					null,
					(b) => {
						b.bone.PlayCrossFade("idle01", 0.3f);
						b.def.CancelEnhance(0, amount);
					},
					(b) => {
						b.def.Enhance(0, amount);
					}
				));
				return HitResult.hit;
			};
			break;

		case Model.EffectType.Sunder:
			effect = (b1, b2) => {
				// AddStatus runs while the argument is built, before AttackByExtraValue resolves
				// the hit. For 5 turns def drops by 1 + level, so level 3 gives 4.
				return b1.AttackByExtraValue(b2, value,
					b2.statusManager.AddStatus(StatusType.Status_DefDown, 5, 
					null,
					(b) => {
						b.def.CancelReduce(0, 1 + level);
					},
					(b) => {
						b.def.Reduce(0, 1 + level);
					}
					)
				);
			};
			break;
		case Model.EffectType.Bleed: 
			effect = (b1, b2) => {
				// Same pattern as Poison and Meteor: extra-value damage plus a 3-turn Status_Dot
				// whose tick poisons for Dot(5, level, power).
				return b1.AttackByExtraValue(b2, value,
					b2.statusManager.AddStatus(StatusType.Status_Dot, 3, (b) => {
						return b.Poison(Dot(5, level, power));
					})
				);
			};
			break;
		case Model.EffectType.Bloody:
			effect = (b1, b2) => {
				// Targets b1 itself: def rises by value for 5 turns, and b1 heals 10% of hpMax, so
				// hpMax 150 heals 15.
				return b1.Attack(b1, null, 
					b1.statusManager.AddStatus(StatusType.Status_DefUp, 5, 
						null,
						(b) => {
					b.def.CancelEnhance(0, value);
				}, (b) => {
					b.def.Enhance(0, value);
				}),
					b1.Heal(Utils.RoundToInt(b1.hpMax * 0.1f))
				);
			};
			break;
		case Model.EffectType.Poison:
			effect = (b1, b2) => {
				return b1.AttackByExtraValue(b2, value,
					b2.statusManager.AddStatus(StatusType.Status_Dot, 3, (b) => {
						return b.Poison(Dot(5, level, power));
					})
				);
			};
			break;
		case Model.EffectType.GhostStep:
			effect = (b1, b2) => {
				// Raises b1's atk by value for 5 turns, then calls Dodge(1); reports hit.
				b1.Attack(b1, null, b1.statusManager.AddStatus(StatusType.Status_AtkUp, 5,
					null,
					(b) => {
					b.atk.CancelEnhance(0, value);
				}, (b) => {
					b.atk.Enhance(0, value);
				}));
				b1.Dodge(1);
				return HitResult.hit;
			};
			break;
		case Model.EffectType.AimShot:
			effect = (b1, b2) => {
				// A coin flip doubles the multiplier, so value 1.2 yields 2.4 or 1.2.
				float amount = Random.value < 0.5 ? 2 : 1;
				return b1.AttackByExtraValue(b2, amount * value);
			};
			break;
		case Model.EffectType.IceBolt:
			effect = (b1, b2) => {
				return b1.AttackByExtraValue(b2, value,
					b2.statusManager.AddStatus(StatusType.Status_IceBolt, 5,
					null,
					(b) => {
						b.atk.CancelReduce(0, 1 + level);
					},
					(b) => {
						b.atk.Reduce(0, 1 + level);
					}
					)
				);
			};
			break;
		case Model.EffectType.Ban:
			effect = (b1, b2) => {
				// value is rounded to give the ban's duration.
				return b1.Attack(b2, null, b2.statusManager.AddStatus(StatusType.Status_Ban, Utils.RoundToInt(value)));
			};
			break;
		case Model.EffectType.IceLance: 
			effect = (b1, b2) => {
				// Doubles damage against a target that carries Status_IceBolt.
				float amount = b2.statusManager.CheckStatus(StatusType.Status_IceBolt) ? 2 : 1;
				return b1.AttackByExtraValue(b2, amount * value);
			};
			break;
		case Model.EffectType.Meteor:
			effect = (b1, b2) => {
				return b1.AttackByExtraValue(b2, value,
					b2.statusManager.AddStatus(StatusType.Status_Dot, 3, (b) => {
						return b.Poison(Dot(5, level, power));
					})
				);
			};
			break;
		case Model.EffectType.DispelShot:
			effect = (b1, b2) => {
				// Removes b2's benefit statuses during the same attack.
				return b1.AttackByExtraValue(b2, value, b2.statusManager.ClearBenefitStatuses());
			};
			break;
		case Model.EffectType.AddAtk:
			effect = (b1, b2) => {
				// AddAtk, AddDef and AddHp change the stat directly with no status, so nothing
				// later undoes them.
				b1.atk.Enhance(0, value);
				return HitResult.hit;
			};
			break;
		case Model.EffectType.AddDef:
			effect = (b1, b2) => {
				b1.def.Enhance(0, value);
				return HitResult.hit;
			};
			break;
		case Model.EffectType.AddHp:
			effect = (b1, b2) => {
				b1.hpMax.Enhance(0, value);
				return HitResult.hit;
			};
			break;
		case Model.EffectType.Dispel:
			effect = (b1, b2) => {
				return b1.Attack(b2, null, b2.statusManager.ClearBenefitStatuses());
			};
			break;
		case Model.EffectType.HealRate:
			effect = (b1, b2) => {
				// Uses hpMax.IntValue: hpMax 200 and value 0.25 heal 50.
				return b1.Attack(b1, null, b1.Heal(Utils.RoundToInt(b1.hpMax.IntValue * value)));
			};
			break;
		case Model.EffectType.Dodge:
			effect = (b1, b2) => {
				b1.Dodge(value);
				return b1.Attack(b1, null);
			};
			break;
		case Model.EffectType.Defend:
			effect = (b1, b2) => {
				b1.Defend(value);
				return b1.Attack(b1, null);
			};
			break;
		case Model.EffectType.Persp:
			effect = (b1, b2) => {
				// Ignores both bodies and only clears the hidden flag on the game's current
				// target.
				Game.Instance.target.cm.hidden = false;
				return HitResult.hit;
			};
			break;
		case Model.EffectType.ExpBonus:
			effect = (b1, b2) => {
				// Replaces the game-wide expRate with value; it does not multiply it.
				Game.Instance.expRate = value;
				return HitResult.hit;
			};
			break;
		case Model.EffectType.EnhanceAtk:
			effect = (b1, b2) => {
				b1.Attack(b1, null, 
					b1.statusManager.AddStatus(StatusType.Status_AtkUp, -1,
					null,
					(b) => {
						b.atk.CancelEnhance(0, value);
					}, (b) => {
						b.atk.Enhance(0, value);
					}));
				return HitResult.hit;
			};
			break;
		case Model.EffectType.EnhanceDef:
			effect = (b1, b2) => {
				b1.Attack(b1, null, 
					b1.statusManager.AddStatus(StatusType.Status_DefUp, -1,
					null,
					(b) => {
						b.def.CancelEnhance(0, value);
					}, (b) => {
						b.def.Enhance(0, value);
					}));
				return HitResult.hit;
			};
			break;
		case Model.EffectType.Drain: 
			effect = (b1, b2) => {
				// Sets a drain rate of 0.5 on b1 just before the attack.
				b1.tempDrainRate = 0.5f;
				return b1.AttackByExtraValue(b2, value);
			};
			break;
		case Model.EffectType.Dot2:
			effect = (b1, b2) => {
				b1.Attack(b2, null, b2.statusManager.AddStatus(StatusType.Status_Dot, 2, (b) => {
					// Tick damage here is level itself, not Dot.
					return b.Poison(level);
				}));
				return HitResult.hit;
			};
			break;
		case Model.EffectType.Dot3:
			effect = (b1, b2) => {
				b1.Attack(b2, b2.statusManager.AddStatus(StatusType.Status_Dot, 3, (b) => {
					return b.Poison(level);
				}));
				return HitResult.hit;
			};
			break;
		case Model.EffectType.Seal:
			effect = (b1, b2) => {
				// Lasts 3 + power turns and changes b2's baseDrawRate by 0.1 + level/100, so level
				// 5 gives 0.15.
				return b1.Attack(b2, null, b2.statusManager.AddStatus(StatusType.Status_Seal, 3 + power, 
					null,
					(b) => {
						b.baseDrawRate += 0.1f + level/100f;
					}, (b) => {
						b.baseDrawRate -= 0.1f + level/100f;
					}));
			};
			break;
		case Model.EffectType.EnhanceDodge: 
			effect = (b1, b2) => {
				b1.Attack(b1, null, b1.statusManager.AddStatus(StatusType.Status_DodgeUp, -1,
					null,
					(b) => { b.bDogge -= value; }, (b) => { b.bDogge += value; }));
				return HitResult.hit;
			};
			break;
		case Model.EffectType.Breaker:
			effect = (b1, b2) => {
				// Damage is dealt only when b2.CalcHit reports a hit. A miss is returned
				// unchanged, and a crit, chance b1.crt, doubles the damage through atkMul.
				HitResult hitResult = b2.CalcHit(b1);
				if (hitResult == HitResult.hit) {
					var amount = value;
					if (!b1.info.desc.isHero) {
						amount *= b1.info.propBonus;
					}
					int atkMul = Random.value < b1.crt ? 2 : 1;
					b1.StartCoroutine(b1.PlayAttack(b2, hitResult, b2.Damage(b1.atk.IntValue + amount, atkMul)));
				}
				return hitResult;
			};
			break;
		case Model.EffectType.Haste:
			effect = (b1, b2) => {
				b1.Attack(b1, null, b1.statusManager.AddStatus(StatusType.Status_Haste, -1,
					null, 
					(b) => {
						// Changes bCardsAmount by the rounded value, and the first callback takes
						// back the same rounded amount.
						b.bCardsAmount -= Utils.RoundToInt(value);
					}, (b) => {
						b.bCardsAmount += Utils.RoundToInt(value);
					}));
				return HitResult.hit;
			};
			break;
		case Model.EffectType.Fate: 
			effect = (b1, b2) => {
				b1.Attack(b1, null, b1.statusManager.AddStatus(StatusType.Status_Fate, -1,
					null,
					(b) => {
						b.baseDrawRate -= value;
					}, (b) => {
						b.baseDrawRate += value;
					}));
				return HitResult.hit;
			};
			break;
		case Model.EffectType.Reform:
			effect = (b1, b2) => {
				b1.Attack(b1, null);
				// Clears b1's cards; IsUsable allows this only when at most one red or yellow card
				// is held.
				b1.ClearCards();
				return HitResult.hit;
			};
			break;
		case Model.EffectType.Explode: 
			effect = (b1, b2) => {
				var amount = value;
				if (!b1.info.desc.isHero) {
					amount *= b1.info.propBonus;
				}
				// Both bodies take hpMax × amount, scaled by propBonus for non-heroes: hpMax 300
				// and amount 0.2 deal 60 to b2 and 60 to b1.
				b1.StartCoroutine(b1.PlayAttack(b2, HitResult.hit, b2.Damage(b1.hpMax.IntValue * amount), b1.Damage(b1.hpMax.IntValue * amount)));
				return HitResult.hit;
			};
			break;
		case Model.EffectType.Combo:
			effect = (b1, b2) => {
				// level/2 is integer division, so level 5 adds 2.
				return b1.AttackByExtraValue(b2, value + b1.info.level/2);
			};
			break;
		default : 
			Debug.LogWarning("Invalid EffectType Code: " + effectType);
			break;
		}

		if (effect == null) {
			// fallback
			effect = (b1, b2) => {
				Debug.Log("FallBack Damage: rate = " + 1.5f);
				// Fallback damage multiplier of 1.5.
				return b1.AttackByExtraValue(b2, 1.5f);
			};
		}

		return effect;
	}

	/// <summary>
	/// Unlike CreateEffect, this returns null for types with no case.
	/// </summary>
	public static System.Action<Body, int> CreateModeEffect(Model.EffectType effectType) {
		System.Action<Body, int> effect = null;
		switch (effectType) {
		case Model.EffectType.Defend: 
			effect = (b1, num) => {
				// Rate grows 0.15 per count from 0.05, so num 2 gives 0.35.
				float rate = num * 0.15f + 0.05f;
				b1.Defend(rate);
				b1.Attack(b1, null, b1.statusManager.AddStatus(StatusType.Status_Defend, 1,
					null,
					(b) => {
						b.bone.PlayCrossFade("idle01", 0.3f);
					},
					null));
				Debug.Log("Defend: rate = " + rate);
			};
			break;
		case Model.EffectType.Dodge: 
			effect = (b1, num) => {
				float rate = num * 0.15f + 0.05f;
				b1.Dodge(rate);
				b1.Attack(b1, null);
				Debug.Log("Dodoge: rate = " + rate);
			};
			break;
		case Model.EffectType.Meditation:
			effect = (b1, num) => {
				b1.Meditation(num);
				b1.Attack(b1, null);
				Debug.Log("Meditation: num = " + num);
			};
			break;
		default: 
			Debug.LogWarning("Invalid ModeEffectType Code: " + effectType);
			break;
		}
		return effect;
	}

	/// <summary>
	/// Returns null for any type other than these six, since there is no default case.
	/// </summary>
	public static System.Action<HeroInfo> CreateRuneEffect(Model.EffectType effectType) {
		System.Action<HeroInfo> effect = null;
		switch (effectType) {
		case Model.EffectType.Victor1:
			effect = (heroInfo) => {
				heroInfo.crt.Enhance(0, 0.1f);
			};
			break;
		case Model.EffectType.Victor2:
			effect = (heroInfo) => {
				heroInfo.atk.Reduce(-0.15f, 0);
			};
			break;
		case Model.EffectType.Victor3:
			effect = (heroInfo) => {
				heroInfo.redCardBonusWeight++;
			};
			break;
		case Model.EffectType.Glory1:
			effect = (heroInfo) => {
				heroInfo.dodge.Enhance(0, 0.1f);
			};
			break;
		case Model.EffectType.Glory2:
			effect = (heroInfo) => {
				heroInfo.hp.Reduce(-0.15f, 0);
			};
			break;
		case Model.EffectType.Glory3:
			effect = (heroInfo) => {
				heroInfo.drawRate += 0.1f;
			};
			break;

		}
		return effect;
	}

	public static int Dot(int baseValue, int level, int power) {
		// level/4 is integer division: base 5, level 7 and power 2 give 8.
		return baseValue + power + (level / 4);
	}
}
