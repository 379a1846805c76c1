/*
 * Draws a field of view as a fan of ray objects, one per whole degree from angleMin up to but not
 * including angleMax, which is 91 rays with the defaults. Awake spawns and scales the rays. Each
 * frame, UpdateFOV raycasts along every ray and shortens it to the hit distance, so walls cut off
 * the fan.
 */
using UnityEngine;
using System.Collections.Generic;

public class Fov : MonoBehaviour {
	List<GameObject> rays = new List<GameObject>();
	List<Renderer> rayRenderers = new List<Renderer>();
	public float fovDistance = 20;

	private float scaleFactor;

	public int angleMin = -45;
	public int angleMax = 46;

	public bool autoUpdate = true;

	public float yPhysicsOffset = 0f;

	public void SetMaterial(Material m) {
		foreach (Renderer r in rayRenderers) {
			r.material = m;
		}
	}

	public void UpdateFOV() {
		int i = 0;
		for (int a = angleMin; a < angleMax; a++) {
			RaycastHit hit;
			// Index i follows the same angle order that Awake used. The inverted mask leaves out
			// the shockwave layer, so shockwaves never block sight.
			if (Physics.Raycast(transform.position + Vector3.up * yPhysicsOffset, rays[i].transform.forward, out hit, fovDistance, ~Utils.GetShockWaveMask()))
				rays[i].transform.localScale = Vector3.one * hit.distance * scaleFactor;
			else
				rays[i].transform.localScale = Vector3.one * fovDistance * scaleFactor;
			i++;
		}
	}
	
	// Create the "empty" fov
	void Awake() {
		// Dividing by the parent's x scale makes a local scale of fovDistance come out as that
		// length in world units. Awake therefore needs a parent.
		scaleFactor = 1 / transform.parent.localScale.x;
		for (int a = angleMin; a < angleMax; a++) {
			Quaternion q = Quaternion.Euler(0, a, 0);
			GameObject go = (GameObject)Instantiate(Resources.Load("Prefabs/Utils/fovRayRoot"), transform.position, q);
			go.transform.parent = transform;
			go.transform.localScale = Vector3.one * fovDistance * scaleFactor;
			rays.Add(go);
			rayRenderers.Add(go.GetComponentInChildren<Renderer>());
		}
	}

	// Update is called once per frame
	void Update () {
		if (!Global.showFOV)
			return;
		// Update the FOV to see if there is a wall
		if (autoUpdate)
			UpdateFOV();
	}
}
