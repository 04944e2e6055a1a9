// Stand-in for NGUI: UICamera, the component on the UI camera that turns touches into events.
// The host plays the touch side: it sets currentTouchID and lastTouchPosition for the touch being
// handled and sends the event (OnPress, OnDrag, OnClick...) through Notify.
// Raycast maps each collider to the screen honestly and simply: the 8 corners of its bounds go
// through the UI camera's WorldToScreenPoint, and the point hits the screen rectangle they span.
using UnityEngine;

public class UICamera : MonoBehaviour
{
    /// <summary>Id of the touch being handled (NGUI: -1 is the left mouse button, 0.. fingers).</summary>
    public static int currentTouchID = -1;
    /// <summary>Screen position, in pixels, of the last touch handled.</summary>
    public static Vector2 lastTouchPosition;

    /// <summary>
    /// Sends funcName (with obj, if not null) to go, if it can receive UI events: active, and its
    /// collider, if it has one, enabled.
    /// </summary>
    public static void Notify(GameObject go, string funcName, object obj)
    {
        if (go == null || !go.activeInHierarchy)
            return;
        Collider col = go.GetComponent<Collider>();
        if (col != null && !col.enabled)
            return;
        if (obj == null)
            go.SendMessage(funcName, SendMessageOptions.DontRequireReceiver);
        else
            go.SendMessage(funcName, obj, SendMessageOptions.DontRequireReceiver);
    }

    /// <summary>
    /// Finds the UI collider under a screen point, as seen by the enabled UICameras: a collider of
    /// the UI is one under a UIPanel, active and enabled. The nearest to its camera wins.
    /// </summary>
    public static bool Raycast(Vector3 inPos, out RaycastHit hit)
    {
        hit = new RaycastHit();
        Collider best = null;
        float bestDepth = float.MaxValue;
        Vector3 bestPoint = Vector3.zero;
        foreach (Object o in Object.FindObjectsOfType(typeof(UICamera)))
        {
            UICamera uiCam = (UICamera)o;
            Camera cam = uiCam.GetComponent<Camera>();
            if (!uiCam.enabled || !uiCam.gameObject.activeInHierarchy || cam == null)
                continue;
            foreach (Object c in Object.FindObjectsOfType(typeof(Collider)))
            {
                Collider col = (Collider)c;
                if (!col.enabled || !col.gameObject.activeInHierarchy || !UnderPanel(col.transform))
                    continue;
                Bounds b = col.bounds;
                float xMin = float.MaxValue, yMin = float.MaxValue, xMax = float.MinValue, yMax = float.MinValue;
                float depth = float.MaxValue;
                for (int i = 0; i < 8; i++)
                {
                    Vector3 corner = new Vector3((i & 1) == 0 ? b.min.x : b.max.x,
                        (i & 2) == 0 ? b.min.y : b.max.y, (i & 4) == 0 ? b.min.z : b.max.z);
                    Vector3 s = cam.WorldToScreenPoint(corner);
                    xMin = Mathf.Min(xMin, s.x); xMax = Mathf.Max(xMax, s.x);
                    yMin = Mathf.Min(yMin, s.y); yMax = Mathf.Max(yMax, s.y);
                    depth = Mathf.Min(depth, s.z);
                }
                if (depth < 0f || inPos.x < xMin || inPos.x > xMax || inPos.y < yMin || inPos.y > yMax)
                    continue;
                if (depth < bestDepth)
                {
                    best = col;
                    bestDepth = depth;
                    bestPoint = b.center;
                }
            }
        }
        if (best == null)
            return false;
        hit = new RaycastHit { collider = best, point = bestPoint, distance = bestDepth };
        return true;
    }

    static bool UnderPanel(Transform t)
    {
        for (; t != null; t = t.parent)
            if (t.GetComponent<UIPanel>() != null)
                return true;
        return false;
    }
}
