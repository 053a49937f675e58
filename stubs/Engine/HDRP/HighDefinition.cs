// Stand-in for the High Definition Render Pipeline: the additional camera and light data hold their values; a reflection probe's render request does nothing, as nothing is rendered.
using UnityEngine;

namespace UnityEngine.Rendering.HighDefinition
{
    public enum LightUnit
    {
        Candela,
    }

    public class HDAdditionalCameraData : MonoBehaviour
    {
        public Color backgroundColorHDR = Color.black;
    }

    public class HDAdditionalLightData : MonoBehaviour
    {
        float m_Intensity;
        LightUnit m_LightUnit;

        public Color color { get; set; } = Color.white;

        public void SetIntensity(float intensity, LightUnit unit)
        {
            m_Intensity = intensity;
            m_LightUnit = unit;
        }
    }

    public static class HDAdditionalReflectionDataExtensions
    {
        public static void RequestRenderNextUpdate(this ReflectionProbe probe) { }
    }
}
