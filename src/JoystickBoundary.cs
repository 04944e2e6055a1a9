using UnityEngine;

/// <summary>
/// Both corners default to the origin until set.
/// </summary>
[System.Serializable]
public class JoystickBoundary
{
	
	//HorizontalBoundary is either the top or bottom boundary
	public Vector2 min = Vector2.zero; //one side of gizmo
	public Vector2 max = Vector2.zero; //opposite side of gizmo
	
}
