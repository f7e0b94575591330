using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// Scene-side helper, not part of the game: the full-screen blocker behind open windows. In Unity
/// a touch on it selects it in the EventSystem, and InputManager ignores touches while something
/// is selected; here it is selected while it is shown.
/// </summary>
public class SwipeBlocker : MonoBehaviour
{
    EventSystem selectedIn;

    void OnEnable()
    {
        selectedIn = EventSystem.current;
        selectedIn.SetSelectedGameObject(gameObject);
    }

    void OnDisable()
    {
        if (selectedIn != null && selectedIn.currentSelectedGameObject == gameObject)
        {
            selectedIn.SetSelectedGameObject(null);
        }
        selectedIn = null;
    }
}
