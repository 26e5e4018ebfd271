// Stand-in for Unity's physics: a Collider is a sphere (centre on its transform, radius scaled
// with it) whose contacts the engine reports after each FixedUpdate; a Rigidbody's position and
// rotation write its transform, forces only change its velocity, nothing is integrated.
namespace UnityEngine
{
	public class Collider : Component
	{
		public bool enabled = true;
		public bool isTrigger;
		public Vector3 center;
		public float radius = 0.5f;

		public Rigidbody attachedRigidbody { get { return GetComponentInParent<Rigidbody>(); } }
		internal Vector3 worldCenter { get { return transform.TransformPoint(center); } }
		internal float worldRadius
		{
			get { Vector3 s = transform.lossyScale; return radius * Mathf.Max(Mathf.Abs(s.x), Mathf.Max(Mathf.Abs(s.y), Mathf.Abs(s.z))); }
		}
	}

	public class Collision
	{
		public Collision(Collider other) { collider = other; }
		public Collider collider { get; private set; }
		public GameObject gameObject { get { return collider.gameObject; } }
		public Transform transform { get { return collider.transform; } }
		public Rigidbody rigidbody { get { return collider.attachedRigidbody; } }
	}

	public class Rigidbody : Component
	{
		public Vector3 velocity;
		public Vector3 angularVelocity;
		public bool isKinematic;
		public bool useGravity = true;
		public float mass = 1;

		public Vector3 position { get { return transform.position; } set { transform.position = value; } }
		public Quaternion rotation { get { return transform.rotation; } set { transform.rotation = value; } }
		public void MovePosition(Vector3 p) { position = p; }
		public void MoveRotation(Quaternion r) { rotation = r; }
		public void AddForce(Vector3 force) { if (!isKinematic) velocity += force / mass * Time.fixedDeltaTime; }
		public void AddForceAtPosition(Vector3 force, Vector3 at) { AddForce(force); }
	}
}
