/*
 * Declares the cell Type enum and the Block's scene object field.
 */
using UnityEngine;

/// <summary>
/// Wall is an alias that shares Obstacle's value.
/// </summary>
public enum Type {Obstacle, Free, Path, Wall = Obstacle}

public partial class Block{
	public GameObject obj;
}
