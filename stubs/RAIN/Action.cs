// Stand-in for the RAIN AI middleware (RAIN.Action): the base of custom behaviour-tree actions.
// The tree (run by the host) calls newclass(), sets actionContext to the agent's context, then
// Start / Execute / Stop.
using RAIN.Core;

namespace RAIN.Action
{
    public enum ActionResult { SUCCESS, FAILURE, RUNNING }

    public class Action
    {
        public string actionName;
        public ActionContext actionContext;

        public virtual void newclass() { }
        public virtual ActionResult Start(Agent agent, float deltaTime) { return ActionResult.SUCCESS; }
        public virtual ActionResult Execute(Agent agent, float deltaTime) { return ActionResult.SUCCESS; }
        public virtual ActionResult Stop(Agent agent, float deltaTime) { return ActionResult.SUCCESS; }
    }
}
