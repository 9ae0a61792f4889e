using System;

/// <summary>
/// Saved state of one scene: cleared1 means it is open to play, cleared2 that it has been won,
/// firstReward that the first-win reward was given.
/// </summary>
[Serializable]
public class SceneData {
    public int id;
    public bool cleared1;
    public bool cleared2;
    public bool firstReward;
}
