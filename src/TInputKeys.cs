/*
 * Bit flags for input keys, combined with bitwise OR; composite members group directions and
 * attacks.
 */
using System;
using System.Runtime.CompilerServices;

[Flags]
public enum TInputKeys
{
    None = 0,
    /// <summary>
    /// All bits set, so testing any flag against Invalid succeeds.
    /// </summary>
    Invalid = -1,
    Up = 1,
    Down = 2,
    Left = 4,
    Right = 8,
    Weak = 0x10,
    Strong = 0x20,
    Alfa = 0x40,
    Beta = 0x80,
    Taunt = 0x100,
    Forward = 0x200,
    Backward = 0x400,
    TowardsTheOpponent = 0x800,
    OppositeToOpponent = 0x1000,
    CounterAttack = 0x2000,
    FakeAttack = 0x4000,
    AnyAction = 0x40000000,
    /// <summary>
    /// Sign bit, 0x80000000, as a negative int.
    /// </summary>
    Start = -2147483648,
    Directions = Up | Down | Left | Right,
    WeakAndStrong = Weak | Strong,
    AlfaAndBeta = Alfa | Beta,
    /// <summary>
    /// Taunt excluded.
    /// </summary>
    AllAttacks = Weak | Strong | Alfa | Beta | CounterAttack
}
