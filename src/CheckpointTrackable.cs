/*
 * Exposes an object's saveable components to CheckpointManager. Each component is found lazily
 * with GetComponent, the platform on the parent, and cached. Each getter call that finds its cache
 * empty also registers the object with the manager, as Start does, so registration happens on
 * first use. ID is built once from name and position on first access, unless HardSetProperties
 * fixes it first.
 */
using UnityEngine;

public class CheckpointTrackable : MonoBehaviour {
    private bool initialized;
    private string privID;

    private Hurtbox privHurtbox;
    private Trigger privTrigger;
    private EventWave privEventVar;
    private MovementSystem privPlatform;
    private UpgradeOrb privUpgradeeOrb;
    public Hurtbox hurtBox {
        get {
            // The this != null test uses Unity's destroyed-object check. A missing component
            // leaves the cache null, so the lookup and registration repeat on every access; the
            // manager ignores duplicates.
            if(privHurtbox == null && this != null) {
                privHurtbox = GetComponent<Hurtbox>();
                CheckpointManager.Instance.AddInstances(this);
            }
            return privHurtbox;
        }
    }

    public Trigger trigger {
        get { 
            if(privTrigger == null && this != null) {
                privTrigger = GetComponent<Trigger>();
                CheckpointManager.Instance.AddInstances(this);
            }
            return privTrigger;
        }
    }

    public EventWave eventVar {
        get { 
            if(privEventVar == null && this != null) {
                privEventVar = GetComponent<EventWave>();
                CheckpointManager.Instance.AddInstances(this);
            }
            return privEventVar;
        }
    }

    public MovementSystem platform {
        get {
            if(privPlatform == null && this != null) {
                if(transform.parent != null) privPlatform = transform.parent.GetComponent<MovementSystem>();
                CheckpointManager.Instance.AddInstances(this);
            }
            return privPlatform;
        }
    }

    public string ID {
        get {
            if(!initialized) {
                initialized = true;
                // The ID freezes the position at first access, so later movement does not change
                // the key used in latestObjects.
                privID = CheckpointManager.GenerateID(name, transform);
            }
            return privID;
        }
        set {
            if(!initialized) {
                initialized = true;
                privID = CheckpointManager.GenerateID(name, transform);
            }
        }
    }

    public UpgradeOrb urpgradeOrb {
        get {
            if(privUpgradeeOrb == null && this != null) {
                privUpgradeeOrb = GetComponent<UpgradeOrb>();
                CheckpointManager.Instance.AddInstances(this);
            }
            return privUpgradeeOrb;
        }
    }

    void Start() {
        CheckpointManager.Instance.AddInstances(this);
    }

    /// <summary>
    /// Fixes the ID before any access, so the getter never builds one from name and position.
    /// </summary>
    public void HardSetProperties(string ID) {
        initialized = true;
        privID = ID;
    }
}
