// Stand-in for the ProCamera2D asset's ProCamera2D and ProCamera2DShake (not its code): Instance is the one in the
// scene, or one made on demand; camera targets are accepted and a shake does nothing visible here.
using UnityEngine;

namespace Com.LuisPedroFonseca.ProCamera2D
{
    public class ProCamera2D : MonoBehaviour
    {
        private static ProCamera2D instance;

        public static ProCamera2D Instance
        {
            get
            {
                if (instance == null)
                    instance = FindObjectOfType<ProCamera2D>() ?? new GameObject("ProCamera2D").AddComponent<ProCamera2D>();
                return instance;
            }
        }

        public void AddCameraTarget(Transform targetTransform)
        {
        }
    }

    public class ProCamera2DShake : MonoBehaviour
    {
        private static ProCamera2DShake instance;

        public static ProCamera2DShake Instance
        {
            get
            {
                if (instance == null)
                    instance = FindObjectOfType<ProCamera2DShake>() ?? new GameObject("ProCamera2DShake").AddComponent<ProCamera2DShake>();
                return instance;
            }
        }

        public void Shake()
        {
        }
    }
}
