using UnityEngine;
using System;

[Serializable]
public class ObliqueNear : MonoBehaviour  {
	public Transform plane;
	
	// http://forum.unity3d.com/threads/24608-Are-you-ready-for-some-MAX-SCRIPT-Fu
	public virtual Matrix4x4 CalculateObliqueMatrix (Matrix4x4 projection, Vector4 clipPlane) {
		// q is the clip-space corner opposite the plane, mapped back to camera space and used to
		// scale the plane.
		var q = projection.inverse * new Vector4(Mathf.Sign(clipPlane.x), Mathf.Sign(clipPlane.y), 1.0f, 1.0f);
		var c = clipPlane * (2.0f / (Vector4.Dot (clipPlane, q)));
		// third row = clip plane - fourth row
		projection[2] = c.x - projection[3];
		projection[6] = c.y - projection[7];
		projection[10] = c.z - projection[11];
		projection[14] =  c.w - projection[15];
     
		return projection;
	}
	
	/// <summary>
	/// Runs before culling each frame, replacing the near plane with a horizontal plane through
	/// plane.position, which must be assigned.
	/// </summary>
	public virtual void OnPreCull () {
		var projection = camera.projectionMatrix;
		var worldToCameraMatrix = camera.worldToCameraMatrix;
		
		//far clip plane
		//out camera space 
		var clipPlanePoint = worldToCameraMatrix.MultiplyPoint(plane.position);
		// our normal in camera space 
		var clipPlaneNormal = worldToCameraMatrix.MultiplyVector(-Vector3.up); // minus, 'cause its a clip plane, not the near plane
		// Feed into vector 4 (x,y,z,w)
		clipPlaneNormal.Normalize();
     
		//Calculate oblique near plane matrix
		var clipPlane = (Vector4) clipPlaneNormal;
		// Sets w so that dot(normal, p) + w is zero for points on the plane.
		clipPlane.w = -Vector3.Dot (clipPlaneNormal, clipPlanePoint);			
		camera.projectionMatrix = CalculateObliqueMatrix(projection, clipPlane);
	}
}
