/*
 * Abstract base for moving objects. Start runs the virtual Initialize, which finds a Rigidbody2D
 * if none is assigned.
 */
using UnityEngine;

public abstract class Movable : MonoBehaviour
{
    [Range(0f,1f)]
    public float startOffset;

    public Rigidbody2D rb;

    protected void Start()
    {
        Initialize();
    }

    public float GetOffset(float progress)
    {
        // Wraps past 1; for example, progress 0.7 with offset 0.5 gives 0.2.
        return (progress + startOffset) % 1f;
    }

    protected virtual void Initialize()
    {
        if (rb == null)
            rb = gameObject.GetComponent<Rigidbody2D>();
    }

    public virtual void OnTeleport()
    {
       
    }
}
