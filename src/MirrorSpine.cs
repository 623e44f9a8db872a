/*
 * Makes this object copy a target SpineController each frame: it follows the target's position,
 * its horizontal facing and its active state, and it replays the target's track 0 animation at the
 * same track time. Start must find a SkeletonAnimation before Update can copy animation.
 */
using UnityEngine;

using Spine.Unity;

public class MirrorSpine : MonoBehaviour
{
    public SpineController tarSpine;
    public SkeletonAnimation skeletonAnimation;
    public Spine.AnimationState animationState;
    public Spine.Skeleton skeleton;
    MeshRenderer mesh;
    SpriteRenderer sprite;


    void Start()
    {
        if (skeletonAnimation == null)
        {
            skeletonAnimation = GetComponent<SkeletonAnimation>();
        }

        if (skeletonAnimation != null)
        {
            animationState = skeletonAnimation.state;
            skeleton = skeletonAnimation.skeleton;
        }

        mesh = GetComponent<MeshRenderer>();
        sprite = GetComponent<SpriteRenderer>();
    }

    void Update()
    {
        transform.position = tarSpine.transform.position;

        var scale = transform.localScale;
        // Keeps this object's own x size but takes its sign from the target's world scale, so a
        // flipped target flips the copy.
        scale.x = Mathf.Abs(scale.x) * Mathf.Sign(tarSpine.transform.lossyScale.x);
        transform.localScale = scale;

        if (mesh != null)
        {
            mesh.enabled = tarSpine.gameObject.activeInHierarchy;
        }
        if (sprite != null)
        {
            sprite.enabled = tarSpine.gameObject.activeInHierarchy;
        }


        if (skeletonAnimation != null)
        {
            var tarEntry = tarSpine.animationState.GetCurrent(0);
            if (tarEntry != null)
            {
                var entry = animationState.GetCurrent(0);
                // Starts the animation again only when the names differ; after that, only the time
                // is synced each frame.
                if (entry == null || entry.ToString() != tarEntry.ToString())
                {
                    entry = animationState.SetAnimation(0, tarEntry.ToString(), tarSpine.loop);
                }
                entry.trackTime = tarEntry.trackTime;
            }
        }
    }
}
