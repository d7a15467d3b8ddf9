/*
 * Runs collision detection and response once per changed frame, for both players and all living
 * sparks. FixedUpdate clears each element's collision list, gathers every overlapping compatible
 * collider pair, and turns attack, grapple and event pairs into hits on the elements. It then
 * pushes overlapping players apart and pushes each player out of the sparks' solid boxes. The push
 * step keeps last frame's rectangles, which both widen the next overlap test and feed the debug
 * drawing. For pushing, players use three fixed boxes chosen by posture, and a shortcut checked in
 * Update switches pushing on and off.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Linq;
using System;


public class TCollision : TSingleton<TCollision>
{
	/// <summary>
	/// When false, detection and hits still run, but neither push step moves anyone.
	/// </summary>
	bool performCollisionResponse { get; set; }

	void Start()
	{
		performCollisionResponse = true;
		// The fixed boxes use the same collider-local space as animation boxes and go through the
		// same transform. Example for the ground box: X 248..263 becomes -6..9, and Y 297..344
		// becomes -48..-1 and then 1..48 after the flip, relative to the player's position.
		fixedGroundColision.MinX = 248f;
		fixedGroundColision.MaxX = 263f;
		fixedGroundColision.MinY = 297f;
		fixedGroundColision.MaxY = 344f;

		fixedAirColision.MinX = 248f;
		fixedAirColision.MaxX = 263f;
		fixedAirColision.MinY = 290f;
		fixedAirColision.MaxY = 330f;

		fixedCrouchColision.MinX = 248f;
		fixedCrouchColision.MaxX = 263f;
		fixedCrouchColision.MinY = 304f;
		fixedCrouchColision.MaxY = 344f;
	}

    /// <summary>
    /// Posture boxes for the push steps, filled in by Start.
    /// </summary>
    private TColliderSolid fixedGroundColision = new TColliderSolid();
    private TColliderSolid fixedAirColision = new TColliderSolid();
    private TColliderSolid fixedCrouchColision = new TColliderSolid();
    

	void Update()
	{
		if (TShortcuts.ToogleSolidBoxes) performCollisionResponse = !performCollisionResponse;
	}

	void FixedUpdate()
	{
		// Runs only when TTime reports a new frame and players exist; otherwise every step,
		// including pushing, waits.
		if (!TTime.HasChangedFrame || !TBehaviour.HasPlayers)
			return;

		// Each element's Collisions list is cleared first and hits are registered next. Pushing
		// comes last, so the overlap tests for hits use positions from before this frame's push.
		PrepareObjects();

		var collisions = EnumerateCollisions();

		ProcessCollisions(collisions);

		CollisionResponse();

		CollisionSparkResponse(TBehaviour.PlayerLocal);
		CollisionSparkResponse(TBehaviour.PlayerRemote);
	}

	void PrepareObjects()
	{
		TBehaviour.PlayerLocal.CurrentState2.Collisions.Clear();
		TBehaviour.PlayerRemote.CurrentState2.Collisions.Clear();
		foreach (var spark in TSparks.Instance.LivingSparks)
		{
			spark.CurrentState2.Collisions.Clear();
		}
	}

	List<TColliderPair> EnumerateCollisions()
	{
		// Elements without colliders are dropped up front. Each unordered pair of distinct
		// elements is visited once, because j starts at i + 1, so an element's own boxes never
		// meet each other. Every collider of one element is tested against every collider of the
		// other.
		var elements = TGameElement.EnumerateAllGameElements().Where(x => x.CurrentColliders.Any()).ToList();
		var list = new List<TColliderPair>();

		for (int i = 0; i < elements.Count; i++)
		{
			var elementA = elements[i];

			for (int j = i + 1; j < elements.Count; j++)
			{
				var elementB = elements[j];

				foreach (var colliderA in elementA.CurrentColliders)
				{
					foreach (var colliderB in elementB.CurrentColliders)
					{
						var pair = TColliderPair.Test(elementA, colliderA, elementB, colliderB);

						if (!pair.IsNull)
						{
							list.Add(pair);
						}
					}
				}
			}
		}

        return list;
	}

    void ProcessCollisions(List<TColliderPair> collisions)
    {
        foreach (var col in collisions)
        {
            // Attack pairs: A holds the attack, and B the defense, body or other attack.
            if (col.A.Collider.IsAttackBox())
            {
                if (col.B.Collider.Type == TColliderType.Defense)
                {
                    // A counter defense reacts only to attacks from players whose attack box
                    // allows counter guard; otherwise the pair produces nothing.
                    if (col.B.Collider.AsDefenseBox().DefenseType == TColliderDefenseType.Counter)
                    {
                        if (col.A.Owner.IsPlayer)
                        {
                            var guardCounterIsPossible = col.A.Collider.AsAttackBox().HitsCounterGuard;
                            if (guardCounterIsPossible)
                                RegisterHit(col, THitType.CounterGuard);
                        }
                    }
                    else
                    {
                        // Other defenses block only while the defender has guard left. Default
                        // defenses also need the defender to be blocking and to pass the posture
                        // check; any other non-counter type goes to the autoguard priority test.
                        if (col.B.Player.CurrentState.Guard > 0)
                        {
                            if (col.B.Collider.AsDefenseBox().DefenseType == TColliderDefenseType.Default)
                            {
                                if (col.B.Player.IsBlocking && col.DefaultGuardCompatibility())
                                    RegisterHit(col, THitType.Defense);
                            }
                            else
                            {
                                if (col.AutoGuardCompatibility())
                                    RegisterHit(col, THitType.AutoGuard);
                            }
                        }
                    }
                }
                else
                {
                    // Attack against attack reaches neither branch and registers nothing itself;
                    // such boxes matter only through the priority test below.
                    if (col.B.Collider.Type == TColliderType.Body)
                    {
                        var trueHit = true;
                        // When B also has an attack box that touches A's attack, B's higher
                        // priority cancels A's hit; equal priority lets both land. Each of B's
                        // attack boxes is checked.
                        if (col.B.Player.CurrentColliders.Any(x => x.IsAttackBox()))
                        {
                            foreach (var attackBoxFromB in col.B.Player.CurrentColliders.Where(x => x.IsAttackBox()).Select(x => x.AsAttackBox()))
                            {
                                var twoAttacksCol = TColliderPair.Test(col.A.Player, col.A.Collider, col.B.Player, attackBoxFromB);
                                if (!twoAttacksCol.IsNull)
                                {
                                    var priority = attackBoxFromB.Priority;
                                    if (priority > col.A.Collider.AsAttackBox().Priority)
                                        trueHit = false;
                                }
                            }
                        }

                        if (trueHit)
                        {
                            // While the defender is in animation 113, attacks from animations
                            // numbered below 300 are skipped for this pair.
                            if (col.B.Player.CurrentAnimationId == 113)
                            {
                                if (col.A.Player.CurrentAnimationId < 300)
                                    continue;
                            }

                            // Breakable pairs register directly and bypass the ignore-hit, juggle
                            // and armor checks.
                            if (col.IsBreakable)
                                RegisterHit(col, THitType.Breakable);
                            else
                            {
                                if (!col.B.Player.CurrentState.IgnoreHit)
                                {
                                    // Juggle limit: a defender hit in the air with juggle value 2
                                    // ignores an attack whose juggle is 3, unless the attacker's
                                    // JuggleFree flag is set.
                                    if (col.B.Player.IsTakingDamageOnAir)
                                    {
                                        if (col.A.Collider.AsAttackBox().Juggle > col.B.Player.CurrentState.Juggle)
                                        {
                                            if (!col.A.Owner.CurrentState.JuggleFree) continue;
                                        }
                                    }

                                    // Every hit that gets past the juggle check rewrites the
                                    // attacker's JuggleFree from this attack's JuggleCombo, so the
                                    // value carries into the attacker's following juggle checks.
                                    col.A.Owner.CurrentState.JuggleFree = col.A.Collider.AsAttackBox().JuggleCombo;

                                    // Armor absorbs one hit per point and reports it as an Armor
                                    // hit. With 1 point, the first hit leaves 0 and the next one
                                    // is a Body hit.
                                    if (col.B.Player.CurrentState.ArmorPoints > 0)
                                    {
                                        col.B.Player.CurrentState.ArmorPoints--;

                                        if (col.B.Player.CurrentState.ArmorPoints < 0)
                                        {
                                            col.B.Player.CurrentState.ArmorPoints = 0;
                                        }

                                        RegisterHit(col, THitType.Armor);
                                    }
                                    else
                                        RegisterHit(col, THitType.Body);
                                }
                            }
                        }
                    }
                }
            }
            else
            {
                if (col.A.Collider.IsGrappleBox())
                {
                    this.Assert(col.B.Collider.IsBodyBox(), "Inconsistência: colisão grapple com ataque normal");

                    // Grapple pairs: A is the grabbing element and B must be a body box.
                    var grapple = col.A.Collider.AsGrappleBox();

                    var positionState = col.B.Player.PositionState;
                    var breakIt = false;

                    // The grab-break check looks at both players' first grapple boxes, not at the
                    // pair's elements. A player without a grapple box leaves its value null, and
                    // then the check is skipped.
                    var p1 = TBehaviour.PlayerLocal;
                    var p2 = TBehaviour.PlayerRemote;
                    var p1sb = p1.CurrentColliders.FirstOrDefault(x => x.Type == TColliderType.Grapple).AsGrappleBox();
                    var p2sb = p2.CurrentColliders.FirstOrDefault(x => x.Type == TColliderType.Grapple).AsGrappleBox();

				    if (p1sb != null && p2sb != null)
				    {
                        Debug.Log("p1.CurrentState.CurrentFrame=" + p1.CurrentState.CurrentFrame);
                        Debug.Log("p2.CurrentState.CurrentFrame=" + p2.CurrentState.CurrentFrame);
                        Debug.Log("p1sb=" + p1sb.StartingFrame + "x" + p1sb.LastFrame);
                        Debug.Log("p2sb=" + p2sb.StartingFrame + "x" + p2sb.LastFrame);
                        Debug.Log(p1sb.StartingFrame <= p1.CurrentState.CurrentFrame);
                        Debug.Log(p1sb.LastFrame >= p1.CurrentState.CurrentFrame );
                        Debug.Log(p2sb.StartingFrame <= p2.CurrentState.CurrentFrame);
                        Debug.Log(p2sb.LastFrame >= p2.CurrentState.CurrentFrame );
                        // Both players' current frames must lie inside their own grapple box's
                        // StartingFrame..LastFrame range, inclusive; frame 5 fits 3..5 but not
                        // 6..8.
                        if (p1sb.StartingFrame <= p1.CurrentState.CurrentFrame && 
                            p1sb.LastFrame >= p1.CurrentState.CurrentFrame && 
                            p2sb.StartingFrame <= p2.CurrentState.CurrentFrame && 
                            p2sb.LastFrame >= p2.CurrentState.CurrentFrame)
                        {
                            Debug.Log("Break");
					        breakIt = true;
				        }
				    }

                    // Without a break, three conditions must all hold: the defender's posture must
                    // match one of the grapple's Hits flags, the owners must be strictly closer
                    // than MinimumDistance, and the grabber must not be taking damage. Postures
                    // not listed never match, and an equal distance fails.
                    if (!breakIt)
                    {
                        // A failed grab check skips only this collision; the rest of the frame's
                        // collisions are still handled.
                        if (!((positionState == TPositionState.Air && grapple.HitsJumping) ||
                            (positionState == TPositionState.Ground && grapple.HitsStanding) ||
                            (positionState == TPositionState.Ducking && grapple.HitsCrouching) ||
                            (positionState == TPositionState.Knocked && grapple.HitsKnockedOut)))
                        {
                            // nao atingiu
                            continue;
                        }
                        else if (!(col.A.Owner.DistanceTo(col.B.Owner) < grapple.MinimumDistance))
                        {
                            continue;
                        }
                        else if (col.A.Player.IsTakingDamage)
                        {
                            continue;
                        }
                        else
                        {
                            // A successful grab marks the grabber as ignoring hits, registers one
                            // Grapple hit and returns, so pairs later in the list are not
                            // processed this frame.
                            col.A.Player.CurrentState.IgnoreHit = true;
                            RegisterHit(col, THitType.Grapple);
                            return;
                        }
                    }
                    else
                    {
                        // When both grapple windows are active, both players run their grab
                        // breaker as coroutines on this component, and processing of the remaining
                        // pairs ends.
                        StartCoroutine(p1.Controller.ExecuteGrabBreaker());
                        StartCoroutine(p2.Controller.ExecuteGrabBreaker());
                        return;
                    }
                }
                else
                {
                    // Event pairs: two event body boxes.
                    if (col.A.Collider.IsBodyBox())
                    {
                        this.Assert(col.A.Collider.BodyPart() == TColliderBodyPart.Event, "Tentando registrar um evento de contato sem ter as caixas corretas");
                        this.Assert(col.B.Collider.BodyPart() == TColliderBodyPart.Event, "Tentando registrar um evento de contato sem ter as caixas corretas");

                        // Only spark-to-spark contacts raise events; any pair that includes a
                        // player is skipped.
                        if (!col.A.Owner.IsPlayer)
                        {
                            if (!col.B.Owner.IsPlayer)
                            {
                                var sparkA = (TSpark)col.A.Owner;
                                var sparkAParams = sparkA.Parameters;

                                var sparkB = (TSpark)col.B.Owner;
                                var sparkBParams = sparkB.Parameters;

                                // A null RaiseEventsTo accepts every tag; otherwise the other
                                // spark's tag must be listed. Each side is filtered on its own, so
                                // one spark can get the event without the other. Each receiver
                                // gets the pair with itself in B.
                                if (sparkAParams.RaiseEventsTo == null || sparkAParams.RaiseEventsTo.Contains(sparkBParams.Tag))
                                {
                                    col.A.Owner.RegisterHit(new THit(THitType.Event, col.Reversed(), true));
                                }

                                if (sparkBParams.RaiseEventsTo == null || sparkBParams.RaiseEventsTo.Contains(sparkAParams.Tag))
                                {
                                    col.B.Owner.RegisterHit(new THit(THitType.Event, col, true));
                                }
                            }

                            continue;
                        }
                        

                        continue;
                    }
                }
            }
        }
    }

	void RegisterHit(TColliderPair pair, THitType type)
	{
		// Every hit except events passes through here.
		this.Assert(type != THitType.Event, "Colisões do tipo evento são lidadas de forma diferenciada");

		// A clash gives both sides the true flag and a pair with themselves in B. Any other type
		// sends the same pair to both, flagged false for A and true for B.
		if (type == THitType.Clash)
		{
			pair.A.Owner.RegisterHit(new THit(type, pair.Reversed(), true));
			pair.B.Owner.RegisterHit(new THit(type, pair, true));
		}
		else
		{
			pair.A.Owner.RegisterHit(new THit(type, pair, false));
			pair.B.Owner.RegisterHit(new THit(type, pair, true));
		}
	}

    

    void CollisionResponse()
	{
		var player1 = TBehaviour.PlayerLocal;
		var player2 = TBehaviour.PlayerRemote;

        // A missing box makes FirstOrDefault return null, and the cast keeps it null, which the
        // check below catches.
        var p1s = player1.CurrentColliders.FirstOrDefault(x => x.Type == TColliderType.Solid).AsSolidBox();
        var p2s = player2.CurrentColliders.FirstOrDefault(x => x.Type == TColliderType.Solid).AsSolidBox();

        // Pushing runs only while both players have a solid box, though the fixed boxes, not those
        // boxes, are used for the overlap. Without them the previous boxes are dropped, so the
        // sweep starts again from the frame both have one.
        if (p1s == null || p2s == null)
        {
            previousP1SolidRect = null;
            previousP2SolidRect = null;
            return;
        }

        // Each player's push box is chosen by posture: air first, then ducking, otherwise
        // standing.
        TRectangle? p1Rect = null;
        if (player1.IsOnTheAir())
            p1Rect = fixedAirColision.ToWorldCoordinates(player1);
        else if (player1.IsDucking)
            p1Rect = fixedCrouchColision.ToWorldCoordinates(player1);
        else
            p1Rect = fixedGroundColision.ToWorldCoordinates(player1);

        TRectangle? p2Rect = null;
        if (player2.IsOnTheAir())
            p2Rect = fixedAirColision.ToWorldCoordinates(player2);
        else if (player2.IsDucking)
            p2Rect = fixedCrouchColision.ToWorldCoordinates(player2);
        else
            p2Rect = fixedGroundColision.ToWorldCoordinates(player2);

        if (performCollisionResponse && p1Rect != null && p2Rect != null)
        {
            // Each rectangle is merged with the same player's rectangle from the previous frame,
            // so the test also covers the space passed through between frames.
            var currentP1SolidRect = TRectangle.SafeUnion(p1Rect.Value, previousP1SolidRect);
            var currentP2SolidRect = TRectangle.SafeUnion(p2Rect.Value, previousP2SolidRect);

            if (TRectangle.Intersect(currentP1SolidRect, currentP2SolidRect))
            {

                var frameIntersection = TRectangle.IntersectionRectangle(currentP1SolidRect, currentP2SolidRect);

                // The push distance is the X of the extents of the overlap between the merged
                // rectangles.
                var size = frameIntersection.Extents.X;


                // Each player is pushed away from the other along X.
                var p1WillGoLeft = player1.CurrentState.Position.x < player2.CurrentState.Position.x;
                var p1WillGoRight = player2.CurrentState.Position.x < player1.CurrentState.Position.x;

                // se as duas posições X forem iguais, desempata pelo Y
                if (p1WillGoLeft == p1WillGoRight)
                {
                    // With equal X, the player with the smaller or equal Y picks by its own side:
                    // it goes left when its X is zero or less, and the other goes the opposite
                    // way. Example: with both at X -10, p1 at Y 0 and p2 at Y 5, p1 goes left and
                    // p2 right.
                    if (player1.CurrentState.Position.y <= player2.CurrentState.Position.y)
                    {
                        p1WillGoLeft = player1.CurrentState.Position.x <= 0;
                        p1WillGoRight = !p1WillGoLeft;
                    }
                    else
                    {
                        p1WillGoRight = player2.CurrentState.Position.x <= 0;
                        p1WillGoLeft = !p1WillGoRight;
                    }
                }

                this.Assert(p1WillGoLeft != p1WillGoRight, "Alguma condição de empate não foi tratada corretamente");


                // If either player is attached, neither is moved.
                if (!player1.IsAttached && !player2.IsAttached)
                {
                    // Grounded players move the full distance and others half. With an overlap
                    // size of 8, a grounded player 1 moves 8 and an airborne one moves 4.
                    var groundedMultiplier = 2;
                    if (player1.IsOnTheGround())
                        groundedMultiplier = 1;
                    var offset = Vector2.left * (size / groundedMultiplier) * (p1WillGoLeft ? 1 : -1);
                    player1.CurrentState.Position += offset;
                }

                if (!player1.IsAttached && !player2.IsAttached)
                {
                    var groundedMultiplier = 2;
                    if (player2.IsOnTheGround())
                        groundedMultiplier = 1;
                    // Player 2 moves left when player 1 goes right, and otherwise right.
                    var offset = Vector2.left * (size / groundedMultiplier) * (p1WillGoRight ? 1 : -1);
                    player2.CurrentState.Position += offset;
                }

            }
        }

        // These come from the posture boxes at the positions before this frame's push, and they
        // are kept even while pushing is off.
        previousP1SolidRect = p1Rect;
        previousP2SolidRect = p2Rect;
    }

    private void CollisionSparkResponse(TPlayer player)
    {
        // Only players with a solid box of their own are pushed by sparks, though the overlap
        // itself uses the posture boxes.
        var playerSolid = player.CurrentColliders.FirstOrDefault(x => x.Type == TColliderType.Solid).AsSolidBox();
        if (playerSolid == null)
            return;

        foreach (var spark in TSparks.Instance.LivingSparks)
        {
            var sparkSolid = spark.CurrentColliders.FirstOrDefault(x => x.Type == TColliderType.Solid).AsSolidBox();

            if (sparkSolid != null)
            {
                // Starts from the standing box and replaces it for air or ducking.
                TRectangle playerRect = fixedGroundColision.ToWorldCoordinates(player);
                TRectangle sparkRect = sparkSolid.ToWorldCoordinates(spark);

                if (player.IsOnTheAir())
                    playerRect = fixedAirColision.ToWorldCoordinates(player);
                else if (player.IsDucking)
                    playerRect = fixedCrouchColision.ToWorldCoordinates(player);

                if (performCollisionResponse && TRectangle.Intersect(playerRect, sparkRect))
                {
                    var frameIntersection = TRectangle.IntersectionRectangle(playerRect, sparkRect);

                    var size = frameIntersection.Extents.X;

                    // Only the player moves, by the full X extent of the overlap and with no merge
                    // with the previous frame; at equal X it goes right. Sparks are handled in
                    // turn and each rectangle is rebuilt from the current position, so one frame
                    // can push the player several times.
                    var playerWillGoLeft = player.CurrentState.Position.x < spark.CurrentState.Position.x;

                    var offset = Vector2.left * size * (playerWillGoLeft ? 1 : -1);
                    player.CurrentState.Position += offset;
                }
            }
        }
    }


    /// <summary>
    /// Last frame's posture boxes for each player. They are null at first and after any frame where
    /// either player lacked a solid box.
    /// </summary>
    private TRectangle? previousP1SolidRect = null;
    private TRectangle? previousP2SolidRect = null;
    
    
    /// <summary>
    /// Every collider type that gets drawn must be a key here, or the lookup in DrawCollider
    /// throws.
    /// </summary>
    Dictionary<TColliderType, Color> colliderColors;

	/// <summary>
	/// The colour table is built only here, so this must run before any drawing.
	/// </summary>
	public override void DebugDraw_Initialize()
	{
		colliderColors = new Dictionary<TColliderType, Color>
			{
				{ TColliderType.Solid, Color.gray },
				{ TColliderType.Body, new Color(0.15f, 0.15f, 1f) },
				{ TColliderType.Defense, Color.green },
				{ TColliderType.Grapple, new Color(199f/255, 21f/255, 133f/255) },
				{ TColliderType.Attack, Color.red},
			};
	}

	/// <summary>
	/// Each player's colliders and anchors are drawn first, then every spark's colliders, all
	/// inside one quad batch.
	/// </summary>
	public override void DebugDraw_OnRender()
	{
		TGL.UseLineMaterial();
		GL.PushMatrix();
		{
			GL.Begin(GL.QUADS);
			{
				DrawPlayerColliders(TBehaviour.PlayerLocal, previousP1SolidRect);
				DrawPlayerColliders(TBehaviour.PlayerRemote, previousP2SolidRect);

				foreach (var spark in TSparks.Instance.LivingSparks)
				{
					foreach (var collider in spark.CurrentColliders)
					{
						DrawCollider(collider, spark);
					}
				}
            }
			GL.End();
		}
		GL.PopMatrix();
	}

    private void DrawPlayerColliders(TPlayer player, TRectangle? previousSolidRect)
    {
        var solid = player.CurrentColliders.FirstOrDefault(x => x.Type == TColliderType.Solid).AsSolidBox();
        if (solid != null)
        {
            // The black outline merges the player's own solid box with last frame's posture
            // rectangle.
            var rect = TRectangle.SafeUnion(solid.ToWorldCoordinates(player), previousSolidRect);
            GL.Color(Color.black);
            TGL.DrawRectangle(rect.Left, rect.Right, rect.Top, rect.Bottom);
        }

        foreach (var collider in player.CurrentColliders)
        {
            DrawCollider(collider, player);
        }

        foreach (var anchor in player.CurrentAnchors)
        {
            DrawAnchor(anchor, player);
        }
    }

    private void DrawCollider(TCollider c, TGameElement owner)
	{
		var gl_colisor = c.ToWorldCoordinates(owner);

		GL.Color(colliderColors[c.Type]);
		// Body boxes are drawn dark blue, overriding the table's colour.
		if (c.Type == TColliderType.Body)
		{
			GL.Color(new Color(0f, 0f, 0.5f));
		}
		TGL.DrawRectangle(gl_colisor.Left, gl_colisor.Right, gl_colisor.Top, gl_colisor.Bottom);
	}

	private void DrawAnchor(TGrappleAnchor c, TGameElement owner)
	{
		var gl_anchor = c.ToWorldCoordinates(owner);

		GL.Color(Color.yellow);
		// An anchor is drawn as a 20 by 20 square centred on it, plus the point itself.
		TGL.DrawRectangle(gl_anchor.x - 10, gl_anchor.x + 10, gl_anchor.y - 10, gl_anchor.y + 10);
		TGL.DrawPoint(gl_anchor.x, gl_anchor.y);
	}
}
