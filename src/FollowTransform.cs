using UnityEngine;

[System.Serializable]
public class FollowTransform : MonoBehaviour {
	public Transform targetTransform;
	// whether or not we want to match the forward vector of our target
	public bool faceForward;
	// Use this for initialization
	
	private Transform thisTransform;
	public virtual void Start () {
		thisTransform = transform;
	}
	
	// Update is called once per frame
	public virtual void Update () {
		// targetTransform must be assigned, or this throws every frame.
		thisTransform.position = targetTransform.position;
		if (faceForward) thisTransform.forward = targetTransform.forward;
	}
}
