/*
 * Four damage categories, Normal at zero through Super at three.
 */
using Newtonsoft.Json;
using System.Runtime.CompilerServices;

public enum TDamageType
{
    Normal,
    Grapple,
    Special,
    Super
}
