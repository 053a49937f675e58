// Stand-in for Cinemachine: the brain on the camera; it holds its update method and default blend (nothing is blended here).
using System;
using UnityEngine;

namespace Cinemachine
{
    public class CinemachineBrain : MonoBehaviour
    {
        public enum UpdateMethod
        {
            SmartUpdate,
        }

        public UpdateMethod m_UpdateMethod = UpdateMethod.SmartUpdate;

        public CinemachineBlendDefinition m_DefaultBlend;
    }

    [Serializable]
    public struct CinemachineBlendDefinition
    {
        public enum Style
        {
            HardIn,
        }

        internal Style m_Style;
        internal float m_Time;

        public CinemachineBlendDefinition(Style style, float time)
        {
            m_Style = style;
            m_Time = time;
        }
    }
}
