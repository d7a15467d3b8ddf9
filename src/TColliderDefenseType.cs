/// <summary>
/// Defense collider modes; Default is zero, so unassigned fields read as Default.
/// </summary>
public enum TColliderDefenseType
{
    Default,
    Counter,
    AutoGuard
}
