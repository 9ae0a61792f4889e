using System;

/// <summary>
/// Keeps the last time the time server gave (in the player's local time) and when gems were last
/// filled.
/// </summary>
[Serializable]
public class TimeManager {
    public DateTime serverTime;
    public DateTime lastFillTime;

    public void Update(DateTime date, bool save = true) {
        serverTime = date;
        UserData.Save(save);
    }

    /// <summary>
    /// Gives the gems at once and notes the server time of the fill.
    /// </summary>
    public void FillGems(int gems, bool save = true) {
        lastFillTime = serverTime;
        UserData.Instance.AddDiamond(gems, false);
        UserData.Save(save);
    }
}
