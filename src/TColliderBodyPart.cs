/*
 * Collider body-part categories; Invalid comes last, after the five valid parts.
 */
using System.Runtime.CompilerServices;

public enum TColliderBodyPart
{
    Head,
    Counter,
    Body,
    Grapple,
    Event,
    Invalid
}
