using UnityEngine;

/// <summary>
/// Class for setting up the touch effect properties from the editor.
/// </summary>
[System.Serializable]
public class TouchEffectProperties
{
	/// <summary>
	/// The touch effect effectPrefab.
	/// </summary>
	public ParticleSystem effectPrefab;

	/// <summary>
	/// The color of the prefab when the test effect is highlighted.
	/// </summary>
	public Color highlightColor;

	/// <summary>
	/// The emission rate of the prefab when the test effect is highlighted.
	/// </summary>
	public float highlightEmissionRate;
	
	/// <summary>
	/// Only the highlight values get defaults here; effectPrefab stays null until it is assigned in
	/// the editor, and instantiating a null prefab fails.
	/// </summary>
	public TouchEffectProperties()
	{
		highlightColor = Color.white;
		highlightEmissionRate = 500f;
	}
}
