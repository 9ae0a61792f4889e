/*
 * Plays an attack's animation units as coroutines on this GameObject. The single-target overload
 * plays units in turn, fires the hit callback once, and counts finishes through each unit's
 * onDestroy event before destroying the package. The multi-target overload clones the per-target
 * types chosen by ShouldDuplicate once per target and runs the clones together through
 * PlayIEnumerators, while other units play once.
 */
using UnityEngine;
using System.Collections;
using System;

public class AnimationPackage : MonoBehaviour {
	public AnimationUnit[] animSequence;
	/// <summary>
	/// Plays units in order and calls doEffect once, at the first hit-type unit or, if none, at the
	/// end; the package destroys itself when every unit has reported finished, or, with no units,
	/// the frame after the effect.
	/// </summary>
	public IEnumerator PlayPackage(Transform caster, Transform target,
	                               Body host, Body targetBody, Func<HitResult> doEffect=null){
		
		
		// Units not yet finished, set to the array length after one frame; each null, miss-skipped
		// or onDestroy-raising unit subtracts one. Example: three units with one null go from 3 to
		// 2 at once and reach 0 when the other two raise onDestroy.
		int auintCount = 0;
		bool hit = false;
		bool hasDoMiss = false;
		HitResult result = HitResult.hit;
		// With no callback the effect counts as already applied, so neither the hit path nor the
		// finish path ever invokes it.
		if(doEffect == null){
			hit = true;
		}
		Action oneUnitFinish = () => {
			auintCount--;
			if(auintCount <= 0){
				if(!hit){
					hit = true;
					doEffect();
				}
				Destroy(gameObject);
			}
			
		};
		if(animSequence != null){
			yield return null;
			auintCount = animSequence.Length;
			foreach(AnimationUnit anim in animSequence){
				if(anim == null){
					oneUnitFinish();
					continue;
				}
				if(hit == false && anim.isHitType){
					result = doEffect();
					hit = true;
				}
				// After a miss, every hit-type unit is counted as finished without playing, and
				// the target's DoMiss runs only for the first of them.
				if(anim.isHitType && result == HitResult.miss){
					if(!hasDoMiss){
						hasDoMiss = true;
						yield return StartCoroutine(targetBody.DoMiss(host));
					}
					oneUnitFinish();
					continue;
				}
				anim.onDestroy += oneUnitFinish;
				yield return StartCoroutine(anim.PlayAuto(
					caster, target, host, targetBody));
			}
		}
				
		if(hit == false){
			hit = true;
			doEffect();
		}
		// Needed because an empty sequence never calls oneUnitFinish, which is the only other
		// destroy path.
		if(animSequence == null || animSequence.Length == 0){
			StartCoroutine(SelfDestroy());
		}
	}
	IEnumerator SelfDestroy(){
		yield return null;
		Destroy(gameObject);
	}
	public bool ShouldDuplicate(AnimationUnit.EffectType type){
		if(type == AnimationUnit.EffectType.fly_everyone ||
			type == AnimationUnit.EffectType.fly_everyonefadeout ||
			type == AnimationUnit.EffectType.hit ||
			type == AnimationUnit.EffectType.target_hitpoint ||
			type == AnimationUnit.EffectType.hit_shake){
			return true;
		}
		return false;
	}
	
	public IEnumerator PlayIEnumerator(IEnumerator ienumerator, Action onDone){
		yield return StartCoroutine(ienumerator);
		onDone();
	}
	/// <summary>
	/// Starts every coroutine at once and polls each frame until all have reported done; an empty
	/// array ends without waiting.
	/// </summary>
	public IEnumerator PlayIEnumerators(IEnumerator[] ienumerators){
		int count = ienumerators.Length;
		foreach(IEnumerator ienumerator in ienumerators){
			StartCoroutine(PlayIEnumerator(ienumerator, ()=>{
				count--;
			}));
		}
		
		while(count != 0){
			yield return null;
		}
		
	}
	public IEnumerator PlayPackage(Transform caster, Transform[] targets,
	                               Body host, Body[] targetBodies){
		yield return null;
		if(animSequence != null){
			foreach(AnimationUnit anim in animSequence){
				if(anim == null){
					continue;
				}
				if(ShouldDuplicate(anim.type)){
					// Effects that land on each target are cloned per target; with zero targets
					// there is nothing to play.
					if(targets.Length == 0){
						continue;
					}
					// Slot 0 reuses the original and later slots are clones parented under the
					// package, so three targets get the original plus two copies, paired by index
					// with targets and targetBodies.
					AnimationUnit[] units = new AnimationUnit[targets.Length];
					units[0] = anim;
					for(int i=1; i < targets.Length; ++i){
						units[i] = 
							Instantiate(units[0]) as AnimationUnit;
						units[i].transform.parent = transform;
					}
					IEnumerator[] coroutines = new IEnumerator[targets.Length];
					for(int i=0; i < targets.Length; ++i){
						coroutines[i] = units[i].PlayAuto(caster, targets[i],
						                                  host, targetBodies[i]);
					}
					yield return null;
					yield return StartCoroutine(PlayIEnumerators(coroutines));
				}else{
					// Plays once, against the first target and body, or null when the arrays are
					// empty.
					yield return StartCoroutine(
						anim.PlayAuto(caster, 
					              targets.Length > 0 ? targets[0] : null,
					              host, 
					              targetBodies.Length > 0 ? targetBodies[0] : null));
				}
				
			}
		}
	}
}
