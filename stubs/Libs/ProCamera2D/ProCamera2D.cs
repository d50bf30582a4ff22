// Stand-in for the ProCamera2D camera package (Com.LuisPedroFonseca.ProCamera2D): keeps its camera
// targets and, each LateUpdate, moves its transform (x and y; z kept) to their mean position.
using System.Collections.Generic;
using UnityEngine;

namespace Com.LuisPedroFonseca.ProCamera2D
{
    public class CameraTarget
    {
        public Transform TargetTransform;
    }

    public class ProCamera2D : MonoBehaviour
    {
        /// <summary>The camera of the scene, set in its Awake.</summary>
        public static ProCamera2D Instance { get; private set; }

        public List<CameraTarget> CameraTargets = new List<CameraTarget>();

        void Awake()
        {
            Instance = this;
        }

        public CameraTarget AddCameraTarget(Transform targetTransform)
        {
            CameraTarget target = new CameraTarget { TargetTransform = targetTransform };
            CameraTargets.Add(target);
            return target;
        }

        public void RemoveCameraTarget(Transform targetTransform)
        {
            CameraTargets.RemoveAll(target => target.TargetTransform == targetTransform);
        }

        public void RemoveAllCameraTargets()
        {
            CameraTargets.Clear();
        }

        void LateUpdate()
        {
            float x = 0f;
            float y = 0f;
            int count = 0;
            foreach (CameraTarget target in CameraTargets)
            {
                if (target.TargetTransform == null)
                {
                    continue;
                }
                x += target.TargetTransform.position.x;
                y += target.TargetTransform.position.y;
                count++;
            }
            if (count == 0)
            {
                return;
            }
            transform.position = new Vector3(x / count, y / count, transform.position.z);
        }
    }
}
