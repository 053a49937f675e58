// Stand-in for Cinemachine: a virtual camera holding its follow and look-at targets, lens and pipeline components (added to its GameObject); the Unity camera is not driven.
using System;
using UnityEngine;

namespace Cinemachine
{
    [Serializable]
    public struct LensSettings
    {
        public float FieldOfView;
    }

    public class CinemachineVirtualCamera : MonoBehaviour
    {
        public Transform m_Follow;
        public LensSettings m_Lens = new LensSettings { FieldOfView = 40f };

        public Transform LookAt { get; set; }

        /// <summary>
        /// Adds the component to this GameObject and reuses one of the same type; Cinemachine puts
        /// pipeline components on a hidden child and replaces the one in that stage.
        /// </summary>
        public T AddCinemachineComponent<T>() where T : CinemachineComponentBase
        {
            var existing = GetComponent<T>();
            return existing != null ? existing : gameObject.AddComponent<T>();
        }

        public T GetCinemachineComponent<T>() where T : CinemachineComponentBase
        {
            return GetComponent<T>();
        }
    }

    public abstract class CinemachineComponentBase : MonoBehaviour
    {
    }

    public class CinemachineTrackedDolly : CinemachineComponentBase
    {
        [Serializable]
        public struct AutoDolly
        {
            public bool m_Enabled;
        }

        public CinemachineSmoothPath m_Path;
        public AutoDolly m_AutoDolly;
    }

    public class CinemachineComposer : CinemachineComponentBase
    {
        public Vector3 m_TrackedObjectOffset;
        public float m_DeadZoneWidth;
        public float m_DeadZoneHeight;
    }

    public class CinemachineStoryboard : MonoBehaviour
    {
        public enum FillStrategy
        {
            Blur,
        }

        public Texture m_Image;
        public FillStrategy m_Aspect;
        public float m_Alpha = 1f;
    }
}
