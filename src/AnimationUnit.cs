/*
 * Plays one step of a skill's visual effect. PlayAuto uses the effect type to decide where the
 * effect object goes and which coroutine drives it: placing it at a point, flying it between
 * points with HOTween, sweeping an aim arrow, hopping the caster, shaking the camera, or playing
 * the caster's SmoothMoves bone actions. Each configured AudioUnit also starts on its own
 * AudioSource. Most paths schedule End, which waits and then calls Close to fire onDestroy, hide
 * the effect and destroy the added audio sources. The returned coroutine only yields for the
 * step's timing, scaled by waitTimeRate, while that cleanup runs separately.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Holoville.HOTween;

public class AnimationUnit : MonoBehaviour
{
    /// <summary>
    /// Values are explicit and not in declaration order, and Unity stores serialized enums by
    /// number, so renumbering a member changes what already configured units play.
    /// </summary>
    public enum EffectType
    {
        self = 0, //用于奥数技能体不必移动的技能效果如治愈 弓箭手防御姿态；
        self_shadow = 22,
        hit = 1, //在伤害点，只表示某一时间点，而不限定那个单位受到伤害
        hit_shadow = 23,
        target_hitpoint = 19, //在伤害点，只表示某一时间点，而不限定那个单位受到伤害
        target_shadow = 24, //在伤害点，只表示某一时间点，而不限定那个单位受到伤害
        fullScreen = 2,
        fly_everyone = 3,
        fly_everyonefadeout = 15,
        fly_oneline = 4,
        fly_onerow = 5,
        fly_frontback = 6,
        act_jump = 7,
        hit_shake = 8, //在伤害点震动
		screen_shake = 9,//整个屏幕震动
        bone_attack01 = 10,
		bone_attack02 = 11,
        bone_chant01 = 12,
		bone_special01 = 13,
        bone_special_attack = 25,
        warrior_defend = 14, //专用于战士专用于战士死亡荣誉的特效
		hunter_shoot = 16, //专用于战士弓箭手的特效
        mage_cast = 17,  //专用于法师施法
        warrior_slash = 18, //专用于战士，19001    
        nothing_but_time = 20, //什么动作也不做，只有时间点
        act_aim = 21, //箭头指示敌人，如弓箭手死亡荣耀大招，昂帆一死，弓箭手半血立刻杀人动作
    }
    
    public GameObject effect; //效果的源地址 如火球，如剑
    /// <summary>
    /// When set, Start throws away this unit's own effect and uses a fresh copy of the linked
    /// unit's effect, parented under this object.
    /// </summary>
    public AnimationUnit linkAniUnit;
    public EffectType type;
    public bool localSortingLayer = false;
    public List<AudioUnit> audios;
    
    public float waitTime = 0.1f; //攻击过程的特效时间
    public float delayDestoryTime = 2; //攻击后效果开始持续的时间
    /// <summary>
    /// Scales how long the returned coroutine yields; in the fly and combo paths the close delay is
    /// not scaled by it.
    /// </summary>
    public float waitTimeRate = 1.0f;
    public Vector3 fireOffsetPosition = Vector3.zero; //表示特效发射的偏移量

    /// <summary>
    /// Makes the sorting-order offsets in PlayAuto apply only once per instance, so replays do not
    /// keep raising them.
    /// </summary>
    bool hasSorting = false;
    /// <summary>
    /// Starts as an empty delegate so Close can invoke it without a null check.
    /// </summary>
    public event System.Action onDestroy = () => {};
    
    /// <summary>
    /// AudioSource components added by PlayAudio, destroyed by Close.
    /// </summary>
    List<AudioSource> sources = new List<AudioSource>();
    /// <summary>
    /// Child named "origin" found in the effect by Aim.
    /// </summary>
    Transform origin;
    
    public bool isHitType { get { return type == EffectType.hit || type == EffectType.hit_shadow || type == EffectType.hit_shake; } }
    void Start()
    {
        // SetLink must run before the effect is hidden, so that the linked copy is the object that
        // starts inactive.
        SetLink();
        effect.SetActive(false);
        onDestroy += () => { };
    }
    
    void SetLink()
    {
        if (linkAniUnit == null)
            return;
        Destroy(effect);
        effect = Instantiate(linkAniUnit.effect) as GameObject;
        effect.transform.parent = this.transform;
    }


    void Update()
    {
        
    }
    
    void PlayAudios()
    {
        audios.ForEach((audio) => {
            StartCoroutine(PlayAudio(audio));
        });
    }
    
    /// <summary>
    /// A positive delayTime waits before playing, and a negative one plays at once but skips into
    /// the clip; delayTime -0.3 starts at 0.3 s. A null clip plays nothing.
    /// </summary>
    public IEnumerator PlayAudio(AudioUnit unit)
    {
        if (unit.audio == null)
            yield break;
        if (unit.delayTime > 0)
            yield return new WaitForSeconds(unit.delayTime);
        // A new component per call lets several clips overlap on this object.
        var source = this.gameObject.AddComponent<AudioSource>();
        sources.Add(source);
        source.loop = unit.loop;
        source.clip = unit.audio;
        if (unit.delayTime < 0)
            source.time = -unit.delayTime;
        source.Play();
    }
    
    
    /// <summary>
    /// Which arguments are read depends on type: self uses caster, self_shadow uses host, hit and
    /// target_hitpoint use target, and hit_shadow and target_shadow use targetBody.
    /// </summary>
    public IEnumerator PlayAuto(Transform caster, Transform target, Body host, Body targetBody)
    {
        // Moves every child SpriteRenderer, inactive ones included, to the "Default" layer and
        // adds a rising offset in hierarchy order: first +0, second +1, third +2.
        if (localSortingLayer && !hasSorting) {
            hasSorting = true;
            var sortingLayer = "Default";
            var count = 0;
            foreach (var item in effect.GetComponentsInChildren<SpriteRenderer>(true)) {
                item.sortingLayerName = sortingLayer;
                item.sortingOrder += count++;
            }
        }
        
        // Audio starts before the type is checked, so it plays even for types that return null.
        PlayAudios();
        
        switch (type)
        {
        case EffectType.self:
            return Play(caster.GetCenter ());
        case EffectType.self_shadow:
            return Play(host.GetShadow ().GetBack ());
        case EffectType.act_aim:
            transform.localScale = Vector3.one;
            return Aim(caster.GetCenter (), target.GetBack ());
        case EffectType.hit:
        case EffectType.target_hitpoint:
            return Play(target.GetBack ());
        case EffectType.hit_shadow:
        case EffectType.target_shadow:
            return Play(targetBody.GetShadow ().GetBack ());
        case EffectType.fullScreen:
            return Play(new Vector3(0, 0, 0));
        case EffectType.fly_everyone:
            transform.localScale = Vector3.one;
            return Play(caster.GetCenter (), target.GetBack ());
        case EffectType.fly_everyonefadeout:
            transform.localScale = Vector3.one;
            return Play(caster.GetCenter (), target.GetBack (), true);
        case EffectType.fly_oneline:
            // Flies 8 units along +x from the caster's center; target is ignored.
            return Play(caster.GetCenter (), new Vector3(caster.GetCenter ().x + 8, caster.GetCenter ().y, caster.GetCenter ().z));
        case EffectType.fly_onerow:
            // A vertical pass at the target's x and z, from y 5 down to y -5.
            return Play(new Vector3(target.GetBack ().x, 5, target.GetBack ().z), new Vector3(target.GetBack ().x, -5, target.GetBack ().z));
        case EffectType.fly_frontback:
            // Moves to the target's x while the effect grows to three times its size.
            return PlayFrontBack(caster.GetCenter(), new Vector3(target.GetBack ().x, 0, caster.GetCenter ().z), 3);   // firebull medusa Y fix to 0
        case EffectType.act_jump:
            return Jump(caster);
        case EffectType.hit_shake:
            return ShakeCamera();
        case EffectType.screen_shake:
            return ShakeCamera();
        case EffectType.nothing_but_time:
            return WaitTime(waitTime);
        case EffectType.bone_attack01:
		case EffectType.bone_attack02: //额外播放技能施法特效的声音
        case EffectType.bone_chant01:
		case EffectType.bone_special01:
        case EffectType.warrior_defend:
		case EffectType.hunter_shoot:
        case EffectType.mage_cast:
        case EffectType.warrior_slash:
        case EffectType.bone_special_attack:
            return PlayBone(caster, type, host);
        default:
            break;
        }
        // Types not listed return null, leaving no coroutine to run.
        return null;
    }
    
    IEnumerator ShakeCamera()
    {
        Debug.Log("Shake Camera");
        // The shake lasts for the whole step, waitTime plus delayDestoryTime.
        Singleton<CameraShake>.Instance.shake = waitTime + delayDestoryTime;
        yield return new WaitForSeconds(waitTime);
        StartCoroutine(End(delayDestoryTime));
    }
    
    IEnumerator WaitTime(float time)
    {
        yield return new WaitForSeconds(time);
        StartCoroutine(End(delayDestoryTime));
    }

    public static IEnumerator DelayDo(float delayTime, System.Action action) {
        yield return new WaitForSeconds(delayTime);
        action.Invoke();
    }
    
    /// <summary>
    /// If the caster has no BoneAnimation nothing plays and End is never scheduled. Most branches
    /// cross-fade into one action and queue "idle01" after it.
    /// </summary>
    public IEnumerator PlayBone(Transform caster, AnimationUnit.EffectType type, Body host)
    {
        var bone = caster.GetComponent<SmoothMoves.BoneAnimation>();
        bool isComboBone = false;
        string comboString = string.Empty;
        if (bone == null)
            yield break;
        switch (type)
        {
        case AnimationUnit.EffectType.bone_attack01:
            StartCoroutine(DelayDo(waitTime,()=>{AudioManager.Play(host.info.wSound.cast);}));
            bone.PlayCrossFade("attack01");
            bone.CrossFadeQueued("idle01", 0.1f);
            break;
        case AnimationUnit.EffectType.bone_chant01:
            bone.PlayCrossFade("chant01");
            bone.CrossFadeQueued("idle01", 0.1f);
            break;
        case AnimationUnit.EffectType.bone_attack02:
            StartCoroutine(DelayDo(waitTime,()=>{AudioManager.Play(host.info.wSound.castSpecial);}));
            if (bone.AnimationClipExists("attack02"))
                bone.PlayCrossFade("attack02");
            else {
                Debug.LogWarning(string.Format("Bone [{0}] has no action 'attack02'!", bone.name));
                bone.PlayCrossFade("attack01");
            }
            bone.CrossFadeQueued("idle01", 0.1f);
            break;
        case AnimationUnit.EffectType.bone_special_attack:
            // Overwrites the waitTime field with the charge time, so later plays of this unit also
            // use that value.
            waitTime = host.info.desc.specialChargeTime;
            StartCoroutine(DelayDo(waitTime,()=>{AudioManager.Play(host.info.wSound.castSpecial);}));
            if (bone.AnimationClipExists(host.info.desc.specialAttack))
                bone.PlayCrossFade(host.info.desc.specialAttack);
            else {
                Debug.LogWarning(string.Format("Bone [{0}] has no action '{1}'!", bone.name, host.info.desc.specialAttack));
                bone.PlayCrossFade("attack01");
            }
            bone.CrossFadeQueued("idle01", 0.1f);
            break;
        case AnimationUnit.EffectType.bone_special01:
            bone.PlayCrossFade("special01");
            bone.CrossFadeQueued("idle01", 0.1f);
            break;
        case AnimationUnit.EffectType.warrior_defend:
            // Queues "special02" instead of returning to idle.
            bone.PlayCrossFade("special01");
            bone.CrossFadeQueued("special02", 0.1f);
            break;
        case AnimationUnit.EffectType.hunter_shoot:
            isComboBone = true;
            comboString = "shoot";
            break;
        case AnimationUnit.EffectType.warrior_slash:
            isComboBone = true;
            comboString = "slash";
            break;
        case AnimationUnit.EffectType.mage_cast:
            isComboBone = true;
            comboString = "cast";
            break;
        }
        
        // hunter_shoot plays shoot01 then shoot02 and, via PlayBoneCombo, shoot03 and idle01;
        // Close follows waitTime + delayDestoryTime after start, while the caller waits only for
        // shoot01's length times waitTimeRate.
        if (isComboBone)
        {
            StartCoroutine(PlayBoneCombo(bone, comboString, host));
            StartCoroutine(End(waitTime+delayDestoryTime));
            yield return new WaitForSeconds(bone[comboString + "01"].length * waitTimeRate);
            yield break;
        }
        // The caller waits waitTime * waitTimeRate, and End then waits delayDestoryTime more
        // before Close.
        yield return new WaitForSeconds(waitTime * waitTimeRate);
        StartCoroutine(End());
    }

    private IEnumerator PlayBoneCombo(SmoothMoves.BoneAnimation bone, string keyAnimString, Body host) {
        bone.PlayCrossFade(keyAnimString + "01");
        bone.CrossFadeQueued(keyAnimString + "02", 0.1f);
        // shoot03 starts once the 01 clip's scaled length plus waitTime has passed.
        yield return new WaitForSeconds(bone[keyAnimString + "01"].length * waitTimeRate + waitTime);
        bone.PlayCrossFade(keyAnimString + "03");
        bone.CrossFadeQueued("idle01", 0.1f);
    }
    
    /// <summary>
    /// The effect stays visible for waitTime * waitTimeRate plus delayDestoryTime.
    /// </summary>
    public IEnumerator Play() //播放整个全屏特效
    {
        effect.SetActive(true);
        yield return new WaitForSeconds(waitTime * waitTimeRate);
        StartCoroutine(End());
    }
    
    public IEnumerator Play(Vector3 startPosition)
    {
        effect.transform.position = startPosition;
        yield return StartCoroutine(Play());
    }
    
    /// <summary>
    /// Points the effect's up axis along the direction to the target, with x mirrored when the
    /// effect sits at x &gt; 0: from (2,0) toward (-3,1) the raw direction (-5,1) becomes (5,1).
    /// </summary>
    void SetRotation(Vector3 target) {
        var euler = target - effect.transform.position;
        if (effect.transform.position.x > 0)
            euler.Set(-euler.x, euler.y, euler.z);
        effect.transform.rotation = Quaternion.LookRotation(Vector3.forward, euler);
    }
    Quaternion GetTargetQuaternion(Vector3 target)
    {
        if (effect.transform.position.x > 0)
            return Quaternion.LookRotation(Vector3.forward, (origin == null ? effect.transform.position : origin.position) - target);
        return Quaternion.LookRotation(Vector3.forward, target - (origin == null ? effect.transform.position : origin.position));
    }
    Vector3 GetTargetVector2(Vector3 target)
    {
        Debug.LogError(effect.transform.position + " " + target);
        if (effect.transform.position.x > 0)
            return effect.transform.position - target;
        return target - effect.transform.position;
    }
    /// <summary>
    /// fireOffsetPosition's x is negated when the start is at x &gt;= 0: offset x 1 moves a start
    /// at -3 to -2, and a start at 3 to 2.
    /// </summary>
    public IEnumerator Play(Vector3 startPosition, Vector3 targetPosition, bool fadeOut = false) {
        // fly
        if (startPosition.x < 0) {
            startPosition += new Vector3(fireOffsetPosition.x, fireOffsetPosition.y, fireOffsetPosition.z);
        } else {
            startPosition += new Vector3(-fireOffsetPosition.x, fireOffsetPosition.y, fireOffsetPosition.z);
        }
        effect.transform.position = startPosition;
        SetRotation(targetPosition);
        // Fly time is distance times waitTime / 6; 12 units with waitTime 0.5 takes 1 s.
        var flyTime = Mathf.Pow((targetPosition - startPosition).sqrMagnitude, 0.5f) * waitTime / 6;
        effect.SetActive(true);
        HOTween.To(effect.transform, flyTime, "position", targetPosition);
        // With fadeOut, the effect fades over delayDestoryTime once the flight ends and then
        // closes; without it, Close follows flyTime + delayDestoryTime.
        if (fadeOut)
            StartCoroutine(FadeOut(flyTime, delayDestoryTime));
        else
            StartCoroutine(End(flyTime  + delayDestoryTime));
        yield return new WaitForSeconds(flyTime * waitTimeRate);
    }
    
    
    /// <summary>
    /// Scale resets to one and tweens to scale over the same time as the move.
    /// </summary>
    public IEnumerator PlayFrontBack(Vector3 startPosition, Vector3 targetPosition, float scale) 
    {
        effect.transform.position = startPosition;
        effect.transform.rotation = Quaternion.LookRotation(Vector3.forward, Vector3.right);
        effect.transform.localScale = Vector3.one;
        var flyTime = Mathf.Pow((targetPosition - startPosition).sqrMagnitude, 0.5f) * waitTime / 6;
        effect.SetActive(true);
        HOTween.To(effect.transform, flyTime, "position", targetPosition);
        HOTween.To(effect.transform, flyTime, "localScale", Vector3.one * scale);
        StartCoroutine(End(flyTime + delayDestoryTime));
        yield return new WaitForSeconds(flyTime * waitTimeRate);
    }

    
    /// <summary>
    /// The effect needs a child named "origin". The sweep speed is the angle from +x to the
    /// origin-to-target direction divided by waitTime: 45° with waitTime 0.5 gives 90°/s, clockwise
    /// when the origin is above the target.
    /// </summary>
    public IEnumerator Aim(Vector3 startPosition, Vector3 targetPosition, bool fadeIn = false) 
    {
        // fly
        startPosition += fireOffsetPosition;
        effect.transform.position = startPosition;
        effect.transform.rotation = Quaternion.LookRotation(Vector3.forward, Vector3.right);
        
        effect.SetActive(true);
        origin = effect.transform.Find("origin");
        var angleVel = Vector2.Angle(Vector3.right, targetPosition - origin.position) / waitTime;
        SetAim(origin, angleVel, origin.position.y > targetPosition.y);
        yield return new WaitForSeconds(waitTime * waitTimeRate);
        StartCoroutine(End());
    }
    
    void SetAim(Transform origin, float angleVel, bool clockwise)
    {
        // Each Aim adds a new ArrowAim component to the effect.
        var arrowAim = effect.AddComponent<ArrowAim>();
        arrowAim.angleVelocity = angleVel;
        arrowAim.origin = origin;
        arrowAim.clockwise = clockwise;
    }

    /// <summary>
    /// Hides the effect rather than destroying it.
    /// </summary>
    void Close()
    {
        onDestroy.Invoke();
        effect.SetActive(false);
        sources.ForEach(source => Destroy(source));
    }
    
    IEnumerator End()
    {
        yield return new WaitForSeconds(delayDestoryTime);
        Close();
    }
    
    IEnumerator End(float time)
    {
        yield return new WaitForSeconds(time);
        Close();
    }
    
    IEnumerator FadeOut(float delaytime, float fadetime)
    {
        yield return new WaitForSeconds(delaytime);
        effect.transform.FadeOut(fadetime, EaseType.Linear);
        yield return new WaitForSeconds(fadetime);
        Close();
    }
    
    /// <summary>
    /// Four relative 0.1 s tweens move up 0.2, down 0.2, up and down again, so the caster ends
    /// where it started after 0.4 s; End is not scheduled here.
    /// </summary>
    public IEnumerator Jump(Transform caster)
    {
        Sequence jumpSeq = new Sequence();
        jumpSeq.Append(HOTween.To(caster, 0.1f, "position", new Vector3(0, 0.2f, 0), true));
        jumpSeq.Append(HOTween.To(caster, 0.1f, "position", new Vector3(0, -0.2f, 0), true));
        jumpSeq.Append(HOTween.To(caster, 0.1f, "position", new Vector3(0, 0.2f, 0), true));
        jumpSeq.Append(HOTween.To(caster, 0.1f, "position", new Vector3(0, -0.2f, 0), true));
        jumpSeq.Play();
        yield return StartCoroutine(jumpSeq.WaitForCompletion());
    }
    
    public IEnumerator Shake(Transform target)
    {
        // Shakes by 0.05 on x and y for waitTime.
        yield return StartCoroutine(HOTween.Shake(target, waitTime, "position", new Vector3(0.05f, 0.05f, 0), true, 0.1f, 0.12f).WaitForCompletion());
    }
    

}

/// <summary>
/// Serializable so the audios list can be filled in the inspector.
/// </summary>
[System.Serializable]
public class AudioUnit
{
    public AudioClip audio;
    /// <summary>
    /// See PlayAudio for how the sign of delayTime is read.
    /// </summary>
    public float delayTime = 0;
    public bool loop = false; 
	
    public IEnumerator Play()
    {
        yield return new WaitForSeconds(delayTime);
    }
}

public static class ExtensionClass
{
    static float backZ = 100;
    
    /// <summary>
    /// Returns the point 1.5 above and 4 toward the camera (-z) from the transform.
    /// </summary>
    public static Vector3 GetCenter(this Transform spriteRender)
    {
        return spriteRender.position + new Vector3(0, 1.5f, -4);
    }
    
    public static Vector3 GetBack(this Transform spriteRender)
    {
        // Returns the point 4 units toward -z from the transform.
        return spriteRender.position + Vector3.back * 4;
    }
}
