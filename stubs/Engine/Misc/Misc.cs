// Stand-in for small UnityEngine.* namespaces (Unity engine): Rendering enums, SocialPlatforms.Range.
namespace UnityEngine.Rendering
{
    public enum AmbientMode { Skybox = 0, Trilight = 1, Flat = 3, Custom = 4 }
    public enum DefaultReflectionMode { Skybox = 0, Custom = 1 }
    /// <summary>
    /// Declares only a few of Unity's GraphicsDeviceType members.
    /// </summary>
    public enum GraphicsDeviceType { Direct3D11 = 2, Null = 4, OpenGLES2 = 8, OpenGLES3 = 11, Metal = 16, OpenGLCore = 17, Direct3D12 = 18, Vulkan = 21 }
}

namespace UnityEngine.SocialPlatforms
{
    public struct Range
    {
        public int from;
        public int count;
        public Range(int fromValue, int valueCount) { from = fromValue; count = valueCount; }
    }
}
