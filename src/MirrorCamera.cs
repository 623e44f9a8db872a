/*
 * Mirrors the rendered image by scaling the projection matrix on each axis before culling. When
 * exactly one axis is negative, it inverts culling so faces stay visible, then turns that back off
 * after rendering.
 */
using UnityEngine;


[RequireComponent(typeof(Camera))]
[ExecuteInEditMode]
public class MirrorCamera : MonoBehaviour
{
    private Camera camera;

    private void Awake()
    {
        camera = GetComponent<Camera>();
    }


    public Vector2 flipMatrix = Vector2.one;

	void OnPreCull ()
	{
		// Resetting first keeps the scale from building up over frames.
		camera.ResetWorldToCameraMatrix();
		camera.ResetProjectionMatrix();

		Vector3 scale = new Vector3(flipMatrix.x, flipMatrix.y, 1);
		camera.projectionMatrix = camera.projectionMatrix * Matrix4x4.Scale(scale);
	}
	
	void OnPreRender()
	{

		GL.invertCulling = (flipMatrix.x * flipMatrix.y) < 0;
	}
	
	void OnPostRender()
	{
		GL.invertCulling = false;
	}
}
