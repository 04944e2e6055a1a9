using UnityEngine;

/// <summary>
/// This is the object where I set up all the properties for the touch effect.
/// Yeah, its not a MonoBehaviour, and works as an instance.
/// </summary>
[System.Serializable]
public class WeltadexTouchEffect : ScriptableObject
{
	/// <summary>
	/// The touch effect.
	/// </summary>
	public ParticleSystem effect;
	/// <summary>
	/// The total drag delta.
	/// </summary>
	public Vector2 dragFullDelta;
	/// <summary>
	/// The touch I.
	/// </summary>
	public int touchID;
	/// <summary>
	/// The time of the last drag.
	/// </summary>
	public float lastDrag;
	/// <summary>
	/// The highlight color.
	/// Used when the touch effect is highlighted.
	/// </summary>
	public Color highlightColor;
	/// <summary>
	/// The origin color.
	/// Used when the touch effect is not highlighted.
	/// </summary>
	public Color originColor;
	/// <summary>
	/// The highlight emission rate.
	/// Used when the touch effect is highlighted.
	/// </summary>
	public float highlightEmissionRate;
	/// <summary>
	/// The origin emission rate.
	/// Used when the touch effect is not highlighted.	
	/// </summary>
	public float originEmissionRate;
	/// <summary>
	/// if set to <c>true</c>(highlighted effect) the highlight color and emission rate will be used.
	/// if set to <c>false</c>(not highlighted) the origin color and emission rate will be used.
	/// </summary>
	private bool _highlighted;	
	/// <summary>
	/// The duration of the highlight.
	/// The highlight duration countdown gets its value from the highlight duration floar.
	/// </summary>
	private float highlightDuration = 0.1f;
	/// <summary>
	/// Only the setter writes this value; the countdown itself does not run anywhere in this class.
	/// </summary>
	public float highlightDurationCountdown;
	
	/// <summary>
	/// Create this instance with a bunch of values.
	/// The touch effect.
	/// The touch I.
	/// The highlight color.
	/// the highlight emission rate.
	/// </summary>
	/// <param name="_effect">effect</param>
	/// <param name="_touchID">Touch I</param>
	/// <param name="_highlightColor">Highlight color</param>
	/// <param name="_highlightEmissionRate">Highlight emission rate</param>
	public static WeltadexTouchEffect create(ParticleSystem _effect, int _touchID, Color _highlightColor, float _highlightEmissionRate)
	{
		// This is created with CreateInstance because ScriptableObject must not be constructed
		// with new.
		WeltadexTouchEffect instance = (WeltadexTouchEffect)ScriptableObject.CreateInstance(typeof(WeltadexTouchEffect));
		
		instance.effect = _effect;
		instance.dragFullDelta = Vector2.zero;
		instance.touchID = _touchID;
		instance.highlightColor = _highlightColor;
		// The current particle settings are stored as the origin values so that un-highlighting
		// restores them.
		instance.originColor = instance.effect.startColor;
		instance.highlightEmissionRate = _highlightEmissionRate;
		instance.originEmissionRate = instance.effect.emissionRate;
		
		return instance;
	}
	
	/// <summary>
	/// Gets a value indicating whether highlighted <c>true</c> for highlighted <c>false</c> for not highlighted.
	/// If true, the highlightcolor and highlight emission rate are used.
	/// The highlight duration countdown gets its value from the highlight duration.
	/// If false, the originColor and originemissionrate will be used.
	/// </summary>
	/// <value><c>true</c> if highlighted; otherwise, <c>false</c>.</value>
	public bool highlighted
	{
		get { return _highlighted; }
		set
		{
			_highlighted = value;
			
			if(_highlighted)
			{
				effect.startColor = highlightColor;
				effect.emissionRate = highlightEmissionRate;
				// Each time the highlight is set, the countdown restarts at highlightDuration.
				highlightDurationCountdown = highlightDuration;
			}
			else
			{
				effect.startColor = originColor;
				effect.emissionRate = originEmissionRate;
			}
		}
	}
	
	/// <summary>
	/// Return the effect transform.
	/// </summary>
	/// <value>The effect transform.</value>
	public Transform transform { get { return effect.transform; } }
}
