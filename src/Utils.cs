/*
 * Static helpers for a half-open range test and for fixed physics layer masks.
 */
using UnityEngine;

public class Utils {
	public static bool IsInRange(int n, int min, int max) {
		return (n >= min && n < max);
	}
	public static LayerMask GetSeeThroughMask() {
		// Each mask sets a single bit, so 256 = 1 << 8 selects layer 8.
		return (LayerMask) 256;
	}

	public static LayerMask GetGroundObjectMask() {
		return (LayerMask) 512;
	}

	public static LayerMask GetShockWaveMask() {
		return (LayerMask) 1024;
	}
}
