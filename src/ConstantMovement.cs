/*
 * Moves a Rigidbody2D every physics step by a world velocity plus a velocity along its own axes,
 * and turns it at rotation degrees per second.
 */
using UnityEngine;

public class ConstantMovement : MonoBehaviour {
    public Vector2 velocity = Vector2.zero;
    public Vector2 relativeVelocity = Vector2.zero;
    public float rotation;
    public bool useScale;

    private Rigidbody2D rb;

    // Use this for initialization
    void Start () {

        rb = GetComponent<Rigidbody2D>();
        if (rb == null) Destroy(this);
	}
	
	void FixedUpdate () {
        if (velocity != Vector2.zero || relativeVelocity != Vector2.zero) {
            // With useScale, a negative scale mirrors the motion: relativeVelocity (2,0) at scale
            // x -1 moves left at 2 units per second.
            Vector2 sclMod = useScale ? new Vector2(Mathf.Sign(transform.localScale.x), Mathf.Sign(transform.localScale.y)) : Vector2.one;
            rb.MovePosition((Vector2)transform.position + (Vector2.Scale(velocity + (Vector2)transform.right * relativeVelocity.x + (Vector2)transform.up * relativeVelocity.y, sclMod) * Time.deltaTime));
        }

        if (rotation != 0f) {
            rb.MoveRotation(transform.rotation.eulerAngles.z + (rotation * Time.deltaTime));
        }
    }
}
