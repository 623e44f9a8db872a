/*
 * Drives one Spine skeleton each frame while it is on camera. It sets playback speed, or pause or
 * scrubbing, and loop state on track 0, applies color tints and keeps the mesh sorting order.
 * SetAnimation switches clips and resets speed and scrubbing. The other public methods adjust the
 * speed multiplier, skin, time and layer offset that Update reads. Start must find a
 * SkeletonAnimation before most members work.
 */
using UnityEngine;

using Spine.Unity;

public class SpineController : MonoBehaviour
{
    public bool active = true;
    public bool paused;
    public bool useOverride;
    public bool allowRestart;
    [Range(0, 1)] public float overrideTime;
    string lastAnim = "Idle";
    public float orderInLayer;
    public bool loop;

    SpineOutline outline;

    public SkeletonAnimation skeletonAnimation;
    public Spine.AnimationState animationState;
    public Spine.Skeleton skeleton;

    public Color colorShift = new Color(1, 1, 1, 1);
    public Color colorShiftOverride = Color.white;
    public float playSpeed = 1;
    float randSpeed = 1;

    MeshRenderer mesh;
    int offsetLayer;


    void Start()
    {
        if (skeletonAnimation == null)
        {
            skeletonAnimation = GetComponent<SkeletonAnimation>();
        }

        if(skeletonAnimation == null)
        {
            // Searches the parent and all of its children.
            skeletonAnimation = transform.parent.GetComponentInChildren<SkeletonAnimation>();
        }

        if (skeletonAnimation != null)
        {
            animationState = skeletonAnimation.state;
            skeleton = skeletonAnimation.skeleton;
        }

        mesh = GetComponent<MeshRenderer>();

        if (colorShift != Color.white)
        {
            skeleton.SetColor(colorShift);
        }
        outline = GetComponent<SpineOutline>();
    }

    void Update()
    {
        if (Tools.OnCamera(transform.position, 30f))
        {
            if (active && skeletonAnimation != null && animationState != null)
            {

                if (paused)
                {
                    animationState.TimeScale = 0;
                }
                else
                {
                    // useOverride freezes time so overrideTime can set the position by hand;
                    // otherwise the speed is playSpeed × randSpeed.
                    animationState.TimeScale = useOverride ? 0 : playSpeed * randSpeed;
                }


                // With reverse playback, a track time below one animation length is shifted up by
                // that length: end 1.0 and time 0.3 give 1.3.
                if (playSpeed < 0 && animationState.GetCurrent(0).trackTime < animationState.GetCurrent(0).animationEnd)
                {
                    animationState.GetCurrent(0).trackTime += animationState.GetCurrent(0).animationEnd;
                }

                float timeRatio = (animationState.GetCurrent(0).trackTime / animationState.GetCurrent(0).animationEnd);

                // Loop is set only between 10% and 90% of the clip, and stays off until any mix
                // into this clip has finished.
                if (timeRatio > 0.1f && timeRatio < 0.9f)
                {
                    animationState.GetCurrent(0).loop = animationState.GetCurrent(0).MixTime >= animationState.GetCurrent(0).MixDuration ? loop : false;
                }

                if (useOverride)
                {
                    // Scrubs to a fraction of the clip: end 2 s and overrideTime 0.25 give 0.5 s.
                    animationState.GetCurrent(0).trackTime = animationState.GetCurrent(0).animationEnd * overrideTime;
                }
            }

            if (skeletonAnimation != null)
            {
                if (skeleton.GetColor() != colorShift)
                {
                    skeleton.SetColor(colorShift);
                }

                // Any non-white colorShiftOverride is applied after colorShift, so it wins.
                if (skeleton.GetColor() != colorShiftOverride && colorShiftOverride != Color.white)
                {
                    skeleton.SetColor(colorShiftOverride);
                }
            }

            if (mesh != null)
            {
                if (mesh.sortingOrder != (Mathf.FloorToInt(orderInLayer) + offsetLayer))
                {
                    // Uses the floor of orderInLayer plus the offset, for example 3.7 with offset
                    // 2 gives 5, and writes only when it changes.
                    mesh.sortingOrder = Mathf.FloorToInt(orderInLayer) + offsetLayer;
                }
            }
        }
    }

    public void SetAnimation(string newAnim)
    {
        // Switches only on a new name unless allowRestart is set, and clears scrubbing and speed
        // changes.
        if (allowRestart || (animationState != null && animationState.GetCurrent(0).ToString() != newAnim))
        {
            lastAnim = animationState.GetCurrent(0).ToString();
            useOverride = false;
            playSpeed = 1;
            animationState.TimeScale = useOverride ? 0 : playSpeed * randSpeed;
            if(newAnim == "Wall Climb")
            {
                loop = true;
            }
            else
            {
                loop = false;
            }
            float atime = animationState.GetCurrent(0).trackTime;
            animationState.SetAnimation(0, newAnim, loop);
            // Going from "Air X" to "X", for example from "Air Run" to "Run", continues at the
            // same track time.
            if (lastAnim == "Air " + newAnim)
            {
                animationState.GetCurrent(0).trackTime = atime;
            }
        }
    }
    public void SetSkin(string newSkin)
    {
        skeletonAnimation.Skeleton.SetSkin(newSkin);
        skeletonAnimation.Skeleton.SetSlotsToSetupPose();
        if (skeleton == null)
        {
            skeleton = skeletonAnimation.skeleton;
        }
        // Applies the current animation at once so the new skin shows its pose.
        skeletonAnimation.AnimationState.Apply(skeleton);
    }
    public void ResetAnim()
    {
        animationState.GetCurrent(0).trackTime = 0f;
    }

    public void Pause(bool doPause)
    {
        paused = doPause;
    }

    public void SetOutlineColor(bool overrideColor, Color color = new Color())
    {
        if (outline != null)
        {
            outline.SetOutlineColor(overrideColor, color);
        }
    }

    public void SetLayerOffset(int offset)
    {
        offsetLayer = offset;
    }

    public void SetRandSpeed(float newSpeed)
    {
        randSpeed = newSpeed;
    }

    public void SetTime(float time)
    {
        // Uses the fractional part of time, so 2.25 maps to 25% of the clip; C# % keeps the sign,
        // so negative input gives a negative time.
        animationState.GetCurrent(0).trackTime = animationState.GetCurrent(0).animationEnd * (time % 1);
    }
}
