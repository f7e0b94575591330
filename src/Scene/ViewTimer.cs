using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// Scene-side helper, not part of the game: stands in for the GUI animations' timing. Once its
/// view has been shown for the given seconds it fires onElapsed (once per showing). The loading
/// view uses it to call GameController.HideLoading, the floor-name view to call
/// GameController.HideLevelOverlay; the loading view's "moved out" event (GUIAnimEvents) calls
/// GameController.LoadingMoveOut, which shows the floor name.
/// </summary>
public class ViewTimer : MonoBehaviour
{
    public float seconds = 1f;
    public UnityEvent onElapsed = new UnityEvent();

    float shownFor;
    bool fired;

    void OnEnable()
    {
        shownFor = 0f;
        fired = false;
    }

    void Update()
    {
        if (fired)
        {
            return;
        }
        shownFor += Time.deltaTime;
        if (shownFor >= seconds)
        {
            fired = true;
            onElapsed.Invoke();
        }
    }
}
