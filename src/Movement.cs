using UnityEngine;

/// <summary>
/// One step of a MovementSystem loop: travel to the next waypoint in time along curve, then wait.
/// </summary>
[System.Serializable]
public class Movement
{
    public Transform waypoint;
    public float time = 1f;
    public float waitTime;
    public AnimationCurve curve = new AnimationCurve();
    public string startEffect = string.Empty;
    public string waitEffect = string.Empty;
}
