/*
 * Drives an Animator's Enabled flag on a repeating on/off cycle and draws a colored debug circle
 * showing the current phase.
 */
using UnityEngine;

public class TimedToggle : MonoBehaviour
{
    public Animator anim;
    public Vector2 cycleTime = Vector2.one;
    public float startOffset;

    // Update is called once per frame
    void Update()
    {
        if (anim != null)
        {
            // cycleTime.x is the on time and y the off time; with x=2, y=1 and offset 0 at t=4.5,
            // 4.5 % 3 = 1.5 < 2, so on. Before startOffset the remainder is negative, so it also
            // reads as on.
            anim.SetBool("Enabled", ((Time.timeSinceLevelLoad-startOffset)%(cycleTime.x+cycleTime.y) < cycleTime.x));
        }
        Tools.DrawCircle(transform.position, 1f, ((Time.timeSinceLevelLoad-startOffset)%(cycleTime.x+cycleTime.y) < cycleTime.x)?Color.green:Color.red);
    }
}
