// Stand-in for UnityEngine.Collision2D (what OnCollisionEnter2D/Exit2D receive from the Physics2D stand-in).
namespace UnityEngine
{
	public class Collision2D
	{
		internal Collider2D collider;
		internal Rigidbody2D rigidbody;

		public Vector2 relativeVelocity { get; internal set; }
		public GameObject gameObject { get { return rigidbody != null ? rigidbody.gameObject : collider.gameObject; } }
		public Transform transform { get { return gameObject.transform; } }
	}
}
