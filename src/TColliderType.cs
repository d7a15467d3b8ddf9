/*
 * Serializable collider kinds; Solid is zero and the default when unassigned.
 */
using System;
using System.Runtime.CompilerServices;

[Serializable]
public enum TColliderType
{
    Solid,
    Body,
    Attack,
    Grapple,
    Defense
}
