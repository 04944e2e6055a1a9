using UnityEngine;

/// <summary>
/// Class for setting up the gesture properties in the editor.
/// All the gesture properties related to the controller are here.
/// </summary>
[System.Serializable]
public class TouchGestureProperties
{
	/// <summary>
	/// The horizontal direction vector of the gesture line.
	/// </summary>
	public Vector2 horizontalLine;
	
	/// <summary>
	/// The vertical direction vector of the gesture line.
	/// </summary>
	public Vector2 verticalLine;
	
	/// <summary>
	/// The diagonal direction vector of the gesture line.
	/// </summary>
	public Vector2 diagonalLine;
	
	/// <summary>
	/// The gesture angle threshold in degrees.
	/// </summary>
	public float gestureAngleThreshold;
	
	/// <summary>
	/// The time in seconds that must pass before a gesture can be checked again.
	/// </summary>
	public float checkForGestureAfterStatic;
	
	/// <summary>
	/// The maximum time amount between the two lines of a double line gesture.
	/// </summary>
	public float doubleLineTimeDifferenceMax;
	
	// All the properties are getting their default values assigned in the constructor.
	public TouchGestureProperties()
	{
		// The vector lengths double as minimum drag distances, so a horizontal or vertical swipe
		// needs at least 80 units; the diagonal one needs about 91.9, since the square root of 65²
		// + 65² is about 91.9.
		horizontalLine = new Vector2(80, 0);
		verticalLine = new Vector2(0, 80);
		diagonalLine = new Vector2(65, 65);
		// A drag counts for a line when it is within 20 degrees of it in either direction along
		// that line.
		gestureAngleThreshold = 20;
		// Both timings are in seconds and are compared against Time.time.
		checkForGestureAfterStatic = 0.2f;
		doubleLineTimeDifferenceMax = 0.2f;
	}
}
