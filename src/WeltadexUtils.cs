/*
 * Serializable min/max pairs plus static helpers: strict box containment, tolerance comparison,
 * unclamped linear range mapping, and bulk operations on every Renderer under a GameObject. Those
 * operations set or read shaders, materials and a float shader parameter, and switch visibility.
 * Renderer.material gives each renderer its own material instance, so changes here affect only the
 * object's own copies, not the shared asset.
 */
using UnityEngine;
using Boo.Lang;
using System;

[System.Serializable]
public class IntMinMax {
	public int min = 10;
	public int max = 20;
	
	public IntMinMax() {
	}
	
	public IntMinMax(int _min, int _max) {
		min = _min;
		max = _max;
	}
}

[System.Serializable]
public class FloatMinMax {
	public float min = 10;
	public float max = 20;
	
	public FloatMinMax() {
	}
	
	public FloatMinMax(float _min, float _max) {
		min = _min;
		max = _max;
	}
}

public class WeltadexUtils {
	
	public static bool isInCube(Vector3 position, Vector3 cubePosition, Vector3 cubeSize)
	{
		var _halfWidth = cubeSize.x/2;
		var _halfHeight = cubeSize.y/2;
		var _halfDepth = cubeSize.z/2;
		
		var _xmin = cubePosition.x - _halfWidth;
		var _xmax = cubePosition.x + _halfWidth;
		var _ymin = cubePosition.y - _halfHeight;
		var _ymax = cubePosition.y + _halfHeight;
		var _zmin = cubePosition.z - _halfDepth;
		var _zmax = cubePosition.z + _halfDepth;
		
		var check = false;
		
		// Bounds are exclusive: with a cube centred at 0 and size 2, x = 1 lies on the face and
		// counts as outside.
		if(position.x > _xmin && position.x < _xmax && 
		position.y > _ymin && position.y < _ymax && 
		position.z > _zmin && position.z < _zmax) check = true;
		
		return check;
	}
	
	public static bool equalsApproximately(float val1, float val2, float differenceMax)
	{
		var check = false;
		
		// The difference must be strictly smaller than differenceMax, so 0 tolerance never
		// matches.
		if(Mathf.Abs(val1 - val2) < differenceMax) check = true;
		
		return check;
	}
	
	/// <summary>
	/// Linear mapping without clamping. map(5,0,10,100,200) gives 150, and map(15,0,10,0,1) gives
	/// 1.5. Reversed ranges work too. val equal to origRangeMin returns targRangeMin directly, but
	/// an empty source range with any other val divides by zero and gives infinity or NaN.
	/// </summary>
	public static float map(float val, float origRangeMin, float origRangeMax, float targRangeMin, float targRangeMax) { return val != origRangeMin ? ((val - origRangeMin) * (targRangeMax - targRangeMin)) / (origRangeMax - origRangeMin) + targRangeMin : targRangeMin; }
	
	public static void cleanUpCharRig(GameObject obj) {
        foreach(var dep in new string[]{ "Master_Con", "Root_2"}) {
            // GameObject.Find searches the whole scene by name among active objects, so the first
            // match of each name is destroyed wherever it sits.
            var rigPart = GameObject.Find(dep);
            if(rigPart) UnityEngine.Object.Destroy(rigPart);
        }
    }
	
	public static void setShaders(GameObject character, Shader shader) {
        // GetComponentsInChildren includes the object itself but skips inactive children.
        var stack = character.GetComponentsInChildren(typeof(Renderer));

        for(var i = 0; i < stack.Length; i++) {
            var rend = ((Renderer)(stack[i]));
            rend.material.shader = shader;
        }
    }
    
    public static void setShadersParam(GameObject character, string type, string parameterName, object parameterVal) {
        var stack = character.GetComponentsInChildren(typeof(Renderer));

        for(var i = 0; i < stack.Length; i++) {

            var rend = ((Renderer)(stack[i]));
                        
            // Only "float" is handled. Other type strings leave every renderer unchanged, and a
            // value Convert.ToSingle cannot convert throws.
            switch (type)
            {
            	case "float":
					rend.material.SetFloat(parameterName, Convert.ToSingle(parameterVal));
            		break;
   
            }
        }
    }
    
    public static Shader[] getShaders(GameObject obj) {
        var stack = obj.GetComponentsInChildren(typeof(Renderer));
        var shaders = new Shader[stack.Length];

        for(var i = 0; i < stack.Length; i++) {
            var rend = ((Renderer)(stack[i]));
            // The result lines up index by index with the renderers found, in
            // GetComponentsInChildren order.
            shaders[i] = rend.material.shader;
        }
        return shaders;
    }
	
	public static Material[] getMaterials(GameObject obj) {
        var stack = obj.GetComponentsInChildren(typeof(Renderer));
        var mats = new Material[stack.Length];

        for(var i = 0; i < stack.Length; i++) {
            var rend = ((Renderer)(stack[i]));
            mats[i] = rend.material;
        }
        return mats;
    }
	
	public static void showGameObject(GameObject obj)
	{
		Component[] gameObjectComponents = obj.GetComponentsInChildren(typeof(Renderer));
		for(var i=0; i<gameObjectComponents.Length; i++) {
			Renderer rend = (Renderer) gameObjectComponents[i];
			// Only renderers are toggled. Scripts, colliders and the object's active state are
			// left unchanged.
			rend.enabled = true;
		}
	}
	
	public static void hideGameObject(GameObject obj)
	{
		Component[] gameObjectComponents = obj.GetComponentsInChildren(typeof(Renderer));
		for(var i=0; i<gameObjectComponents.Length; i++) {
			Renderer rend = (Renderer) gameObjectComponents[i];
			rend.enabled = false;
		}
	}
}
