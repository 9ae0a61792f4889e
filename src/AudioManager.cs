using UnityEngine;

/// <summary>
/// Plays sound effects and the background music from Resources "Sounds/<name>" on its two
/// AudioSources, muted as the save's isMusicOn and isSoundOn say (Refresh runs on UserData.onSoundsUpdate).
/// </summary>
public class AudioManager : SingletonAuto<AudioManager> {
    public AudioSource bgm;
    public AudioSource sound;

    void OnEnable() {
        if (bgm == null) bgm = gameObject.AddComponent<AudioSource>();
        if (sound == null) sound = gameObject.AddComponent<AudioSource>();
        UserData.onSoundsUpdate += Refresh;
        Refresh();
    }

    void OnDisable() {
        UserData.onSoundsUpdate -= Refresh;
    }

    public void Refresh() {
        bgm.mute = !UserData.Instance.isMusicOn;
        sound.mute = !UserData.Instance.isSoundOn;
    }

    /// <summary>
    /// A missing sound gives a silent placeholder clip with that name.
    /// </summary>
    static AudioClip Load(string name) {
        if (string.IsNullOrEmpty(name)) return null;
        return Resources.Load<AudioClip>("Sounds/" + name) ?? new AudioClip { name = name };
    }

    public static void Play(string name) {
        Play(name, 1f);
    }

    public static void Play(string name, float volume) {
        var clip = Load(name);
        if (clip != null) Instance.sound.PlayOneShot(clip, volume);
    }

    /// <summary>
    /// Background music: replaces the clip playing on bgm.
    /// </summary>
    public static void Play(string name, bool loop, float volume) {
        var bgm = Instance.bgm;
        bgm.clip = Load(name);
        bgm.loop = loop;
        bgm.volume = volume;
        bgm.Play();
    }
}
