using UnityEngine;

/// <summary>
/// Class for setting up the gesture properties in the editor.
/// All variables are for setting up the gestures in the controller.
/// </summary>
[System.Serializable]
public class TouchlessGestureProperties
{
	/// <summary>
	/// Describes the horizontal gestures directoin.
	/// </summary>
	public Vector2 horizontalLine;
	
	/// <summary>
	/// Describes the vertical gestures directoin.
	/// </summary>
	public Vector2 verticalLine;
	
	/// <summary>
	/// Describes the diagonal gestures directoin.
	/// </summary>
	public Vector2 diagonalLine;
	
	/// <summary>
	/// The gestures angle threshold in degrees.
	/// </summary>
	public float gestureAngleThreshold;
	
	/// <summary>
	/// The minimum value of circleProgress before it is detected as a circle gesture.
	/// </summary>
	public float circleProgressMin;
	
	/// <summary>
	/// The properties vaoues are set in the constructor.
	/// </summary>
	public TouchlessGestureProperties()
	{
		// These are much smaller than the touch values, and as there the lengths likely act as
		// minimum gesture distances: 0.65 for lines, and about 0.636 for the diagonal, since the
		// square root of 0.45² + 0.45² is about 0.636.
		horizontalLine = new Vector2(0.65f, 0f);
		verticalLine = new Vector2(0f, 0.65f);
		diagonalLine = new Vector2(0.45f, 0.45f);
		gestureAngleThreshold = 20f;
		// A value of 1 likely means a full turn is needed before a circle is reported.
		circleProgressMin = 1f;
	}
}
