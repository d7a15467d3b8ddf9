/*
 * Resets the engine, builds two players and tests the geometry behind hit detection: TRectangle
 * overlap, intersection and union, where ToWorldCoordinates puts a frame-space box for a given
 * position, mirror and offset, and which box pairs TColliderPair.Test accepts and in what order.
 * Place moves the elements, Box makes the boxes, and each result is read straight from TRectangle
 * or the returned pair.
 */
using System;
using System.IO;
using UnityEngine;
using Xunit;

/// <summary>
/// The collision geometry: TRectangle, boxes placed in the world (origin, Y flip, mirror, offset)
/// and TColliderPair.Test between two elements' boxes.
/// </summary>
[Collection("Engine")]
public class CollisionTests : IDisposable
{
    readonly TPlayer p1;
    readonly TPlayer p2;

    public CollisionTests()
    {
        EngineHost.Reset();
        // A new temp prefs file named by a GUID, so no two tests share one.
        EngineHost.PlayerPrefsPath = Path.Combine(Path.GetTempPath(), "collision-tests-" + Guid.NewGuid() + ".prefs");

        // A null owner makes each player its own owner, so p1 and p2 have different owners.
        p1 = Element<TPlayer>(null);
        p2 = Element<TPlayer>(null);
        // The statics are set only once both players exist; Dispose nulls them so a later test in
        // the Engine collection does not see these players.
        TBehaviour.PlayerLocal  = p1;
        TBehaviour.PlayerRemote = p2;
    }

    public void Dispose()
    {
        TBehaviour.PlayerLocal  = null;
        TBehaviour.PlayerRemote = null;
    }

    /// <summary>
    /// An element standing on the floor; a player owns itself.
    /// </summary>
    static T Element<T>(TPlayer owner) where T : TGameElement
    {
        T element = new GameObject(typeof(T).Name).AddComponent<T>();
        // Owner is set by reflection. With no owner given, as binds tighter than ??, so a TPlayer
        // owns itself and any other element gets null.
        typeof(TGameElement).GetProperty(nameof(TGameElement.Owner)).SetValue(element, owner ?? element as TPlayer);
        element.CurrentState.Position = new BVector2(0f, TScene.Floor);
        return element;
    }

    static void Place(TGameElement element, float x, bool mirror)
    {
        element.CurrentState.Position = new BVector2(x, TScene.Floor);
        element.Mirror = mirror;
    }

    /// <summary>
    /// A box in frame coordinates, where the element's anchor is (254, 345) and Y grows down.
    /// "Event" is a body box of the event part.
    /// </summary>
    static TCollider Box(string kind, float minX, float maxX, float minY = 297f, float maxY = 345f)
    {
        // Activator with nonPublic true reaches TColliderAttack's parameterless constructor even
        // if it is not public; any kind not listed, such as "Body", gives a body box of the Body
        // part.
        TCollider box = kind switch
        {
            "Attack"  => (TCollider)Activator.CreateInstance(typeof(TColliderAttack), true),
            "Grapple" => new TColliderGrapple(),
            "Defense" => new TColliderDefense(),
            "Solid"   => new TColliderSolid(),
            "Event"   => new TColliderBody { BodyPart = TColliderBodyPart.Event },
            _         => new TColliderBody { BodyPart = TColliderBodyPart.Body },
        };
        box.MinX = minX;
        box.MaxX = maxX;
        box.MinY = minY;
        box.MaxY = maxY;
        return box;
    }

    [Theory]
    [InlineData(0f, 0f, 10f, 10f, true)]
    [InlineData(10f, 0f, 20f, 10f, false)]
    [InlineData(0f, 10f, 10f, 20f, false)]
    [InlineData(2f, 2f, 4f, 4f, true)]
    [InlineData(-5f, 12f, 5f, 20f, false)]
    public void RectanglesIntersectOnlyWithAPositiveOverlapOnBothAxes(float xmin, float ymin, float xmax, float ymax, bool expected)
    {
        // b names its larger corner first, so the constructor must order the corners. Against a (x
        // -5 to 10, y 0 to 10), boxes that only share the edge x = 10 or y = 10 do not intersect,
        // and (-5,12)-(5,20) lies wholly past y 10.
        var a = new TRectangle(new TPoint(-5f, 0f), new TPoint(10f, 10f));
        var b = new TRectangle(new TPoint(xmax, ymax), new TPoint(xmin, ymin));

        Assert.Equal(expected, TRectangle.Intersect(a, b));
        Assert.Equal(expected, TRectangle.Intersect(b, a));
    }

    [Fact]
    public void IntersectionAndUnionOfOverlappingRectangles()
    {
        var a = new TRectangle(0f, 0f, 10f, 8f);
        var b = new TRectangle(6f, -4f, 20f, 4f);

        // x 0..10 against 6..20 and y 0..8 against -4..4 overlap in (6, 0, 10, 4), centred at (8,
        // 2).
        TRectangle common = TRectangle.IntersectionRectangle(a, b);
        Assert.Equal((6f, 0f, 10f, 4f), (common.Left, common.Top, common.Right, common.Bottom));
        Assert.Equal((8f, 2f), (common.Center.X, common.Center.Y));

        TRectangle both = TRectangle.SafeUnion(a, b);
        Assert.Equal((0f, -4f, 20f, 8f), (both.Left, both.Top, both.Right, both.Bottom));
        Assert.Equal(a, TRectangle.SafeUnion(a, null));
    }

    [Theory]
    [InlineData(false, 0f, 0f, 108f, 142f, -291f, -279f)]
    [InlineData(true, 0f, 0f, 58f, 92f, -291f, -279f)]
    [InlineData(true, 15f, -2f, 73f, 107f, -293f, -281f)]
    public void BoxesMoveToTheWorldAroundTheElementsAnchor(bool mirror, float offsetX, float offsetY, float left, float right, float top, float bottom)
    {
        Place(p1, 100f, mirror);
        p1.CurrentState.Offset = new BVector2(offsetX, offsetY);

        // Frame x 262 to 296 is 8 to 42 from anchor x 254, so at x 100 the box spans 108 to 142;
        // mirrored it spans 58 to 92. The offset is added after mirroring: +15 gives 73 to 107,
        // and y -2 moves both Y edges by -2.
        TRectangle world = Box("Attack", 262f, 296f, 301f, 313f).ToWorldCoordinates(p1);

        Assert.Equal((left, right, top, bottom), (world.Left, world.Right, world.Top, world.Bottom));
    }

    [Fact]
    public void AnAttackReachingTheOpponentsBodyMakesAPairWithTheAttackerFirst()
    {
        TCollider punch = Box("Attack", 262f, 296f, 301f, 313f);
        TCollider body  = Box("Body", 244f, 264f);
        Place(p1, 0f, false);
        Place(p2, 30f, true);

        // p2's body is passed first, yet the punch and its attacker come back as A. The punch
        // reaches x 8 to 42 and the body at 30 spans 20 to 40.
        TColliderPair pair = TColliderPair.Test(p2, body, p1, punch);

        Assert.False(pair.IsNull);
        Assert.Same(punch, pair.A.Collider);
        Assert.Same(p1, pair.A.Player);
        Assert.Same(body, pair.B.Collider);
        Assert.Same(p2, pair.B.Player);
        Assert.False(pair.IsFriendly);

        // At 60 the body spans 50 to 70, beyond the punch's 42.
        Place(p2, 60f, true);
        Assert.True(TColliderPair.Test(p1, punch, p2, body).IsNull);
    }

    /// <summary>
    /// The punch reaches 8 to 42 in front of the attacker at head height (or up at frame y 200 for
    /// a high box); the opponent's body is 20 wide around its position and 48 high.
    /// </summary>
    [Theory]
    [InlineData(false, 0f, 301f, 30f, 0f, true)]
    [InlineData(false, 0f, 301f, 60f, 0f, false)]
    [InlineData(false, 0f, 301f, -30f, 0f, false)]
    [InlineData(true, 0f, 301f, -30f, 0f, true)]
    [InlineData(true, 0f, 301f, 30f, 0f, false)]
    [InlineData(false, 20f, 301f, 60f, 0f, true)]
    [InlineData(false, 0f, 200f, 30f, 100f, true)]
    [InlineData(false, 0f, 301f, 30f, 100f, false)]
    public void WhetherAnAttackConnectsFollowsFacingOffsetAndHeight(bool mirror, float offsetX, float attackTop, float targetX, float targetHeight, bool connects)
    {
        Place(p1, 0f, mirror);
        p1.CurrentState.Offset = new BVector2(offsetX, 0f);
        p2.CurrentState.Position = new BVector2(targetX, TScene.Floor + targetHeight);

        // Facing right the punch spans 8 to 42, so only a target at 30 (20 to 40) is hit; mirrored
        // it spans -42 to -8 and hits the one at -30; offset 20 stretches it to 62, reaching 60. A
        // box at frame 200 to 212 sits 133 to 145 above the anchor, inside a body raised by 100
        // (100 to 148); the head-height box (32 to 44) misses it.
        TColliderPair pair = TColliderPair.Test(p1, Box("Attack", 262f, 296f, attackTop, attackTop + 12f), p2, Box("Body", 244f, 264f));

        Assert.Equal(connects, !pair.IsNull);
    }

    /// <summary>
    /// expected: 0 no pair, 1 the first element's box leads, 2 the second's leads.
    /// </summary>
    [Theory]
    [InlineData("Attack", "Body", 1)]
    [InlineData("Attack", "Defense", 1)]
    [InlineData("Attack", "Attack", 1)]
    [InlineData("Grapple", "Body", 1)]
    [InlineData("Body", "Attack", 2)]
    [InlineData("Defense", "Grapple", 0)]
    [InlineData("Body", "Body", 0)]
    [InlineData("Solid", "Body", 0)]
    [InlineData("Event", "Event", 1)]
    [InlineData("Event", "Body", 0)]
    public void OnlyAttacksGrapplesAndEventsOpenAPair(string first, string second, int expected)
    {
        TCollider a = Box(first, 262f, 296f);
        TCollider b = Box(second, 244f, 264f);
        Place(p1, 0f, false);
        Place(p2, 30f, true);

        // The boxes overlap in x, so only their kinds decide; a body passed before an attack comes
        // back as the second box leading.
        TColliderPair pair = TColliderPair.Test(p1, a, p2, b);

        Assert.Equal(expected, pair.IsNull ? 0 : pair.A.Collider == a ? 1 : 2);
    }

    /// <summary>
    /// A fighter and an element it owns: friendly unless the element's state says otherwise, and a
    /// fighter's attack on its own breakable element is a breakable pair.
    /// expected: "none", "pair" or "breakable".
    /// </summary>
    [Theory]
    [InlineData(true, "Attack", "Body", true, false, "none")]
    [InlineData(true, "Attack", "Body", false, false, "pair")]
    [InlineData(true, "Attack", "Body", true, true, "breakable")]
    [InlineData(false, "Attack", "Body", true, true, "breakable")]
    [InlineData(true, "Body", "Attack", true, true, "none")]
    [InlineData(true, "Event", "Event", true, false, "pair")]
    public void ElementsOfTheSameOwnerAreFriendly(bool playerFirst, string playerBox, string elementBox, bool elementFriendly, bool elementBreakable, string expected)
    {
        TGameElement element = Element<TGameElement>(p1);
        element.CurrentState.IsFriendly  = elementFriendly;
        element.CurrentState.IsBreakable = elementBreakable;

        TGameElement first  = playerFirst ? p1 : element;
        TGameElement second = playerFirst ? element : p1;
        Place(first, 0f, false);
        Place(second, 30f, true);
        TCollider firstBox  = Box(playerFirst ? playerBox : elementBox, 262f, 296f);
        TCollider secondBox = Box(playerFirst ? elementBox : playerBox, 244f, 264f);

        // A friendly element pairs only when breakable, and then an attack in either order is
        // breakable, but the element's attack on p1 gives nothing; two event boxes pair even when
        // friendly.
        TColliderPair pair = TColliderPair.Test(first, firstBox, second, secondBox);

        Assert.Equal(expected, pair.IsNull ? "none" : pair.IsBreakable ? "breakable" : "pair");
    }
}
