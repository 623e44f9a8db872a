/*
 * A save point that stores progress when the player stands in its trigger. A save needs no current
 * checkpoint and no running level transition; the checkpoint then saves through CheckpointManager
 * under its position-based ID and the active scene, and becomes current. Leaving the trigger
 * clears the current state, and CheckpointManager calls back into CallCBs and
 * DeactivateCheckPoint.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.Events;

public class Checkpoint : MonoBehaviour {
    public static bool onCheckpoint;
    public static Checkpoint currentCheckpoint;
    public SpriteRenderer coloredSprite;
    public bool startingCheckpoint;
    public Checkpoint[] deactivatePoints;
    public UnityEvent OnSavedCBs;

    /// <summary>
    /// The ID joins the name with the x and y position, so two checkpoints with the same name in
    /// different places save under different keys.
    /// </summary>
    public string ID { get { return CheckpointManager.GenerateID(name, transform); } }

    // Start is called before the first frame update
    void Start() {
        if(startingCheckpoint) currentCheckpoint = this;
    }

    private void OnTriggerStay2D(Collider2D other) {
        // Requiring currentCheckpoint to be null makes the stay callback save only once per visit,
        // not every physics step.
        if(other.tag == "Player" && currentCheckpoint == null && !LevelManager.levelManager.IsOnTransition()) {
            CheckpointManager.Instance.Save(ID, SceneManager.GetActiveScene().name, this);
            currentCheckpoint = this;
            onCheckpoint = true;
        }
    }

    private void OnTriggerExit2D(Collider2D other) {
        currentCheckpoint = null;
        onCheckpoint = false;
    }

    public void DeactivateCheckPoint() {
        if(coloredSprite != null) coloredSprite.color = Color.red;
    }

    public void CallCBs() {
        OnSavedCBs.Invoke();
    }
}
