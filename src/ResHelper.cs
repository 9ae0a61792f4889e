using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using SmoothMoves;

/// <summary>
/// Sprites by name (a blank placeholder named as asked when the art is missing) and bone prefabs,
/// loaded by group from Resources "Bones/<bone>". Each bone has one pooled instance: SpawnBone
/// hands it out (the same one while it is in use), DespawnBone parks it here inactive.
/// bonePoses holds the prefab's "GD" (ground) and "DM" (damage) bone positions as "<bone>_GD"
/// and "<bone>_DM".
/// </summary>
public class ResHelper : SingletonAuto<ResHelper> {
    public const string bonePath = "Bones/";
    public Dictionary<string, Vector3> bonePoses = new Dictionary<string, Vector3>();
    Dictionary<string, Sprite> sprites = new Dictionary<string, Sprite>();
    Dictionary<string, GameObject> prefabs = new Dictionary<string, GameObject>();
    Dictionary<string, string> groups = new Dictionary<string, string>();
    Dictionary<string, BoneAnimation> pool = new Dictionary<string, BoneAnimation>();

    public static Sprite GetSprite(string name) {
        Sprite sprite;
        if (!Instance.sprites.TryGetValue(name, out sprite)) {
            sprite = Sprite.Create(new Texture2D(1, 1), new Rect(0, 0, 1, 1), new Vector2(0.5f, 0.5f));
            sprite.name = name;
            Instance.sprites[name] = sprite;
        }
        return sprite;
    }

    public static IEnumerator LoadHeroBones() {
        return LoadBones(UserData.Instance.heroMgr.heroInfos.ConvertAll(info => info.bone).ToArray(), "Hero");
    }

    /// <summary>
    /// Bones already loaded (in any group) are skipped.
    /// </summary>
    public static IEnumerator LoadBones(string[] bones, string group) {
        var self = Instance;
        foreach (var bone in bones) {
            if (string.IsNullOrEmpty(bone) || self.prefabs.ContainsKey(bone)) continue;
            var request = Resources.LoadAsync(bonePath + bone);
            yield return request;
            var prefab = request.asset as GameObject;
            var anim = prefab == null ? null : prefab.GetComponent<BoneAnimation>();
            if (anim == null) {
                Debug.LogWarning("Invalid bone: " + bone);
                continue;
            }
            self.prefabs[bone] = prefab;
            self.groups[bone] = group;
            self.bonePoses[bone + "_GD"] = Pose(anim, "GD");
            self.bonePoses[bone + "_DM"] = Pose(anim, "DM");
        }
    }

    static Vector3 Pose(BoneAnimation anim, string boneName) {
        var t = anim.GetBoneTransform(boneName);
        return t == null ? Vector3.zero : t.localPosition;
    }

    public static void ClearBones(string group) {
        var self = Instance;
        foreach (var bone in new List<string>(self.groups.Keys)) {
            if (self.groups[bone] != group) continue;
            BoneAnimation anim;
            if (self.pool.TryGetValue(bone, out anim) && anim != null) Destroy(anim.gameObject);
            self.pool.Remove(bone);
            self.prefabs.Remove(bone);
            self.groups.Remove(bone);
            self.bonePoses.Remove(bone + "_GD");
            self.bonePoses.Remove(bone + "_DM");
        }
    }

    /// <summary>
    /// Returns null when the bone is not loaded.
    /// </summary>
    public static BoneAnimation SpawnBone(string name) {
        var self = Instance;
        GameObject prefab;
        if (name == null || !self.prefabs.TryGetValue(name, out prefab)) return null;
        BoneAnimation anim;
        if (!self.pool.TryGetValue(name, out anim) || anim == null) {
            anim = ((GameObject)Instantiate(prefab)).GetComponent<BoneAnimation>();
            anim.name = name;
            self.pool[name] = anim;
        }
        anim.gameObject.SetActive(true);
        return anim;
    }

    public static void DespawnBone(BoneAnimation bone) {
        if (bone == null) return;
        bone.gameObject.SetActive(false);
        bone.transform.parent = Instance.transform;
    }
}
