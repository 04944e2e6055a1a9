/*
 * Groups camera distance, height and audio listener position into one serializable settings
 * object.
 */
using UnityEngine;
using System;

[Serializable]
public class CameraProperties {

    public float distance = 7.0f;
	public float height = 5.0f;
	public Vector3 audioListenerPosition;
}
