/*
 * Starts a spike wall animation once, choosing the left or right clip by whether the object's x
 * position is below zero.
 */
using UnityEngine;

public class SpikeWalls : MonoBehaviour {
    Animator anim;

    private bool isOn = false;
    // Use this for initialization
    void Start () {
        anim = GetComponent<Animator>();

    }
	
	// Update is called once per frame
	void Update () {
		
	}

    public void TurnOnWall() {
        // Later calls do nothing after the first, so the clip never restarts; an x of exactly 0
        // plays the right clip.
        if (!isOn) {
            isOn = true;
            if (transform.position.x < 0) {
                anim.Play("Titanus_SpikeWall_Left");
            }
            else {
                anim.Play("Titanus_SpikeWall_Right");
            }
        }
        
       
    }
}
