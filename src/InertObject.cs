/*
 * Slides an object horizontally after an impact, bouncing off Wall-tagged surfaces and slowing
 * each frame.
 */
using UnityEngine;

public class InertObject : MonoBehaviour {
	private CharacterController controller;
	public float damping = 0.9f;
	public float margin = 0.5f;
	public float mass = 5;
	Vector3 speed = Vector3.zero;

	public void SetImpact(Vector3 s, float m) {
		// Keeps kinetic energy: with mass 5, a hit of speed 10 and mass 5 gives speed 10, while
		// mass 20 gives 20.
		speed = Mathf.Sqrt(s.magnitude * s.magnitude * m / mass) * s.normalized;
		speed = new Vector3 (speed.x, 0, speed.z);
	}

	public Vector3 GetSpeed() {
		return speed;
	}

	// Use this for initialization
	void Start () {
		controller = GetComponent<CharacterController>();
	}
	
	// Update is called once per frame
	void Update () {
		Vector3 displacement = speed * Time.deltaTime;
		RaycastHit hit;
		if (Physics.Raycast (transform.position, displacement, out hit, displacement.magnitude + margin) && hit.collider.tag == "Wall") {
			speed = Vector3.Reflect (speed, hit.normal);
			speed = new Vector3(speed.x, 0, speed.z);
			// Shortens the move so it ends 0.05 units before the hit point.
			displacement = displacement.normalized * (hit.distance - 0.05f);
		}
		if (controller) {
			controller.Move(displacement);
		} else {
			transform.position += displacement;
		}
		// Applied per frame, not per second.
		speed *= damping;
	}
}
