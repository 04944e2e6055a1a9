// Stand-in for the A* Pathfinding Project (namespace Pathfinding): Seeker, RVOController and AIPath.
// No path search: AIPath walks its CharacterController in a straight line toward its target,
// turning toward it; CharacterController.SimpleMove makes it fall under gravity.
using UnityEngine;

namespace Pathfinding
{
    public class Seeker : MonoBehaviour { }

    public class RVOController : MonoBehaviour
    {
        public Vector3 center;
        public float radius = 0.5f;
        public float height = 2f;
    }

    public class AIPath : MonoBehaviour
    {
        public Transform target;
        public bool canSearch = true;
        public bool canMove = true;
        public float speed = 3f;
        /// <summary>Turn rate toward the target, radians per second.</summary>
        public float turningSpeed = 5f;
        public float slowdownDistance = 0.6f;
        public float forwardLook = 1f;
        public float endReachedDistance = 0.2f;
        public bool targetReached;
        /// <summary>Horizontal velocity of the last Update (zero when standing).</summary>
        public Vector3 velocity;
        /// <summary>Where the agent turns to: toward the target while it has one, else as last set.</summary>
        public Vector3 targetDirection;

        protected Transform tr;
        protected CharacterController controller;
        protected Seeker seeker;

        public virtual void Awake() { Init(); }
        public virtual void Start() { Init(); }
        public virtual void OnTargetReached() { }
        public virtual void OnDrawGizmos() { }

        private void Init()
        {
            if (tr == null) tr = transform;
            if (controller == null) controller = (CharacterController)GetComponent(typeof(CharacterController));
            if (seeker == null) seeker = (Seeker)GetComponent(typeof(Seeker));
        }

        public virtual void Update()
        {
            Init();
            velocity = Vector3.zero;
            if (canMove && canSearch && target)
            {
                Vector3 dir = target.position - tr.position;
                dir.y = 0;
                targetDirection = dir;
                float distance = dir.magnitude;
                if (distance <= endReachedDistance)
                {
                    if (!targetReached)
                    {
                        targetReached = true;
                        OnTargetReached();
                    }
                }
                else
                {
                    targetReached = false;
                    float pace = speed;
                    if (slowdownDistance > 0 && distance < slowdownDistance) pace *= distance / slowdownDistance;
                    velocity = dir / distance * pace;
                }
            }
            else targetReached = false;
            Vector3 facing = new Vector3(targetDirection.x, 0, targetDirection.z);
            if (canMove && facing.sqrMagnitude > 1e-8f)
                tr.rotation = Quaternion.LookRotation(
                    Vector3.RotateTowards(tr.forward, facing, turningSpeed * Time.deltaTime, 0));
            if (!controller || !controller.enabled) return;
            controller.SimpleMove(velocity);
        }
    }
}
