/*
 * Pairs a scene object with a Type; the default is empty and Free.
 */
using UnityEngine;

public partial class Block {
	public GameObject go;
	public Type type;

	public Block() {
		go = null;
		type = Type.Free;
	}

	public Block(GameObject go, Type type) {
		this.go = go;
		this.type = type;
	}
}
