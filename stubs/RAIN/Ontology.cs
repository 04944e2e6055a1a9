// Stand-in for the RAIN AI middleware (RAIN.Ontology): Entity, the component that makes its object
// sensable under the aspect names it carries (set by the scene/host).
using System.Collections.Generic;
using UnityEngine;

namespace RAIN.Ontology
{
    public class Entity : MonoBehaviour
    {
        public List<string> aspects = new List<string>();
        public bool isActive = true;

        public bool HasAspect(string aspectName) { return aspects.Contains(aspectName); }

        /// <summary>No sensor senses this entity any more.</summary>
        public void DeactivateEntity() { isActive = false; }

        public void ActivateEntity() { isActive = true; }
    }
}
