/*
 * Provides type tests, casts and world-space transforms for colliders. Each Is* method compares
 * the collider's Type tag, and the matching As* method casts to the concrete class, so callers
 * should test with Is* before casting. A cast to the wrong class throws. The two
 * ToWorldCoordinates overloads apply the same steps to a rectangle or a point: subtract a fixed
 * offset, negate Y, mirror X when the owner is mirrored, then add the owner's position plus its
 * offset.
 */
using UnityEngine;

public static class TColliderExtensions
{
    public static bool IsSolidBox(this TCollider collider)
    {
        return collider.Type == TColliderType.Solid;
    }
    public static TColliderSolid AsSolidBox(this TCollider collider)
    {
        return (TColliderSolid)collider;
    }

    public static bool IsBodyBox(this TCollider collider)
    {
        return collider.Type == TColliderType.Body;
    }
    public static TColliderBody AsBodyBox(this TCollider collider)
    {
        return (TColliderBody)collider;
    }
    /// <summary>
    /// Works only on a body box, since it goes through the body cast.
    /// </summary>
    public static TColliderBodyPart BodyPart(this TCollider collider)
    {
        return collider.AsBodyBox().BodyPart;
    }

    public static bool IsDefenseBox(this TCollider collider)
    {
        return collider.Type == TColliderType.Defense;
    }
    public static TColliderDefense AsDefenseBox(this TCollider collider)
    {
        return (TColliderDefense)collider;
    }

    public static bool IsAttackBox(this TCollider collider)
    {
        return collider.Type == TColliderType.Attack;
    }

    public static TColliderAttack AsAttackBox(this TCollider collider)
    {
        return (TColliderAttack)collider;
    }

    public static bool IsGrappleBox(this TCollider collider)
    {
        return collider.Type == TColliderType.Grapple;
    }

    public static TColliderGrapple AsGrappleBox(this TCollider collider)
    {
        return (TColliderGrapple)collider;
    }

    public static TRectangle ToWorldCoordinates(this TCollider c, TGameElement owner)
    {
        var rect = c.GetRectangle();

        // we transform everything into "the right" Y;
        rect = rect.Translate(new TPoint(-254f, -345f));
        // Negating Y swaps the roles of top and bottom, so they are passed crosswise to keep the
        // edge order. Example: a box spanning 250..260 in X and 300..340 in Y becomes -4..6 and
        // -45..-5 after the offset, then 5..45 in Y after the flip.
        rect = new TRectangle(rect.Left, -rect.Bottom, rect.Right, -rect.Top);

        if (owner.Mirror)
        {
            // Mirroring negates and swaps left and right, so -4..6 becomes -6..4.
            rect = new TRectangle(-rect.Right, rect.Top, -rect.Left, rect.Bottom);
        }

        rect = rect.Translate(owner.CurrentState.Position.Value + owner.CurrentState.Offset.Value);

        return rect;
    }

    public static Vector2 ToWorldCoordinates(this TGrappleAnchor a, TGameElement owner)
    {
        var original = new Vector2(a.X, a.Y);

        // we transform everything into "the right" Y;
        original += new Vector2(-254f, -345f);
        original.y = -original.y;

        if (owner.Mirror)
        {
            original.x = -original.x;
        }

        original = original + owner.CurrentState.Position.Value + owner.CurrentState.Offset.Value;

        return original;
    }
}
