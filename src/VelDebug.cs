/*
 * Records the Rigidbody2D's velocity each physics step in a fixed-length rolling list and draws it
 * as two gizmo graphs: x in red on the upper band, y in green on the lower band. Awake fills the
 * list with zeros, FixedUpdate logs the velocity and shifts the list, and OnDrawGizmos reads the
 * list and the scale that FixedUpdate computes.
 */
using UnityEngine;
using System.Collections.Generic;


[RequireComponent (typeof (Rigidbody2D))]
public class VelDebug : MonoBehaviour
{
	private Rigidbody2D rb;
	public int graphLength = 100;
	public Vector2 graphSize = Vector2.one / 2;
	List<Vector2> history = new List<Vector2>();
	Vector2 graphScale = Vector2.one;
	
	void Awake ()
	{
		rb = GetComponent<Rigidbody2D>();
		InitHistory();
	}

	void FixedUpdate()
	{
		print(rb.velocity);
		UpdateHistory();
	}

	void InitHistory ()
	{	
		history = new List<Vector2>();
		for (int i = 0; i < graphLength; i ++)
		{
			history.Add(Vector2.zero);
		}
	}

	void UpdateHistory ()
	{
		// Rebuilds the list if graphLength has changed, so its length always matches before the
		// add and remove.
		if (history.Count != graphLength)
		{
			InitHistory();
		}

		history.Add(rb.velocity);
		history.RemoveAt(0);

		// Starting at one keeps small velocities from being stretched: a peak |x| of 0.4 leaves
		// the scale at 1, while a peak of 8 maps 8 to the band's full half height.
		graphScale = Vector2.one;
		for (int i = 0; i < history.Count; i ++)
		{
            graphScale.x = Mathf.Max(graphScale.x, Mathf.Abs(history[i].x));
            graphScale.y = Mathf.Max(graphScale.y, Mathf.Abs(history[i].y));
		}
	}

	void OnDrawGizmos ()
	{
		if (rb != null)
		{	
			// Half height of each band, centred at 0.75 and 0.25.
			float lineSize = graphSize.y / 4;

			Gizmos.color = Color.white;
			Gizmos.DrawLine(Tools.FlatCam(graphSize.x, 0.75f + lineSize), Tools.FlatCam(graphSize.x, 0.75f - lineSize));
			Gizmos.DrawLine(Tools.FlatCam(0, 0.75f + lineSize), Tools.FlatCam(graphSize.x, 0.75f + lineSize));
			Gizmos.DrawLine(Tools.FlatCam(0, 0.75f - lineSize), Tools.FlatCam(graphSize.x, 0.75f - lineSize));
            Gizmos.DrawLine(Tools.FlatCam(graphSize.x, 0.25f + lineSize), Tools.FlatCam(graphSize.x, 0.25f - lineSize));
			Gizmos.DrawLine(Tools.FlatCam(0, 0.25f + lineSize), Tools.FlatCam(graphSize.x, 0.25f + lineSize));
			Gizmos.DrawLine(Tools.FlatCam(0, 0.25f - lineSize), Tools.FlatCam(graphSize.x, 0.25f - lineSize));

			for (int i = 1; i < history.Count; i ++)
			{
				Gizmos.color = Color.red;
				Gizmos.DrawLine(
					Tools.FlatCam(Mathf.Lerp(0, graphSize.x, (float) (i - 1) / (float) history.Count), 0.75f + lineSize * (history[i - 1].x / graphScale.x)),
					Tools.FlatCam(Mathf.Lerp(0, graphSize.x, (float) i / (float) history.Count), 0.75f + lineSize * (history[i].x / graphScale.x))
				);

				Gizmos.color = Color.green;
				Gizmos.DrawLine(
					Tools.FlatCam(Mathf.Lerp(0, graphSize.x, (float) (i - 1) / (float) history.Count), 0.25f + lineSize * (history[i - 1].y / graphScale.y)),
					Tools.FlatCam(Mathf.Lerp(0, graphSize.x, (float) i / (float) history.Count), 0.25f + lineSize * (history[i].y / graphScale.y))	
				);
			}
		}
	}
}
