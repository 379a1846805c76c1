using UnityEngine;

/// <summary>
/// Destroys its own GameObject delay seconds after Start, 10 by default.
/// </summary>
public class DelayedKill : MonoBehaviour {
	public float delay = 10;

	// Use this for initialization
	void Start () {
		Destroy(gameObject, delay);
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
