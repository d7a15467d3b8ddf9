/*
 * Hit kinds with explicit values: Invalid 0, Body 2 through Armor 12; no member has value 1.
 */
using System.Runtime.CompilerServices;

public enum THitType
{
    Invalid = 0,
    Armor = 0xC,
    Breakable = 0xB,
    Event = 0xA,
    Clash = 9,
    AutoGuard = 8,
    CounterGuard = 7,
    Defense = 6,
    Grapple = 5,
    Counter = 4,
    Head = 3,
    Body = 2
}
