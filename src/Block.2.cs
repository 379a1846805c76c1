using UnityEngine;

/// <summary>
/// Files that also import System must qualify this Type.
/// </summary>
public enum Type {Obstacle, Free, Path}

/// <summary>
/// obj is null for empty pixels; characters and pickups sit on Free blocks.
/// </summary>
public class Block{
	public GameObject obj;
	public Type type;

	public Block(GameObject _obj, Type _type) {
		obj = _obj;
		type = _type;
	}
}
