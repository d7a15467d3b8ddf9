namespace Assets.Scripts.Game
{
    /// <summary>
    /// Animation ids the fighters' code names. The dash block is 20 (forward dash and run), 21 (back
    /// dash), 22 and 23 (the forward and backward dash wind-ups, 22 also ends a run); as the forward
    /// dash plays 20 whether weak or strong, the back dash plays 21 for both.
    /// </summary>
    public static class Animations
    {
        public const int backDashStrong = 21;
        public const int backDashWeak   = 21;
    }
}

namespace UMugen.Engine
{
    /// <summary>
    /// TPlayerController imports this namespace; the engine's own types live in the global
    /// namespace, so this marker is all it holds.
    /// </summary>
    internal static class EngineNamespace
    {
    }
}
