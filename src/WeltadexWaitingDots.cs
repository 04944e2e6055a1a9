/*
 * Animates a row of dots on a UILabel, dropping one dot per second from pointsMax down to none and
 * then refilling.
 */
using UnityEngine;

public class WeltadexWaitingDots : MonoBehaviour
{
		public bool animate = true;
		
		public float animationRate = 1;
	    
	    public int pointsMax = 3;
		
		private UILabel label;
		
		private float currentPointCount;

		public void Start()
{
	label = ((UILabel)GetComponent(typeof(UILabel)));
	reset ();
}

		public void Update()
{
	if(animate) {
		
		currentPointCount -= Time.deltaTime;
		
		// The else pairs with the inner if. Once the count turns negative (floor -1), the label
		// refills to pointsMax dots. Otherwise the text is rewritten only when the whole number
		// falls below the current dot count.
		if(label.text.Length > Mathf.FloorToInt(currentPointCount)) if(!(currentPointCount < 0))setCurrentPoints();
		else reset();
	}
}

		public virtual void setCurrentPoints()
{
	label.text = string.Empty;
	for ( int i = 0; i < Mathf.FloorToInt(currentPointCount); i++) {
		label.text += ".";
	}
}
		
		public virtual void reset()
{
	// Adding 0.99 keeps pointsMax dots showing for almost a full second. With 3, the count starts
	// at 3.99.
	currentPointCount = pointsMax + 0.99f;
	setCurrentPoints();
}
}
