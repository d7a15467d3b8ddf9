/*
 * Turns an origin kind into a world position for a spark or sound, from the emitter, the opponent,
 * a hit's collider overlap, a grapple anchor, fixed coordinates or the camera. Some origins
 * replace the whole position. Others set only one axis and keep the other from the seed taken
 * before the switch. CreateSFX in TSounds calls it to place each new sound.
 */
using System;
using System.Linq;

using UnityEngine;

public static class TEventUtils
{
    public static Vector2 FindOrigin(TGameElement emitter, THit hit, TEventOrigin origin)
    {
        var pos = Vector2.zero;
        // Origins from Bottom on start from the emitter's position, so Top keeps the
        // emitter's x and Left keeps its y; earlier ones start from the world origin.
        if (origin >= TEventOrigin.Bottom)
        {
            pos = emitter.CurrentState.Position.Value;
        }

        // Bound and game origins overwrite both axes. Player-bound and screen origins assign a
        // single axis, so the other axis is whatever the seed step left: the emitter's position or
        // zero.
        switch (origin)
        {
            // Bounds
            case TEventOrigin.Player: pos = emitter.CurrentState.Position.Value; break;
            case TEventOrigin.Opponent:
                // Opponent, Halfway, Head, Behind, Front and the behind/front screen cases cast
                // the emitter to TPlayer, so they require a player emitter.
                pos = ((TPlayer) emitter).Opponent.CurrentState.Position.Value;
                break;
            case TEventOrigin.Halfway:
                // Midpoint of the two players: an emitter at (100, 0) and an opponent at (300, 20)
                // give (200, 10).
                pos = (emitter.CurrentState.Position.Value +
                       ((TPlayer) emitter).Opponent.CurrentState.Position.Value) /
                      2f;
                break;
            case TEventOrigin.Collider:
                // Requires a hit of a valid type, checked through the emitter's Assert. The point
                // is the centre of the two colliders' world-space overlap.
                emitter.Assert(hit.Type != THitType.Invalid,
                    "Tentando criar um spark no colisor mas sem ter um hit");
                pos = hit.IntersectionCenter;
                break;
            case TEventOrigin.Collider2:
                emitter.Assert(hit.Type != THitType.Invalid,
                    "Tentando criar um spark no colisor mas sem ter um hit");
                pos = hit.IntersectionCenterExtruded;
                break;
            case TEventOrigin.GrappleAnchor:
                // Expects exactly one current anchor and uses the first, converted to world
                // coordinates relative to the emitter.
                emitter.Assert(emitter.CurrentAnchors.Count() == 1,
                    "Tentando criar um spark na âncora de agarrão sem haver uma âncora de agarrão");
                pos = emitter.CurrentAnchors.First().ToWorldCoordinates(emitter);
                break;

            // The Game
            case TEventOrigin.WorldCenter: pos = Vector2.zero; break;
            case TEventOrigin.CameraCenter: pos = TCamera.Center; break;
            // With a camera centre of (10, 20) and half extents of (100, 50), this gives (-90,
            // -30).
            case TEventOrigin.CameraBottomLeft: pos = TCamera.Center - TCamera.HalfExtents; break;
            case TEventOrigin.CameraTopLeft:
                pos = TCamera.Center - TCamera.HalfExtents.FlipY();
                break;

            // Player Bound
            case TEventOrigin.Bottom: pos.y = -360f; break;
            case TEventOrigin.Head:
                // Head ignores the seed and recomputes the full position, then raises y by the
                // character's height parameter.
                pos    = emitter.CurrentState.Position.Value;
                pos.y += ((TPlayer) emitter).Parameters.Height;
                break;
            case TEventOrigin.Top: pos.y    = 360f; break;
            case TEventOrigin.Left: pos.x   = -640f; break;
            case TEventOrigin.Right: pos.x  = 640f; break;
            case TEventOrigin.Behind:
                // Behind takes the side opposite the facing direction: a left-facing player gets x
                // = 640, otherwise -640. Front below is the mirror case.
                pos.x = ((TPlayer) emitter).CurrentState.IsFacingLeft
                    ? 640f
                    : -640f;
                break;
            case TEventOrigin.Front:
                pos.x = ((TPlayer) emitter).CurrentState.IsFacingLeft
                    ? -640f
                    : 640f;
                break;

            // Screen
            case TEventOrigin.BottomOfTheScreen:
                // Screen edges are the camera centre plus or minus the half extent on one axis.
                // The other axis keeps the seed value.
                pos.y = TCamera.Center.y - TCamera.HalfExtents.y;
                break;
            case TEventOrigin.TopOfTheScreen:
                pos.y = TCamera.Center.y + TCamera.HalfExtents.y;
                break;
            case TEventOrigin.LeftOfTheScreen:
                pos.x = TCamera.Center.x - TCamera.HalfExtents.x;
                break;
            case TEventOrigin.RightOfTheScreen:
                pos.x = TCamera.Center.x + TCamera.HalfExtents.x;
                break;
            case TEventOrigin.BehindOfTheScreen:
                // With camera centre x = 50 and a half extent of 100, a left-facing player gets
                // 150 and a right-facing one gets -50. Front does the reverse.
                pos.x = TCamera.Center.x + (((TPlayer) emitter).CurrentState.IsFacingLeft
                            ? TCamera.HalfExtents.x
                            : -TCamera.HalfExtents.x);
                break;
            case TEventOrigin.FrontOfTheScreen:
                pos.x = TCamera.Center.x + (((TPlayer) emitter).CurrentState.IsFacingLeft
                            ? -TCamera.HalfExtents.x
                            : TCamera.HalfExtents.x);
                break;
            // Any origin value not handled above throws ArgumentOutOfRangeException.
            default: throw new ArgumentOutOfRangeException();
        }

        return pos;
    }
}
