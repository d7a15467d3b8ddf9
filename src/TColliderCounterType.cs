/*
 * Three collider counter categories; Counter is zero, the default when unassigned.
 */
using System.Runtime.CompilerServices;

public enum TColliderCounterType
{
    Counter,
    Grapple,
    Other
}
