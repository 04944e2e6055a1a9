// Stand-in for the RAIN AI middleware (RAIN.Sensors): sensors that report the objects whose
// RAIN.Ontology.Entity carries an aspect and whose position lies inside the sensor's BoxCollider
// (world-space box: center and size under the transform's position, rotation and scale).
// Like a trigger, a sensor remembers what its box held up to the previous frame (sampled in its
// Update), so a box that grows and snaps back in one LateUpdate (YoyoBoxSensor) still reports what
// its grown box held when asked on the next frame.
using System.Collections.Generic;
using UnityEngine;
using RAIN.Ontology;

namespace RAIN.Sensors
{
    public class Sensor : MonoBehaviour
    {
        public string sensorName = "";
        /// <summary>Aspect names this sensor is interested in (the player's item sensor walks them).</summary>
        public List<string> focusOfAttention = new List<string>();

        private readonly Dictionary<Entity, int> lastSeenFrame = new Dictionary<Entity, int>();

        public virtual void Awake() { }
        public virtual void LateUpdate() { }
        public virtual void Sense() { }

        /// <summary>Engine message: samples the box once a frame.</summary>
        public virtual void Update()
        {
            if (!Sensing()) return;
            foreach (Entity e in SensableEntities())
                if (Contains(e.transform.position)) lastSeenFrame[e] = Time.frameCount;
        }

        public List<GameObject> GetObjectsWithAspect(string aspectName)
        {
            List<GameObject> found = new List<GameObject>();
            if (!Sensing()) return found;
            foreach (Entity e in SensableEntities())
            {
                if (!e.HasAspect(aspectName) || found.Contains(e.gameObject)) continue;
                int frame;
                bool recent = lastSeenFrame.TryGetValue(e, out frame) && frame >= Time.frameCount - 1;
                if (recent || Contains(e.transform.position)) found.Add(e.gameObject);
            }
            return found;
        }

        public GameObject GetSingleObjectWithAspect(string aspectName)
        {
            List<GameObject> found = GetObjectsWithAspect(aspectName);
            return found.Count > 0 ? found[0] : null;
        }

        private bool Sensing() { return enabled && gameObject.activeInHierarchy; }

        private static IEnumerable<Entity> SensableEntities()
        {
            foreach (Object o in Object.FindObjectsOfType(typeof(Entity)))
            {
                Entity e = (Entity)o;
                if (e && e.isActive && e.gameObject.activeInHierarchy) yield return e;
            }
        }

        /// <summary>Whether a world point lies inside this object's BoxCollider as it is now.</summary>
        public bool Contains(Vector3 point)
        {
            BoxCollider box = (BoxCollider)GetComponent(typeof(BoxCollider));
            if (!box) return false;
            Vector3 scale = Vector3.one;
            for (Transform t = transform; t != null; t = t.parent)
                scale = Vector3.Scale(scale, t.localScale);
            Vector3 local = Quaternion.Inverse(transform.rotation) * (point - transform.position);
            Vector3 d = local - Vector3.Scale(box.center, scale);
            Vector3 half = Vector3.Scale(box.size, scale) * 0.5f;
            return Mathf.Abs(d.x) <= Mathf.Abs(half.x) && Mathf.Abs(d.y) <= Mathf.Abs(half.y)
                && Mathf.Abs(d.z) <= Mathf.Abs(half.z);
        }
    }

    public class BoxSensor : Sensor { }
}
