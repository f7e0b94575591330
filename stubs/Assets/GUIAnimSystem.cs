// Stand-in for the GUI Animator asset's GUIAnimSystem (not its code): MoveIn activates a view at once; MoveOut
// deactivates it at the end of the frame (so Start and lookups made that frame still see it; a MoveIn before then
// keeps it shown). Instance is set in Awake. GUIAnimEvents (stand-in only) lets the scene hang calls on a view's
// "moved out", as the asset's inspector events do.
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

public class GUIAnimSystem : MonoBehaviour
{
    public static GUIAnimSystem Instance;

    static GUIAnimSystem()
    {
        Host.Unloading += () => Instance = null;
    }

    public float m_GUISpeed = 1f;

    private readonly List<Transform> movingOut = new List<Transform>();

    private void Awake()
    {
        Instance = this;
    }

    public void MoveIn(Transform trans, bool isRecursive)
    {
        movingOut.Remove(trans);
        trans.gameObject.SetActive(true);
    }

    public void MoveOut(Transform trans, bool isRecursive)
    {
        if (trans.gameObject.activeSelf && !movingOut.Contains(trans))
            movingOut.Add(trans);
    }

    private void LateUpdate()
    {
        Transform[] outs = movingOut.ToArray();
        movingOut.Clear();
        foreach (Transform t in outs)
        {
            if (t == null || !t.gameObject.activeSelf)
                continue;
            t.gameObject.SetActive(false);
            GUIAnimEvents ev = t.GetComponent<GUIAnimEvents>();
            if (ev != null)
                ev.onMovedOut.Invoke();
        }
    }
}

// Stand-in only: a view's animation event, fired by GUIAnimSystem once the view has moved out.
public class GUIAnimEvents : MonoBehaviour
{
    public UnityEvent onMovedOut = new UnityEvent();
}
