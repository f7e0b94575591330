// Stand-in for the ProCamera2D asset's ProCamera2D and ProCamera2DShake (not its code): Instance is the one in the
// scene, or one made on demand; camera targets are only recorded and a shake does nothing visible here.
using System.Collections.Generic;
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

        public List<Transform> CameraTargets = new List<Transform>();

        public void AddCameraTarget(Transform targetTransform)
        {
            CameraTargets.Add(targetTransform);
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
