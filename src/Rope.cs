/*
 * Builds a physics rope between a start and an end point out of child segment objects. Each
 * segment has a capsule collider and a Rigidbody2D and is linked toward the start by a hinge and a
 * maximum-distance joint. The extra ropeDist joint also caps the span between the first and last
 * segments. Start generates the rope. ChangeLength then alters the target length, and FixedUpdate
 * lets ResizeRope add or remove one segment per physics step at index 0. The first segment is
 * stretched to absorb the remainder. Update draws the rope with a LineRenderer and turns physics
 * off when neither end is on camera.
 */
using UnityEngine;
using Spine;
using System.Collections.Generic;
using Spine.Unity;

public class Rope : MonoBehaviour {
	/// <summary>
	/// hinge and dist attach a segment to its neighbor toward the start, or to the start anchor.
	/// Either can be null, for example on segment 0 when the start is not locked.
	/// </summary>
	public class Segment {
		public GameObject gameObject;
		public Rigidbody2D rb;
		public CapsuleCollider2D col;
		public HingeJoint2D hinge;
		public DistanceJoint2D dist;
	}

	[Header ("Position Settings")]
	public GameObject startTar;
	public bool startNodeLocked;
	public GameObject endTar;
	public bool endNodeLocked;
	public float segmentDrag;

	public bool useFlexLimit;
	
	[Header ("Rope Settings")]
	public Vector2 segmentSize = Vector2.one;
	public float segmentMass = 1;
	public float flexLimit = 180;

	public float tautLimit = 60;

	public Vector2 startOffset = Vector2.zero, endOffset = Vector2.zero;
	/// <summary>
	/// These hold the end targets' bodies only when that end is locked to an object with a
	/// Rigidbody2D. Sleep switches their simulation together with the rope's.
	/// </summary>
	Rigidbody2D startRB, endRB;

	LineRenderer line;
	/// <summary>
	/// Joint from the last segment to the first segment that caps the rope's overall span. It is
	/// re-pointed whenever a different segment becomes first.
	/// </summary>
	DistanceJoint2D ropeDist;

	List<Segment> segments = new List<Segment> ();

	/// <summary>
	/// length is the wanted length, and lastLength is the length the rope was last fitted to. Any
	/// difference makes FixedUpdate refit the rope.
	/// </summary>
	private float length, lastLength;

	//hook functions
	void Start () {
		line = GetComponent<LineRenderer> ();
		// The line stays hidden until UpdateLineRenderer first runs while an end is on camera.
		// ResizeRope right after generation fits the first segment to the measured length.
		line.enabled = false;
		GenerateRope ();
		ResizeRope ();
	}

	void FixedUpdate () {
		// Exact float comparison, so any call to ChangeLength causes a refit on the next physics
		// step.
		if (length != lastLength) {
			ResizeRope ();
		}
	}

	void Update () {
		if (segments.Count > 0) { //Only simulate the rope while one of its ends is on camera
			if (Tools.OnCamera (GetStartPos ()) || Tools.OnCamera (GetEndPos ())) {
				UpdateLineRenderer ();
				// Sleep takes the value to give Rigidbody2D.simulated, so true turns physics on
				// while visible.
				Sleep (true);
			} else {
				Sleep (false);
			}
		}
	}

	void GenerateRope() {
		if (segments.Count != 0) {
			ClearRope ();
		}
		length = Tools.QuickDist (GetStartPos (), GetEndPos ());
		// At least two segments are built. With segmentSize.y 1, a length of 5 gives 5 segments
		// and a length of 0.5 gives 2. Segment i is centered at fraction (i+0.5)/n from start to
		// end, so segment 0 is nearest the start.
		Segment[] ropeSegments = new Segment[Mathf.CeilToInt(Mathf.Max(length/segmentSize.y, 2))];
		for (int i = 0; i < ropeSegments.Length; i++) {
			ropeSegments [i] = GenerateSegment (i, Vector2.Lerp(GetStartPos (), GetEndPos (), (i+0.5f)/ropeSegments.Length));
			// A locked start with a body gets a hinge at startOffset in that body's local space,
			// plus a distance cap of one segment length plus the current center-to-target
			// distance. Without a body, the hinge pins to the world point GetStartPos.
			if (i == 0 && startNodeLocked) {
				startRB = startTar.GetComponent<Rigidbody2D> ();
				if (startRB != null) {
				    ropeSegments [i].hinge = GenerateHinge (ropeSegments [i].rb, startRB, false, startOffset, true);
					ropeSegments [i].dist = GenerateDistLimit (ropeSegments [i].rb, startRB, segmentSize.y+Tools.QuickDist(ropeSegments [i].gameObject.transform.position, startTar.transform.position), true, startOffset);
				} else {
					ropeSegments [i].hinge = GenerateHinge (ropeSegments [i].rb, GetStartPos(), false);
				}
			}
			// Every later segment hinges its top to the previous segment's bottom. It also gets a
			// slack distance limit of 2.5 segment lengths.
			if (i > 0) {
				ropeSegments [i].hinge = GenerateHinge (ropeSegments [i].rb, ropeSegments [i - 1].rb);
				ropeSegments [i].dist = GenerateDistLimit (ropeSegments [i].rb, ropeSegments [i - 1].rb, segmentSize.y * 2.5f);
			}
			// Locked end joints attach at the segment's bottom and keep collision with the target.
			// They are not stored in the Segment, whose hinge field still refers to the previous
			// segment.
			if (i == ropeSegments.Length - 1 && endNodeLocked) {
				endRB = endTar.GetComponent<Rigidbody2D> ();
				if (endRB != null) { //tether is the end target
					GenerateHinge (ropeSegments [i].rb, endRB, true, endOffset, true);
				} else { //end target is a static position
					GenerateHinge (ropeSegments [i].rb, GetEndPos (), true);
				}
			}
		}

		// Caps the first-to-last span at the full segment length plus 0.5, so 5 segments of height
		// 1 give 5.5.
		ropeDist = GenerateDistLimit (ropeSegments [ropeSegments.Length - 1].rb, ropeSegments [0].rb, ropeSegments.Length*segmentSize.y+0.5f);

		lastLength = length;
		segments = new List<Segment>(ropeSegments);
	}

	Segment GenerateSegment(int index, Vector2 pos) {
		Segment seg = new Segment ();
		seg.gameObject = new GameObject ("RopeSegment" + index);
		seg.gameObject.layer = LayerMask.NameToLayer ("Rope");
		seg.gameObject.transform.position = pos;
		// The forward axis stays on +z, so local up lies along start minus end and points from the
		// end toward the start.
		seg.gameObject.transform.LookAt ((Vector3)pos + Vector3.forward, GetStartPos () - GetEndPos ());
		seg.gameObject.transform.parent = transform;

		seg.col = seg.gameObject.AddComponent<CapsuleCollider2D> ();
		seg.col.size = segmentSize;

		seg.rb = seg.gameObject.AddComponent<Rigidbody2D> ();
		// Bodies begin asleep and do not move until something wakes them.
		seg.rb.sleepMode = RigidbodySleepMode2D.StartAsleep;
		seg.rb.drag = segmentDrag;

		return seg;
	}

	/// <summary>
	/// The anchor sits at the segment's top, or at its bottom when connectAtBase is set. By default
	/// the connected anchor is the previous segment's bottom; otherwise prevOffset is used in the
	/// connected body's local space.
	/// </summary>
	HingeJoint2D GenerateHinge(Rigidbody2D newSeg, Rigidbody2D prevSeg, bool connectAtBase=false, Vector2 prevOffset = new Vector2(), bool useOffset = false) {
		HingeJoint2D joint = newSeg.gameObject.AddComponent<HingeJoint2D>();
		joint.autoConfigureConnectedAnchor = false;
		joint.connectedBody = prevSeg;
		joint.anchor = (connectAtBase ? Vector2.down : Vector2.up) * segmentSize.y / 2;
		if (useFlexLimit) {
			joint.useLimits = useFlexLimit;
			JointAngleLimits2D limits = joint.limits;
			limits.max = flexLimit;
			limits.min = -flexLimit;
			joint.limits = limits;
		}

		if (!useOffset) {
			joint.connectedAnchor = Vector2.down * segmentSize.y / 2;
		} else {
			joint.connectedAnchor = prevOffset;
		}

		joint.enableCollision = connectAtBase;

		return joint;
	}

	/// <summary>
	/// There is no connectedBody here, so connectedAnchor is read as a world-space point.
	/// </summary>
	HingeJoint2D GenerateHinge(Rigidbody2D seg, Vector2 point, bool connectAtBase = false) {
		HingeJoint2D joint = seg.gameObject.AddComponent<HingeJoint2D>();
		joint.autoConfigureConnectedAnchor = false;
		joint.anchor = (connectAtBase ? Vector2.down : Vector2.up) * segmentSize.y / 2;
		joint.connectedAnchor = point;
		if (useFlexLimit) {
			joint.useLimits = useFlexLimit;
			JointAngleLimits2D limits = joint.limits;
			limits.max = flexLimit;
			limits.min = -flexLimit;
			joint.limits = limits;
		}

		joint.enableCollision = connectAtBase;

		return joint;
	}

	/// <summary>
	/// Links newSeg's bottom to prevSeg's top, which are the far ends of two adjacent segments. A
	/// straight pair spans 2 segment lengths, so the usual 2.5 leaves half a segment of slack.
	/// maxDistanceOnly lets the pair bunch up but not stretch further.
	/// </summary>
	DistanceJoint2D GenerateDistLimit(Rigidbody2D newSeg, Rigidbody2D prevSeg, float length, bool overrideOffset = false, Vector2 tarOffset = new Vector2()) {
		DistanceJoint2D joint = newSeg.gameObject.AddComponent<DistanceJoint2D>();
		joint.autoConfigureDistance = false;
		joint.autoConfigureConnectedAnchor = false;
		joint.connectedBody = prevSeg;
		joint.anchor = Vector2.down * segmentSize.y / 2;
		joint.connectedAnchor = (overrideOffset ? tarOffset : (Vector2.up * segmentSize.y / 2));
		joint.distance = length;
		joint.maxDistanceOnly = true;

		return joint;
	}

	//Destroys the rope
	void ClearRope() {
		for (int i = 0; i < segments.Count; i++) {
			if (segments [i] != null) {
				Destroy (segments [i].gameObject);
			}
		}
		segments.Clear ();
	}

	//Update the line renderer
	void UpdateLineRenderer() {
		line.enabled = true;
		// Draws n segments as n+1 points: a point past each segment's top, plus the last segment's
		// bottom. The top point is (width+height)/2 along up, so size (0.2, 1) gives 0.6 above the
		// center. The texture repeats 4 times per unit of length.
		line.positionCount = segments.Count + 1;
		line.widthMultiplier = segmentSize.x;
		Vector3[] positions = new Vector3[segments.Count + 1];
		for (int i = 0; i < segments.Count; i++) {
			positions [i] = segments [i].gameObject.transform.position + segments [i].gameObject.transform.up * (segmentSize.x + segmentSize.y) / 2;
			Tools.DrawX (positions [i], 0.5f, new Color ());
		}
		positions [segments.Count] = segments[segments.Count-1].gameObject.transform.position + segments [segments.Count - 1].gameObject.transform.up * -segmentSize.y / 2;
		line.SetPositions (positions);
		line.material.SetTextureScale ("_MainTex", new Vector2 (length * 4, 1));
	}

	//Put the rope to sleep
	void Sleep(bool simulate) {
		// Acts only when the first segment's state differs, so repeated calls with the same value
		// do nothing. The end target bodies are switched along with the segments.
		if (segments [0].rb.simulated != simulate) {
			if (startRB != null) {
				startRB.simulated = simulate;
			}
			for (int i = 0; i < segments.Count; i++) {
				segments [i].rb.simulated = simulate;
			}
			if (endRB != null) {
				endRB.simulated = simulate;
			}
		}
	}

	//Prevents NaN cases and scales the rope
	void ResizeRope () {
		// Target count is floor(max((length - width) / height, 2)). With length 5.3, width 0.2 and
		// height 1 it gives floor(5.1) = 5. At most one segment is added or removed per call.
		if (length > segmentSize.y * 2) { //Min length is 2 segments.
			int neededSegments = Mathf.FloorToInt(Mathf.Max ((length - segmentSize.x) / segmentSize.y, 2));
			if (neededSegments > segments.Count) { //add segments if we should have more
				AddSegment ();
			} else if (neededSegments < segments.Count) { //remove segments if we should have less
				RemoveSegment ();
			}
			// The first segment absorbs the leftover. With length 5.3, 5 segments and height 1,
			// extraLength is 1.3, its hinge anchor moves to 0.65 and segment 1's connected anchor
			// to -0.65.
			float extraLength = length - (segmentSize.y * (segments.Count - 1));
			segments [0].col.size = new Vector2 (segmentSize.x, extraLength);
			if (segments [0].hinge != null) {
				segments [0].hinge.anchor = new Vector2 (segments[0].hinge.anchor.x, extraLength/2);
			}
			segments [1].hinge.connectedAnchor = new Vector2 (segments[1].hinge.connectedAnchor.x, -extraLength/2);;
			segments [1].dist.connectedAnchor = new Vector2 (segments[1].hinge.connectedAnchor.x, -extraLength/2);;
			ropeDist.distance = length;
			ropeDist.connectedAnchor = new Vector2 (0, extraLength/2);
			if (neededSegments != segments.Count) {
				return; // lastLength stays behind so the next FixedUpdate resizes again
			}
		} else if(SpringHook.hookedObject!=null && SpringHook.hookedObject.grabbable) { //If the distance is shorter than 2 segments (grabbing things)
			if (length > segmentSize.y) { //If the length can still fit the rope collider, resize it and stop simulating it
				if (segments.Count > 1) { //remove extra segments
					RemoveSegment ();
				}
				segments [0].col.size = new Vector2 (segmentSize.x, length);
				if (segments [0].hinge != null) {
					segments [0].hinge.anchor = new Vector2 (segments[0].hinge.anchor.x, length/2);
				}
			} else {
				Player.player.InitGrab (SpringHook.hookedObject);
				Player.player.GetHook ().ResetHook ();
			}
		} else { //Generic small length, just force it to be min length
			// Any other short length is clamped to two segments, so height 1 gives 2.
			length = segmentSize.y*2;
		}
		lastLength = length;
	}

	/// <summary>
	/// Inserts a new segment at index, placed one segment height along up, toward the start, from
	/// the current segment there. The new segment takes over that segment's start-side hinge, and
	/// the old one is relinked to it.
	/// </summary>
	void AddSegment(int index=0) {
		Segment newSeg = GenerateSegment (index, segments [index].gameObject.transform.position + segments[index].gameObject.transform.up*segmentSize.y);
		if (segments [index].hinge != null) {
			if (segments [index].hinge.connectedBody != null) {
				newSeg.hinge = GenerateHinge (newSeg.rb, segments [index].hinge.connectedBody, false, segments [index].hinge.connectedAnchor, true);
			} else {
				newSeg.hinge = GenerateHinge (newSeg.rb, segments [index].hinge.connectedAnchor);
			}
			segments [index].hinge.connectedBody = newSeg.rb;
			segments [index].hinge.connectedAnchor = Vector2.down * segmentSize.y / 2;
		} else {
			segments [index].hinge = GenerateHinge (segments [index].rb, newSeg.rb);
		}
		// The new segment inherits the old distance joint's target, anchor and distance, while the
		// old segment gets a standard 2.5-height link to the new one.
		if (segments [index].dist != null) {
			newSeg.dist = GenerateDistLimit (newSeg.rb, segments[index].dist.connectedBody, segments[index].dist.distance, true, segments [index].dist.connectedAnchor);
			segments [index].dist.connectedBody = newSeg.rb;
			segments [index].dist.connectedAnchor = Vector2.up * segmentSize.y / 2;
			segments [index].dist.distance = segmentSize.y * 2.5f;
		} else {
			segments [index].dist = GenerateDistLimit (segments [index].rb, newSeg.rb, segmentSize.y * 2.5f);
		}

		// The old first segment returns to normal size. ResizeRope then stretches whichever
		// segment is now first.
		segments [index].col.size = new Vector2 (segmentSize.x, segmentSize.y);
		segments [index].hinge.anchor = new Vector2 (segments[0].hinge.anchor.x, segmentSize.y / 2);
		segments [index + 1].hinge.connectedAnchor = new Vector2 (segments[1].hinge.connectedAnchor.x, -segmentSize.y / 2);
		segments [index + 1].dist.connectedAnchor = new Vector2 (segments[1].hinge.connectedAnchor.x, -segmentSize.y / 2);

		// Insertion shifts indices, so names are renumbered to match list positions.
		segments.Insert (index, newSeg);
		for (int i = 0; i < segments.Count; i++) {
			segments [i].gameObject.name = "RopeSegment" + i;
		}
		if (index == 0) {
			ropeDist.connectedBody = segments [0].rb;
		}
	}
	/// <summary>
	/// Removes the segment at index, which needs at least two segments. The next segment inherits
	/// its start-side hinge and distance joint, or drops its own if the removed segment had none.
	/// </summary>
	void RemoveSegment(int index=0) {
		if (segments [index].hinge != null) {
			segments [index + 1].hinge.connectedBody = segments [index].hinge.connectedBody;
			segments [index + 1].hinge.connectedAnchor = segments [index].hinge.connectedAnchor;
		} else {
			Destroy (segments [index + 1].hinge);
			segments [index + 1].hinge = null;
		}
		if (segments [index].dist != null) {
			segments [index + 1].dist.connectedBody = segments [index].dist.connectedBody;
			segments [index + 1].dist.connectedAnchor = segments [index].dist.connectedAnchor;
		} else {
			Destroy (segments [index + 1].dist);
			segments [index + 1].dist = null;
		}

		Destroy (segments [index].gameObject);
		segments.RemoveAt (index);
		for (int i = 0; i < segments.Count; i++) {
			segments [i].gameObject.name = "RopeSegment" + i;
		}

		if (index == 0) {
			ropeDist.connectedBody = segments [0].rb;
		}
	}
	/// <summary>
	/// The loop keeps checking against the shrinking count after a cut.
	/// </summary>
	public void CutRope(GameObject seg) { //cut the rope if the specific segment is found
		for (int i = 0; i < segments.Count; i++) {
			if (segments [i].gameObject == seg) {
				CutRope (i);
			}
		}
	}
	/// <summary>
	/// Cutting at 0 destroys the whole rope object. Otherwise every segment from index to the end
	/// is destroyed, and ropeDist is removed so the remaining part hangs free.
	/// </summary>
	void CutRope(int index = 0) {
		Debug.Log ("Cutting Segment " + index);
		if (index == 0) {
			Destroy (gameObject);
			return;
		}
		
		while (segments.Count > index) {
			Debug.Log ("Clearing " + (segments.Count-1));
			Destroy (segments [segments.Count-1].gameObject);
			segments.RemoveAt (segments.Count-1);
		}
		Destroy (ropeDist);
	}

	public Vector2 GetStartPos() {
		if (startTar != null) {
			// With a target, the offset is in the target's local space. Without one, the offset
			// itself is the world position.
			return startTar.transform.TransformPoint (startOffset);
		} else {
			return startOffset;
		}
	}

	public Vector2 GetEndPos() {
		if (endTar != null) {
			return endTar.transform.TransformPoint (endOffset);
		} else {
			return endOffset;
		}
	}

	/// <summary>
	/// Sums the negated up vectors, which point toward the end, of the segment and up to smooth-1
	/// neighbors on each side. At i = 0 the segment itself is added twice more. An out-of-range
	/// index returns the zero vector.
	/// </summary>
	public Vector2 GetTangent(int segment, int smooth = 0) {
		if (segment < segments.Count && segment >= 0) {
			Vector2 tan = new Vector2 ();
			tan -= (Vector2)segments [segment].gameObject.transform.up;
			for (int i = 0; i < smooth; i++) {
				if ( segment+i < segments.Count) {
					tan -= (Vector2)segments [segment+i].gameObject.transform.up;
				}
				if (segment - i >= 0) {
					tan -= (Vector2)segments [segment-i].gameObject.transform.up;
				}
			}
			Tools.DrawArrowRay (segments [segment].gameObject.transform.position, tan.normalized, 0.2f, Color.grey);
			return tan.normalized;
		}
		return Vector2.zero;
	}

	public bool IsTaut() {
		// Taut when the direction toward the end, averaged over segments 0 to 5 with segment 0
		// counted three times, lies within tautLimit degrees of world up.
		return Vector2.Angle (Vector2.up, GetTangent (0, 6)) < tautLimit;
	}

	public float GetLength () {
		return length;
	}

	public void ChangeLength(float amount) {
		// Not clamped here; FixedUpdate notices the change and ResizeRope enforces the minimum.
		length += amount;
	}

	void OnDrawGizmos() {
		//Start and end target
		Gizmos.color = Color.green;
		Gizmos.DrawSphere (GetStartPos (), 0.2f);
		Gizmos.color = Color.red;
		Gizmos.DrawSphere (GetEndPos (), 0.2f);
		if (segments.Count < 1) {
			Gizmos.color = Color.cyan;
			Gizmos.DrawLine (GetStartPos (), GetEndPos());
		} else {
			Gizmos.color = Color.green;
			if (startNodeLocked) {
				Gizmos.DrawLine (GetStartPos (), segments [0].gameObject.transform.position);
			}
			Gizmos.color = IsTaut()?Color.yellow:Color.cyan;
			for (int i = 0; i < segments.Count-1; i++) {
				Gizmos.DrawLine (segments [i].gameObject.transform.position, segments [i + 1].gameObject.transform.position);
			}
			Gizmos.color = Color.red;
			if (endNodeLocked) {
				Gizmos.DrawLine (segments [segments.Count - 1].gameObject.transform.position, GetEndPos ());
			}
		}
	}
}
