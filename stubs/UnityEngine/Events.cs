// Stand-in for the Unity engine: event and namespace-only types (UnityEngine.Events, .Networking, .Rendering).

namespace UnityEngine.Events
{
    /// <summary>
    /// A callback with no arguments.
    /// </summary>
    public delegate void UnityAction();
}

namespace UnityEngine.Networking
{
    /// <summary>
    /// Nothing of this namespace is used; the type lets its using directive compile.
    /// </summary>
    internal static class NetworkingNamespace
    {
    }
}

namespace UnityEngine.Rendering
{
    /// <summary>
    /// Nothing of this namespace is used; the type lets its using directive compile.
    /// </summary>
    internal static class RenderingNamespace
    {
    }
}
