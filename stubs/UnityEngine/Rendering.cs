// Stand-in for the UnityEngine.Rendering enums the renderer flags use. Not Unity's code.
namespace UnityEngine.Rendering
{
    public enum ShadowCastingMode { Off = 0, On = 1 }

    public enum ReflectionProbeUsage { Off = 0, BlendProbes = 1 }

    public enum LightProbeUsage { Off = 0, BlendProbes = 1 }
}
