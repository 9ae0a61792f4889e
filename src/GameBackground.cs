using UnityEngine;

/// <summary>
/// Scrolling background: passes Init and Move to its Floors (its child Floors when none are set).
/// </summary>
public class GameBackground : MonoBehaviour {
    public Floor[] floors;

    Floor[] Floors {
        get {
            if (floors == null || floors.Length == 0) floors = GetComponentsInChildren<Floor>(true);
            return floors;
        }
    }

    public void Init() {
        foreach (var floor in Floors) floor.Init();
    }

    public void Move(float x) {
        foreach (var floor in Floors) floor.Move(x);
    }
}
