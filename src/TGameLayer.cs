/// <summary>
/// Game layers numbered 0 to 4 in declaration order, BehindEverything first, Overlay last.
/// </summary>
public enum TGameLayer
{
    BehindEverything,
    Back,
    Sparks,
    Front,
    Overlay
}
