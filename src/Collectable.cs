using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Base class for pickups. Both enter and stay call HitEffect, so subclasses must guard against
/// collecting twice.
/// </summary>
public class Collectable : MonoBehaviour {
    protected bool collected;
    public string collectEffect = string.Empty;
    protected EffectTrigger effectTrigger;

    protected string uID = string.Empty;

    // Start is called before the first frame update
    void Start() { Initialize(); }

    protected virtual void Initialize() { effectTrigger = GetComponent<EffectTrigger>(); }

    private void OnTriggerEnter2D(Collider2D col) { HitEffect(col); }

    private void OnTriggerStay2D(Collider2D col) { HitEffect(col); }

    protected virtual void HitEffect(Collider2D col) { }

    // Getters
    public bool GetCollected() { return collected; }
    public string GetUID() { return uID; }

    // Used for accessing collectable and upgrade orb programtically.
    public void ForceInit() { Initialize(); }
}
