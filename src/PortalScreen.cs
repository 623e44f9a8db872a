/*
 * Keeps the Animator's LevelSelectOn flag equal to the static
 * MenuObjectLevelSelect.levelSelectActive. The flag is cleared on Start and then copied each frame
 * whenever the two differ.
 */
using UnityEngine;

public class PortalScreen : MonoBehaviour
{
    private Animator myAnimator;
    private float timer = 0;

    // Start is called before the first frame update
    void Start()
    {
        myAnimator = GetComponent<Animator>();
        if (myAnimator != null)
        {
            if (myAnimator.GetBool("LevelSelectOn") == true)
            {
                myAnimator.SetBool("LevelSelectOn", false);
            }
        }
    }

    // Update is called once per frame
    void Update()
    {
        if (myAnimator != null)
        {
            // Writing only on a mismatch keeps the log and the SetBool call from repeating every
            // frame.
            if (myAnimator.GetBool("LevelSelectOn") != MenuObjectLevelSelect.levelSelectActive)
            {
                myAnimator.SetBool("LevelSelectOn", MenuObjectLevelSelect.levelSelectActive);
                Debug.Log("Turns me " + MenuObjectLevelSelect.levelSelectActive);
            }
        }
    }
}
