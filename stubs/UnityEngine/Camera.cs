// Stand-in for the Unity engine's Camera (not Unity's code): Camera.main is the Camera on the active object
// tagged "MainCamera"; there is no rendering.
namespace UnityEngine
{
    public class Camera : Behaviour
    {
        public static Camera main
        {
            get
            {
                GameObject go = GameObject.FindGameObjectWithTag("MainCamera");
                return go != null ? go.GetComponent<Camera>() : null;
            }
        }
    }
}
