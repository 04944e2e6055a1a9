// Stand-in for the RAIN AI middleware (RAIN.Core): the agent behind a RAINAgent component, its
// action context (named values shared with the behaviour tree's actions), its sensors and its Mind.
// Behaviour trees are assets: the host runs the actions (see Agent.RunAction).
using System.Collections.Generic;
using UnityEngine;

namespace RAIN.Core
{
    /// <summary>Named values the agent and its actions share. Unset items read as default(T).</summary>
    public class ActionContext
    {
        private readonly Dictionary<string, object> items = new Dictionary<string, object>();

        public void SetContextItem<T>(string name, T item) { items[name] = item; }

        public T GetContextItem<T>(string name)
        {
            object value;
            if (!items.TryGetValue(name, out value) || value == null) return default(T);
            if (value is T) return (T)value;
            return (T)System.Convert.ChangeType(value, typeof(T));
        }

        public bool ContextItemExists(string name) { return items.ContainsKey(name); }
    }

    /// <summary>The agent's mind; its transform is the agent's object (whose parent is the AI's body).</summary>
    public class Mind
    {
        public Transform transform;
        public Mind(Transform transform) { this.transform = transform; }
    }

    public class Agent
    {
        public readonly RAINAgent rainAgent;
        public ActionContext actionContext = new ActionContext();
        public Mind Mind;

        public Agent(RAINAgent rainAgent)
        {
            this.rainAgent = rainAgent;
            Mind = new Mind(rainAgent.transform);
        }

        /// <summary>The active, enabled sensor named so in the agent's object or below it, or null.</summary>
        public RAIN.Sensors.Sensor GetSensor(string sensorName)
        {
            foreach (Component c in rainAgent.GetComponentsInChildren(typeof(RAIN.Sensors.Sensor)))
            {
                RAIN.Sensors.Sensor sensor = (RAIN.Sensors.Sensor)c;
                if (sensor.sensorName == sensorName) return sensor;
            }
            return null;
        }

        /// <summary>
        /// What a behaviour-tree node does with an action in one frame: newclass(), hand it this
        /// agent's action context, Start, then Execute unless Start failed, then Stop.
        /// Returns the result of the last of Start/Execute that ran.
        /// </summary>
        public RAIN.Action.ActionResult RunAction(RAIN.Action.Action action, float deltaTime)
        {
            action.newclass();
            action.actionContext = actionContext;
            RAIN.Action.ActionResult result = action.Start(this, deltaTime);
            if (result != RAIN.Action.ActionResult.FAILURE) result = action.Execute(this, deltaTime);
            action.Stop(this, deltaTime);
            return result;
        }
    }

    /// <summary>The component that carries an Agent (on a child object of the AI's body).</summary>
    public class RAINAgent : MonoBehaviour
    {
        private Agent agent;
        public Agent Agent { get { if (agent == null) agent = new Agent(this); return agent; } }
    }
}
