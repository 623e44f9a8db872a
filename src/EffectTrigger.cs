/*
 * Plays named effects for one object, where each Effect pairs an optional particle prefab with a
 * sound and Start builds the name lookup that PlayEffect reads. PlayEffect first checks whether
 * OverrideEffectTrigger has swapped in a replacement through currentOverwriteInstance. It then
 * spawns and places the prefab and plays the sound, with 3D sounds scaled by distance. Spawned
 * instances without a Suicide component stay in a purge list, so CheckPurgeList or
 * RemoveFromPurgeList can destroy them later by name or by Effect. Start must run before
 * PlayEffect, because the lookup and the scene registry entry used by OverrideEffectTrigger are
 * filled there. LoopCondition reports, call by call, when the player has left a given attack or
 * animation.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Audio;

public class EffectTrigger : MonoBehaviour
{
    public SpineController spineController;
    /// <summary>
    /// Start registers each entry in the shared effectPair map and, by name, in i_effectDictionary.
    /// </summary>
    public Effect[] effects = new Effect[0];

    /// <summary>
    /// Taken from this GameObject in Start and read by PlayEffect when an effect has
    /// matchFacingRight set.
    /// </summary>
    Actor actorOwner;

    [Header("Spawn Non-Effect Prefabs")]
    [Tooltip("Used with the anim function Spawn Prefab Named")] public bool parentOnSpawn = true;
    /// <summary>
    /// Local-space offset that SpawnPrefabNamed turns into a world point with TransformPoint.
    /// </summary>
    public Vector3 spawnLocation = Vector3.zero;
    /// <summary>
    /// Sound name played once in Start, unless the string is empty.
    /// </summary>
    public string playClipOnStart = string.Empty;

    /// <summary>
    /// Ten slots created in Start; AddSoundToArray fills the first empty one.
    /// </summary>
    AudioSource[] playingAudios;

    /// <summary>
    /// Holds effects whose spawned instance has no Suicide component; each effect appears at most
    /// once and keeps only its latest instance.
    /// </summary>
    List<Effect> effectsPurgeList = new List<Effect>();

    /// <summary>
    /// Name lookup used by PlayEffect and handed to OverrideEffectTrigger through
    /// GetEffectsDictionary.
    /// </summary>
    Dictionary<string, Effect> i_effectDictionary = new Dictionary<string, Effect>();

    float tickTimer;
    const float tickTimerInterval = 0.2f;

    /// <summary>
    /// Shared by every trigger: it maps each Effect object to the EffectTrigger that registered it
    /// in Effect.SetEffectTriggerOwner.
    /// </summary>
    static Dictionary<Effect, EffectTrigger> effectPair = new Dictionary<Effect, EffectTrigger>();

    void Start()
    {
        if (spineController == null)
        {
            // Falls back to a SpineController anywhere below this object.
            spineController = GetComponentInChildren<SpineController>();
        }
        actorOwner = GetComponent<Actor>();

        if (playClipOnStart != string.Empty)
        {
            PlaySound(playClipOnStart);
        }

        playingAudios = new AudioSource[10];

        for (int i = 0; i < effects.Length; i++)
        {
            // Dictionary.Add inside SetEffectTriggerOwner throws if this Effect object is already
            // registered by any trigger.
            effects[i].SetEffectTriggerOwner(this);
        }

        for (int i = 0; i < effects.Length; i++)
        {
            // When two effects share a name, only the first enters the lookup, so PlayEffect can
            // never reach the later ones.
            if ( !(i_effectDictionary.ContainsKey(effects[i].name)) )
            {
                i_effectDictionary.Add(effects[i].name, effects[i]);
            }

            // Every effect starts with no override; OverrideEffectTrigger sets one when this
            // object enters its collider.
            effects[i].currentOverwriteInstance = null;
        }

        // Registers this trigger once per GameObject, so OverrideEffectTrigger can find it from a
        // collider's GameObject.
        if  ( OverrideEffectTrigger.effectTriggersOnScene != null && !(OverrideEffectTrigger.effectTriggersOnScene.ContainsKey(gameObject.gameObject)) )
        {
            OverrideEffectTrigger.effectTriggersOnScene.Add(gameObject.gameObject, this);
        }
    }

    public void SetAnimation(string newAnim)
    {
        if (spineController != null)
        {
            spineController.SetAnimation(newAnim);
        }
        else
        {
            // Without a controller this call only looks one up, and the requested animation is not
            // played.
            spineController = GetComponentInChildren<SpineController>();
        }
    }

    public void SpawnPrefabNamed(string prefab)
    {
        // Loads from the Resources path "Prefabs/<prefab>"; if nothing loads, nothing is spawned.
        GameObject spawned = Resources.Load<GameObject>("Prefabs/" + prefab);

        if (spawned != null)
        {
            spawned = GameObject.Instantiate(spawned, transform.TransformPoint(spawnLocation), Quaternion.identity);

            if (parentOnSpawn)
            {
                spawned.transform.parent = transform;
            }
        }
    }

    public void PlaySound (string clip)
    {
        SoundManager.Play(clip);
    }

    public void AnimPlayEffect(string effectName)
    {
        {
            // Plays with no target, direction or position, and discards the spawned object.
            PlayEffect(effectName, null, Vector2.zero, Vector2.zero);
        }
    }

    /// <summary>
    /// Returns the spawned instance, or null when the name is empty, has no entry, or the resolved
    /// effect has no particle prefab; the sound step runs even when nothing was spawned.
    /// </summary>
    public GameObject PlayEffect(string effectName, GameObject target = null, Vector2 targetDir = default(Vector2), Vector2 targetPos = default(Vector2))
    {
        if (effectName == string.Empty)
        {
            return null;
        }

        Effect effect = null;
        if (i_effectDictionary.ContainsKey(effectName))
        {
            effect = i_effectDictionary[effectName];

            // An override counts only when its name is non-null, and it then replaces the whole
            // effect, including prefab, offsets and sound settings.
            if (i_effectDictionary[effectName].currentOverwriteInstance != null
                && i_effectDictionary[effectName].currentOverwriteInstance.name != null)
            {
                effect = i_effectDictionary[effectName].currentOverwriteInstance;
            }
        }

        if (effect == null)
        {
            return null;
        }

        Quaternion rot = Quaternion.identity;
        Vector2 pos = Vector2.zero;
        GameObject whatSpawned = null;

        // Without a prefab only the sound step below runs.
        if (effect.particlePrefab != null)
        {
            if (target != null)
            {
                pos = target.transform.position;
            }
            else
            {
                pos = transform.position;
            }


            // A non-zero direction rotates the instance about Z by the negated angle that
            // Tools.Angle gives between the prefab's right vector and targetDir; a zero direction
            // keeps the identity rotation.
            if (targetDir != Vector2.zero)
            {
                float angle = 0;
                if (targetDir != Vector2.zero)
                {
                    Vector2 v = effect.particlePrefab.transform.right;
                    angle = Tools.Angle(v, targetDir);
                }

                rot = Quaternion.AngleAxis(-angle, Vector3.forward);
            }

            // Parents to the target only when parentToTarget is set and a target exists; otherwise
            // the instance spawns unparented at pos.
            if (effect.parentToTarget && target != null)
            {
                whatSpawned = Instantiate(effect.particlePrefab, target.transform);
                whatSpawned.transform.position = pos;
                whatSpawned.transform.rotation = rot;
            }
            else
            {
                whatSpawned = Instantiate(effect.particlePrefab, pos, rot);
            }

            // Mirrors the instance when the owner faces left by negating its local x scale, for
            // example 1.5 becomes -1.5.
            if (effect.matchFacingRight && !actorOwner.GetFacingRight())
            {
                var parentScale = whatSpawned.transform.localScale;
                parentScale.x = parentScale.x * -1;
                whatSpawned.transform.localScale = parentScale;
            }

            if (whatSpawned != null)
            {
                // The offset is either added as is, or first scaled per axis by this object's
                // local scale: offset (1, 0.5) with scale (-1, 1) gives (-1, 0.5), mirroring it
                // with the owner.
                if (!effect.offsetByRight)
                {
                    whatSpawned.transform.position = pos + effect.offsetFromTarget;
                }
                else
                {
                    whatSpawned.transform.position = pos + Vector2.Scale(effect.offsetFromTarget, transform.localScale);

                }

                //this could be dangerous to null checks but just do it
                if(whatSpawned.GetComponent<Suicide>() == null && whatSpawned.GetComponentInChildren<Suicide>() == null)
                {
                    // Only instances without a Suicide component are tracked, because these stay
                    // until CheckPurgeList or RemoveFromPurgeList destroys them; the effect is
                    // listed once and keeps its latest instance.
                    effect.SetSpawnedEffect(whatSpawned);
                    if (!effectsPurgeList.Contains(effect))
                        effectsPurgeList.Add(effect);
                }
            }

            // A non-zero targetPos replaces the position set above, offset included; zero is
            // treated as not given.
            if (targetPos != Vector2.zero)
            {
                whatSpawned.transform.position = targetPos;
            }
        }

        // The sound plays when Tools.OnCamera accepts this object's position with 30f, or the
        // effect is marked UI or 3D, whichever holds.
        if (Tools.OnCamera(transform.position, 30f) || effect.UI_Effect || effect.is3dSound)
        {
            float mod3d = 1;
            if (effect.is3dSound)
            {
                // The 3D distance is measured from the spawned instance if there is one, else from
                // this object.
                var checkPos = whatSpawned != null ? whatSpawned.transform.position : transform.position;
                mod3d = Get3dVolume(checkPos, effect.innerBounds, effect.outerBounds, effect.watchesPlayer);
            }

            // Skips the call entirely when the object is outside the outer bounds, where the
            // volume factor is 0.
            if (mod3d > 0)
            {
                SoundManager.Play(effect.soundToPlay, effect.pitch, false, effect.volume * mod3d, effect.outputGroup, effect.hasVariants);
            }
        }
        return whatSpawned;
    }

    /// <summary>
    /// Gives 1 within innerBounds and 0 at or beyond outerBounds on each axis, linear in between,
    /// and multiplies the two axes: inner (0,0), outer (1,1) and offset (0.5, 0.25) give 0.5 × 0.75
    /// = 0.375.
    /// </summary>
    float Get3dVolume(Vector2 pos, Vector2 inBounds, Vector2 outBounds, bool watchesP)
    {
        // The distance is measured from the player when watchesP is set, otherwise from the main
        // camera.
        var diff = pos - (Vector2)(watchesP ? Player.player.transform.position : Camera.main.transform.position);
        Vector2 modified = Vector2.zero;
        modified.x = Mathf.InverseLerp(outBounds.x, inBounds.x, Mathf.Abs(diff.x));
        modified.y = Mathf.InverseLerp(outBounds.y, inBounds.y, Mathf.Abs(diff.y));
        return modified.x * modified.y;
    }

    /// <summary>
    /// Finds the first listed effect with this name; with removeIfFound it destroys that effect's
    /// instance and unlists it, returning null both then and when nothing matches.
    /// </summary>
    public Effect CheckPurgeList(string effectName, bool removeIfFound = false)
    {
        for (int i = 0; i < effectsPurgeList.Count; i++)
        {
            if (effectName == effectsPurgeList[i].name)
            {
                if (removeIfFound)
                {
                    Destroy(effectsPurgeList[i].GetSpawnedEffect());
                    // Returning right after Remove keeps the loop from reading a shifted index.
                    effectsPurgeList.Remove(effectsPurgeList[i]);
                    return null;
                }
                else
                {
                    return effectsPurgeList[i];
                }
            }
        }
        return null;
    }

    public void RemoveFromPurgeList(Effect purgeEffect)
    {
        if (effectsPurgeList.Contains(purgeEffect))
        {
            // Destroys only the latest instance stored on the effect.
            Destroy(purgeEffect.GetSpawnedEffect());
            effectsPurgeList.Remove(purgeEffect);
        }
    }

    /// <summary>
    /// Marks the source as looping and stores it in the first free slot; when all ten slots are
    /// taken, the source is not stored.
    /// </summary>
    void AddSoundToArray(AudioSource audioSource)
    {
        if (audioSource == null)
        {
            return;
        }


        bool added = false;

        for(int i = 0; i < playingAudios.Length; i++)
        {
            if(playingAudios[i] == null)
            {
                added = true;
                audioSource.loop = true;
                playingAudios[i] = audioSource; break;
            }
        }
    }

    public Dictionary<string, Effect> GetEffectsDictionary()
    {
        // Returns the live dictionary, so a caller that sets currentOverwriteInstance on an entry
        // changes what PlayEffect plays here.
        return i_effectDictionary;
    }

    /// <summary>
    /// Settings for one named effect; OverrideEffectTrigger.OverwritableTrigger derives from it so
    /// an override can stand in wherever an Effect is read.
    /// </summary>
    [System.Serializable]
    public class Effect
    {
        public string name;

        //
        // Sound Effect
        //
        [Header("Sound Effect Settings")]
        public string soundToPlay;
        /// <summary>
        /// Multiplied by the 3D distance factor before playing.
        /// </summary>
        [Range(0.0f, 1.0f)] public float volume;
        public float pitch;
        public bool UI_Effect;
        /// <summary>
        /// Sets the sound to play even off camera, with volume from innerBounds and outerBounds.
        /// </summary>
        public bool is3dSound;
        public bool showBounds;
        public bool hasVariants;

        //
        // Visual Particle Effect
        //
        [Header("Particle Effect Settings")]
        public GameObject particlePrefab;
        [Tooltip("Only X is taken into account if there is a rotation")] public Vector2 offsetFromTarget;
        /// <summary>
        /// Runtime-only reference to the last spawned instance, used by the purge methods.
        /// </summary>
        [System.NonSerialized] private GameObject spawnedEffectToPurge;
        public bool offsetByRight;
        public bool matchFacingRight;

        public bool loopable;
        public LoopCondition loopCondition;

        [Header("Audio Mixer")] public AudioMixerGroup outputGroup;
        /// <summary>
        /// When set with a non-null name, PlayEffect uses this override instead of the effect
        /// itself.
        /// </summary>
        [System.NonSerialized][HideInInspector] public OverrideEffectTrigger.OverwritableTrigger currentOverwriteInstance = null;

        public Vector2 innerBounds = Vector2.zero;
        /// <summary>
        /// Per-axis distances: full volume within innerBounds, silence at or past outerBounds.
        /// </summary>
        public Vector2 outerBounds = Vector2.one;
        public bool watchesPlayer = true;
        public bool parentToTarget = true;

        public void SetSpawnedEffect(GameObject spawnedEffect)
        {
            spawnedEffectToPurge = spawnedEffect;
        }

        public GameObject GetSpawnedEffect()
        {
            return spawnedEffectToPurge;
        }

        /// <summary>
        /// Returns the text after the last splitter, or the whole string if there is none; for
        /// example, "a/b/c" split on '/' gives "c".
        /// </summary>
        private string BreakAudioString(string s, char splitter)
        {
            var split = s.Split(splitter);
            return split[split.Length - 1];
        }

        /// <summary>
        /// Throws ArgumentException if this effect already has an owner in the shared map.
        /// </summary>
        public void SetEffectTriggerOwner(EffectTrigger et) { effectPair.Add(this, et); }
    }

    [System.Serializable]
    public class LoopCondition
    {
        public enum LifetimeCondition
        {
            PlayerAnimation,
            PlayerAttack
        }

        public LifetimeCondition loopCondition;
        public string attackConditionExit;
        public string animListConditionExit;

        /// <summary>
        /// Remembered between calls, so the stop condition is detected as a change from the
        /// previous call.
        /// </summary>
        string lastAttack;
        string lastAnim;

        /// <summary>
        /// Meant to be polled repeatedly; it returns true when the player has left the exit attack
        /// or exit animation seen on an earlier call.
        /// </summary>
        public bool CheckLoopStopCondition()
        {
            if (loopCondition == LifetimeCondition.PlayerAttack)
            {
                AttackController.Attack atk = Player.player.GetAtkCon().GetActiveAttackInfo();
                if (atk != null)
                {
                    // With exit "Slash": one call sees Slash and records it, and a later call that
                    // sees a different attack returns true.
                    if (attackConditionExit == lastAttack && atk.name != attackConditionExit)
                    {
                        return true;
                    }
                    else
                    {
                        lastAttack = atk.name;
                    }
                }
                else if (lastAttack != string.Empty)
                {
                    // With no active attack, it returns true once after the exit attack, then
                    // clears lastAttack so the next call does not repeat it.
                    if (attackConditionExit == lastAttack)
                    {
                        lastAttack = string.Empty;
                        return true;
                    }
                }
            }
            else if (loopCondition == LifetimeCondition.PlayerAnimation)
            {
                // An empty animListConditionExit never enters this check, so the animation
                // condition then never stops.
                for (int i = 0; i < animListConditionExit.Length; i++)
                {
                    if (lastAnim == animListConditionExit)
                    {
                        if (Player.player.GetLastAnimationState() != animListConditionExit)
                        {
                            if (Player.player.GetLastAnimationState() == animListConditionExit)
                            {
                                return false;
                            }
                            else
                            {
                                lastAnim = string.Empty;
                                return true;
                            }
                        }
                    }
                }

                if (Player.player != null)
                {
                    // Records the current animation on every call that does not return early, as
                    // the baseline for the next call.
                    lastAnim = Player.player.GetLastAnimationState();
                }
            }
            return false;
        }
    }
}
