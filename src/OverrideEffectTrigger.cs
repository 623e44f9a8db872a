/*
 * Swaps effects on EffectTriggers that enter this 2D trigger collider for same-named replacements,
 * and removes those replacements after the trigger leaves. EffectTrigger.Start fills the shared
 * effectTriggersOnScene registry, and OnTriggerEnter2D uses it to find the trigger behind a
 * collider. The exit path does not clear right away: it sets overwritingSound, waits 0.2 seconds,
 * and clears only if no re-entry has reset the flag in the meantime. The registry is emptied when
 * a scene unloads.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public class OverrideEffectTrigger : MonoBehaviour {

    [System.Serializable]
    public class OverwritableTrigger : EffectTrigger.Effect
    {
        /// <summary>
        /// Set while an exit check is waiting; a re-entry clears it to cancel that removal.
        /// </summary>
        [HideInInspector] public bool overwritingSound;
    }

    //
    // Properties
    //
    public List<OverwritableTrigger> overrideEffects;
    /// <summary>
    /// One shared wait object, created by the first Start.
    /// </summary>
    static WaitForSeconds i_fixedWaitAmount;
    /// <summary>
    /// Ensures the sceneUnloaded handler is subscribed once; UnloadDictionary resets it so the next
    /// Start subscribes again.
    /// </summary>
    static bool i_addedToUnloadScene;

    Dictionary<string, OverwritableTrigger> i_effectDictionary = new Dictionary<string, OverwritableTrigger>();
    public static Dictionary<GameObject, EffectTrigger> effectTriggersOnScene = new Dictionary<GameObject, EffectTrigger>();

    void Start()
    {
        for (int i = 0; i < overrideEffects.Count; i++)
        {
            // Dictionary.Add throws if two overrides share a name.
            i_effectDictionary.Add(overrideEffects[i].name, overrideEffects[i]);
        }

        if (!i_addedToUnloadScene)
        {
            i_addedToUnloadScene = true;
            UnityEngine.SceneManagement.SceneManager.sceneUnloaded += UnloadDictionary;
        }

        if (i_fixedWaitAmount == null)
        {
            i_fixedWaitAmount = new WaitForSeconds(0.2f);
        }
    }

    void OnTriggerEnter2D(Collider2D col)
    {
        CallSoundOverride(col.gameObject);
    }

    /// <summary>
    /// Marks each same-named effect on the found trigger as overridden by this object's entry; a
    /// GameObject not in the registry is ignored.
    /// </summary>
    public void CallSoundOverride(GameObject keyOject)
    {
        EffectTrigger targetTrigger = null;
        if (effectTriggersOnScene.ContainsKey(keyOject))
        {
            targetTrigger = effectTriggersOnScene[keyOject];
        }

        if (targetTrigger != null)
        {
            
            for (int i = 0; i < overrideEffects.Count; i++)
            {
                EffectTrigger.Effect curEffect = null;
                if (targetTrigger.GetEffectsDictionary().ContainsKey(overrideEffects[i].name))
                {
                    curEffect = targetTrigger.GetEffectsDictionary()[overrideEffects[i].name];

                    if (curEffect != null)
                    {
                        // If an exit check is waiting, the override is still in place, so clearing
                        // the flag is enough to keep it.
                        if (!i_effectDictionary[overrideEffects[i].name].overwritingSound)
                        {
                            targetTrigger.GetEffectsDictionary()[overrideEffects[i].name].currentOverwriteInstance = i_effectDictionary[overrideEffects[i].name];
                        }
                        else
                        {
                            i_effectDictionary[overrideEffects[i].name].overwritingSound = false;
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Does the same as the GameObject overload, but for a trigger the caller already holds.
    /// </summary>
    public void CallSoundOverride(EffectTrigger targetEffectTrigger)
    {
        if (targetEffectTrigger != null)
        {
            for (int i = 0; i < overrideEffects.Count; i++)
            {
                EffectTrigger.Effect curEffect = null;
                if (targetEffectTrigger.GetEffectsDictionary().ContainsKey(overrideEffects[i].name))
                {
                    curEffect = targetEffectTrigger.GetEffectsDictionary()[overrideEffects[i].name];

                    if (curEffect != null)
                    {
                        if (!i_effectDictionary[overrideEffects[i].name].overwritingSound)
                        {
                            targetEffectTrigger.GetEffectsDictionary()[overrideEffects[i].name].currentOverwriteInstance = i_effectDictionary[overrideEffects[i].name];
                        }
                        else
                        {
                            i_effectDictionary[overrideEffects[i].name].overwritingSound = false;
                        }
                    }
                }
            }
        }
    }

    void OnTriggerExit2D(Collider2D col)
    {
        if (gameObject.activeInHierarchy)
        {
            var coroutine = CheckForDeoverwrites(col);
            // Started only while active, since an inactive object cannot run coroutines.
            StartCoroutine(coroutine);
        }
    }

    IEnumerator CheckForDeoverwrites(Collider2D col)
    {
        // Does nothing after a scene unload until some Start subscribes again.
        if (i_addedToUnloadScene && col != null)
        {
            EffectTrigger targetTrigger = null;
            if (effectTriggersOnScene.ContainsKey(col.gameObject))
            {
                targetTrigger = effectTriggersOnScene[col.gameObject];
            }

            if (targetTrigger != null)
            {
                for (int i = 0; i < overrideEffects.Count; i++)
                {
                    i_effectDictionary[overrideEffects[i].name].overwritingSound = true;

                    // Waits 0.2 seconds per effect, so clearing N overrides takes about N × 0.2
                    // seconds.
                    yield return i_fixedWaitAmount;
                    
                    if (i_effectDictionary[overrideEffects[i].name].overwritingSound)
                    {
                        if (targetTrigger.GetEffectsDictionary().ContainsKey(overrideEffects[i].name))
                        {
                            // Removes the override only if it is still this object's entry, so an
                            // override set by another OverrideEffectTrigger stays.
                            if (targetTrigger.GetEffectsDictionary()[overrideEffects[i].name].currentOverwriteInstance == i_effectDictionary[overrideEffects[i].name])
                            {
                                targetTrigger.GetEffectsDictionary()[overrideEffects[i].name].currentOverwriteInstance = null;
                            }
                        }
                        i_effectDictionary[overrideEffects[i].name].overwritingSound = false;
                    }
                }
            }
        }
        yield return null;
    }

    void UnloadDictionary(Scene scene)
    {
        // Clears the shared state and unsubscribes, so the first Start in the next scene
        // resubscribes.
        i_addedToUnloadScene = false;
        effectTriggersOnScene.Clear();
        UnityEngine.SceneManagement.SceneManager.sceneUnloaded -= UnloadDictionary;
    }
}
