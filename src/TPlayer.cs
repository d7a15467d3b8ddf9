using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using UnityEngine;
using UnityEngine.InputSystem;

[Serializable]
public class TPlayer : TGameElement
{
	/// <summary>
	/// Holds the TTime.CurrentFrame of the last Attack call that got past the once-per-frame guard.
	/// It is set before any cost check, so an attack refused for lack of power still uses up that
	/// frame, and a second Attack on the same frame returns false at once.
	/// </summary>
	private int lastAttackCallTimestamp = -1;
	/// <summary>
	/// Set by TakeDamage_BeginAir when a light air hit (air intensity below 6) plays 106.
	/// TakeDamage_UponAnimationEnded reads it and clears it when 106 ends, turning that ending into
	/// the 109 air recovery rather than a fall.
	/// </summary>
	private bool AirRecovery;
	/// <summary>
	/// Set by TakeDamage_BeginAir unless the opponent is one named character playing 400 or 401. It
	/// sends 106 on to 107 when 106 ends, and on landing from 107/108 it chooses the plain fall
	/// over the heavy impact. The 107/108 floor branch puts it back to false.
	/// </summary>
	private bool AlreadyOnAir;
	/// <summary>
	/// Copied from the hitting collider's KnockbackDragX by the ground damage starters. When 112 or
	/// 113 meets the floor, a nonzero value makes the fighter slide with a drag impulse on 115, and
	/// zero plays 114 instead.
	/// </summary>
	private float LastKnockbackDragX;
	/// <summary>
	/// Multiplies damage in AddDizzy. With 0.5, a hit of 80 damage lowers the dizzy bar by 40.
	/// </summary>
	private float dizzyMul = 0.5f;

	#region elementos específicos do player

	/// <summary>
	/// Key passed to TAssets.GetCharacterParameters through Parameters, copied into Source at
	/// startup, and used as the prefix of the defeat sound name in RemoveHealth.
	/// </summary>
	public string Character;
	/// <summary>
	/// Decides the side-dependent choices: starting facing, front or back layer, which input set
	/// and opponent are used, the HUD alert slot (0 or 1), the debug panel corner and which
	/// training options apply.
	/// </summary>
	public bool IsLocal;

	#endregion

	#region inicialização

	/// <summary>
	/// Startup for a fighter. Position is taken from the transform before anything reads it,
	/// resources are filled, the local fighter starts facing right and the remote one facing left,
	/// and the fighter enters Opening with animation 600. Controller and Voice are fetched last, so
	/// none of the earlier calls in this method can use them.
	/// </summary>
	public void InitializePlayer()
	{
		Destroy( GetComponent<SpriteRenderer>() );
		// Owner points back at the fighter itself, so code that goes through Owner.CurrentState
		// (the elemental health rule in Attack, armor events) changes this fighter's own state.
		Owner = this;
		CurrentState2.Collisions = new List<THit>();

		// From here on CurrentState.Position is the simulated position, and
		// PostControllerLateUpdate copies it (plus Offset) back onto the transform every frame.
		CurrentState.Position = transform.position;

		InitializeResources();
		InitializeAnimations();
		Source = Character;
		CurrentState.IsFacingLeft = !IsLocal;
		// Mirror is set straight from facing here, without ExtraFlip; later changes go through
		// UpdateMirror.
		Mirror = CurrentState.IsFacingLeft;
		SetLayer( IsLocal ? TGameLayer.Front : TGameLayer.Back );
		SetMaterial( TSingleton<TDefaults>.Instance.CharactersMaterial, Palette, true, IsLocal );

		CurrentState.CurrentDashType = TDashType.None;
		
		// Resets intents, dash state and movement so no buffered input or speed carries into the
		// opening.
		ClearAll();
		CurrentState.State = TPlayerState.Opening;
		PlayAnimation( 600, 1 );
		
		UseShadows( true );

		Controller = GetComponent<TPlayerController>();
		Voice = GetComponent<TPlayerVoice>();
	}
	#endregion

	#region Debugging
	/// <summary>
	/// Debug nudging. While the move shortcut for this side is on, the arrow keys move the
	/// transform at 64 units per second scaled by Time.deltaTime, which is about 1.07 units per
	/// frame at 60 fps.
	/// </summary>
	void Update()
	{
		if ((TShortcuts.MoveP1 && IsLocal) || (TShortcuts.MoveP2 && !IsLocal))
		{
			if (Keyboard.current[Key.UpArrow].IsPressed())
				transform.Translate(Vector3.up * 64 * Time.deltaTime);
			if (Keyboard.current[Key.DownArrow].IsPressed())
				transform.Translate(Vector3.down * 64 * Time.deltaTime);
			if (Keyboard.current[Key.LeftArrow].IsPressed())
				transform.Translate(Vector3.left * 64 * Time.deltaTime);
			if (Keyboard.current[Key.RightArrow].IsPressed())
				transform.Translate(Vector3.right * 64 * Time.deltaTime);
		}
	}
	#endregion

	#region flip e intenções

	/// <summary>
	/// Linear membership test on the params array, used for the animation-id lists below. An empty
	/// list returns false.
	/// </summary>
	protected bool InArray( int needle, params int[] haystack )
	{
		foreach( int candidate in haystack )
		{
			if( candidate == needle )
			{
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Turns the fighter to face the opponent. It returns at once if the fighter already faces the
	/// opponent or plays 118 (the dizzy animation), 6 or 2. Those last two are the turn animations
	/// this method itself starts, so an ongoing turn is not restarted. A forced call flips at once.
	/// Otherwise a ducking fighter in 3, 4 or 5 gets turn animation 6, a standing one in 1 gets 2,
	/// and any other animation flips at once. On the two animation paths, facing itself is not
	/// changed here.
	/// </summary>
	protected void FlipTowardsTheOpponent( bool forced, string reason )
	{
		if( InArray( CurrentAnimationId, 118, 6, 2 ) || IsFacingTheOpponent )
		{
			return;
		}

		if( forced )
		{
			FlipImmediately( "Forçado" );
		}
		else if( CurrentState.State == TPlayerState.Ducking )
		{
			if( InArray( CurrentAnimationId, 3, 4, 5 ) )
			{
				PlayAnimation( 6, 4 );
			}
			else
			{
				FlipImmediately( "Não tá em idle" );
			}
		}
		else if( InArray( CurrentAnimationId, 1 ) )
		{
			PlayAnimation( 2, 1 );
		}
		else
		{
			FlipImmediately( "Não tá em idle" );
		}
	}

	/// <summary>
	/// Asserts wall contact, then uses the sign of x to tell which wall is near. If the fighter
	/// faces that wall ((x &lt; 0) equals IsFacingLeft), it is flipped. Example: at x = -300 facing
	/// left, it flips to face right, away from the left wall.
	/// </summary>
	protected void FlipTowardsTheWall( string reason )
	{
		TGlobalExtensions.Assert( this, IsOnTheWall_NoDeadzone(), "Tentando flipar em relação à parede sem estar na parede" );

		if( ( CurrentState.Position.x < 0f ) == CurrentState.IsFacingLeft )
		{
			FlipImmediately( reason );
		}
	}

	/// <summary>
	/// Toggles facing with no condition, so two calls undo each other. Mirror is rebuilt so
	/// ExtraFlip is kept.
	/// </summary>
	public void FlipImmediately( string reason )
	{
		TGlobalExtensions.LogReportOnly( this, "Flipando o player. Motivo: " + reason );
		CurrentState.IsFacingLeft = !CurrentState.IsFacingLeft;
		UpdateMirror();
	}

	/// <summary>
	/// Logs the reason even when no flip is needed. It only toggles when IsFacingTheOpponent is
	/// false.
	/// </summary>
	public void FlipImmediatelyIfNeeded( string reason )
	{
		TGlobalExtensions.LogReportOnly( this, "Flipando o player. Motivo: " + reason );
		if( !IsFacingTheOpponent )
		{
			CurrentState.IsFacingLeft = !CurrentState.IsFacingLeft;
			UpdateMirror();
		}
	}

	/// <summary>
	/// Toggles ExtraFlip, which changes only how the sprite is drawn. IsFacingLeft, and with it
	/// every IsForward decision, stays as it was. PreControllerUpdate clears it once the fighter is
	/// no longer taking damage.
	/// </summary>
	protected void AdditionalFlip( string reason )
	{
		TGlobalExtensions.LogReportOnly( this, "Flip adicional. Motivo: " + reason );
		CurrentState.ExtraFlip = !CurrentState.ExtraFlip;
		UpdateMirror();
	}

	protected void ClearAdditionalFlip( string reason )
	{
		TGlobalExtensions.LogReportOnly( this, "Limpando o Flip adicional. Motivo: " + reason );
		CurrentState.ExtraFlip = false;
		UpdateMirror();
	}

	/// <summary>
	/// The drawn mirror is facing XOR extra flip. Facing left with ExtraFlip set is drawn as facing
	/// right.
	/// </summary>
	protected void UpdateMirror()
	{
		Mirror = CurrentState.IsFacingLeft ^ CurrentState.ExtraFlip;
	}

	/// <summary>
	/// Opens a dash window for one direction. PreControllerUpdate lowers the counter each unpaused
	/// frame, and CanDash needs it above 0 and the same direction. A jumping fighter gets
	/// PostJumpDashWindow instead of DashWindow.
	/// </summary>
	public void RegisterDashIntent( bool left )
	{
		CurrentState.canDashLeft = left;
		if( IsJumping )
		{
			CurrentState.canDashCounter = GameParameters.PostJumpDashWindow;
			return;
		}
		CurrentState.canDashCounter = GameParameters.DashWindow;
	}

	/// <summary>
	/// Opens the window read by CanInpulseJump. PreJump and PreWallJump lengthen it by their
	/// animation's length so it is still open when the jump itself runs.
	/// </summary>
	public void RegisterImpulseIntent()
	{
		CurrentState.canInpulseJumpCounter = GameParameters.ImpulseWindow;
	}

	/// <summary>
	/// Opens the window read by CanRecover, which TakeDamage_UponHittingTheWall checks to turn a
	/// wall hit during 111 into a recovery wall jump.
	/// </summary>
	public void RegisterRecoverIntent()
	{
		Debug.Log( $"RegisterRecoverIntent {IsLocal} {GameParameters.RecoverWindow}" );
		CurrentState.canRecoverCounter = GameParameters.RecoverWindow;
	}

	/// <summary>
	/// -1 is the resting value for all three counters. Every check is "&gt; 0", so both 0 and -1
	/// count as closed.
	/// </summary>
	protected void ClearIntents()
	{
		CurrentState.canDashCounter = -1;
		CurrentState.canInpulseJumpCounter = -1;
		CurrentState.canRecoverCounter = -1;
	}

	/// <summary>
	/// ConsistencyCheck requires exactly this pair (-1 and None) whenever the fighter is not
	/// dashing or in a jump.
	/// </summary>
	protected void ClearDashState()
	{
		CurrentState.dashDurationCounter = -1;
		CurrentState.CurrentDashType = TDashType.None;
	}

	protected void ClearNeutralState()
	{
		ClearIntents();
		ClearDashState();
	}

	/// <summary>
	/// Also clears movement (speed and forces, inherited), on top of intents and dash state.
	/// </summary>
	protected void ClearAll()
	{
		ClearNeutralState();
		ClearMovement();
	}
	#endregion

	#region ações de controle

	/// <summary>
	/// Starts 601 only when it is not already playing, so calling this every frame does not restart
	/// the pose.
	/// </summary>
	public void Opening_WaitingPose()
	{
		CurrentState.State = TPlayerState.Opening;
		if( CurrentAnimationId != 601 )
		{
			PlayAnimation( 601, false );
		}
	}

	/// <summary>
	/// Starts the fight for this fighter. It goes to Idle and loads the controller's neutral,
	/// attack, damage and defense machines with their starting states. Controller must already be
	/// set by InitializePlayer.
	/// </summary>
	public void WhenFightOpened()
	{
		CurrentState.State = TPlayerState.Idle;
		Controller.WhenFightOpened();

		CurrentState2.neutralStateMachine.ChangeState( Controller.WhenIdle(), "WhenIdle" );
		CurrentState2.attackStateMachine. ChangeState( Controller.AttackListener(), "AttackListener" );
		CurrentState2.damageStateMachine. ChangeState( Controller.DamageListener(), "DamageListener" );
		CurrentState2.defenseStateMachine.ChangeState( Controller.DefenseListener(), "DefenseListener" );
	}

	public void Opening_IntroAnimation()
	{
		CurrentState.State = TPlayerState.Opening;
		PlayAnimation( 600, 1 );
	}

	/// <summary>
	/// Plays the given animation or 700 by default, stops movement with IdleImpulse and returns the
	/// id actually played.
	/// </summary>
	public int TimeOverWinner( int? anim = null )
	{
		anim = anim ?? 700;
		PlayAnimation( (int)anim, false );
		ApplyImpulse( Parameters.IdleImpulse );
		return (int)anim;
	}
	
	public int Winner( int? anim = null )
	{
		anim = anim ?? 700;
		PlayAnimation( (int)anim, false );
		ApplyImpulse( Parameters.IdleImpulse );
		return (int)anim;
	}

	/// <summary>
	/// Same pattern as the winner poses, with 710 as the default.
	/// </summary>
	public int TimeOverLoser( int? anim = null )
	{
		anim = anim ?? 710;
		PlayAnimation( (int)anim, false );
		ApplyImpulse( Parameters.IdleImpulse );
		return (int)anim;
	}

	/// <summary>
	/// Sends any animation above id 2 back to 1. Ids 1 and 2 (and lower) are left running.
	/// </summary>
	public void Opening_WaitForTheHud()
	{
		if( CurrentAnimationId > 2 )
		{
			PlayAnimation( 1, false );
		}
	}

	/// <summary>
	/// Draws this fighter in front and the opponent behind. Attack and ChangeCurrentAttack call it
	/// on every attack start.
	/// </summary>
	protected void BringForward()
	{
		SetLayer( TGameLayer.Front );
		Opponent.SetLayer( TGameLayer.Back );
	}
	#endregion

	#region auxiliares de controle

	/// <summary>
	/// A parameter with ClearAll set, sent through this class's ApplyImpulse so it takes the same
	/// path as every other impulse.
	/// </summary>
	protected void ClearImpulse()
	{
		var impulse = new TImpulseParameter();
		impulse.ClearAll = true;
		ApplyImpulse( impulse );
	}

	/// <summary>
	/// Uses the fighter's own facing as the direction reference.
	/// </summary>
	protected void ApplyImpulse( TImpulseParameter parameters )
	{
		ApplyImpulse( parameters, CurrentState.IsFacingLeft );
	}

	/// <summary>
	/// The direction reference is whether this fighter stands left of the opponent, for example
	/// true at x 100 against an opponent at 200. While the opponent is airborne, the fighter's own
	/// facing is used instead.
	/// </summary>
	protected void ApplyDamageImpulse( TImpulseParameter parameters )
	{
		var left = CurrentState.Position.x < Opponent.CurrentState.Position.x;
		if( Opponent.IsOnTheAir() )
		{
			left = CurrentState.IsFacingLeft;
		}
		ApplyImpulse( parameters, left );
	}

	/// <summary>
	/// After the base movement change, the parameter's sparks and sounds are created. Any impulse
	/// applied in this class, even IdleImpulse from Stop, gives off whatever the parameter lists.
	/// </summary>
	protected override void ApplyImpulse( TImpulseParameter parameters, bool leftReference )
	{
		base.ApplyImpulse( parameters, leftReference );

		TSparks.CreateSpark( this, parameters.Sparks );
		TSounds.CreateSounds( this, parameters.Sounds );
	}
	#endregion

	#region pause

	/// <summary>
	/// Each Pause call steps the attack frame back by one. A pause that arrives after this frame's
	/// PreControllerUpdate tick therefore leaves the attack on the frame it had before that tick.
	/// </summary>
	public override void Pause( int duration, TShakeParameters shake = null, bool isSuperOrKO = false )
	{
		base.Pause( duration, shake, isSuperOrKO );
		CurrentState.AttackState?.OnPause();
	}

	/// <summary>
	/// Applies the attack node's side effects in a fixed order. Null means there is nothing to do.
	/// If both Flip and FlipAndFlipSpeed are set, the two toggles cancel out and only the speed is
	/// negated.
	/// </summary>
	protected void ApplySideEffects( TAttackSideEffects sideEffects )
	{
		if( sideEffects == null )
		{
			return;
		}

		if( sideEffects.Flip )
		{
			FlipImmediately( "O ataque flipa o player como efeito colateral" );
		}

		if( sideEffects.FlipAndFlipSpeed )
		{
			FlipImmediately( "O ataque flipa o player como efeito colateral" );
			CurrentState.SpeedX = -CurrentState.SpeedX;
		}

		if( sideEffects.ForceFloor )
		{
			CurrentState.Position = new Vector2( CurrentState.Position.x, TScene.Floor );
		}

		if( sideEffects.AutoCorrect )
		{
			FlipTowardsTheOpponent( forced: true, "O ataque flipa o player pro oponente como efeito colateral" );
		}

		// The forced turn returns early when the fighter already faces the opponent, so speed is
		// negated only when facing really changed.
		if( sideEffects.AutoCorrectAndFlipSpeed )
		{
			var prevFacing = CurrentState.IsFacingLeft;
			FlipTowardsTheOpponent( forced: true, "O ataque flipa o player pro oponente como efeito colateral" );

			if( CurrentState.IsFacingLeft != prevFacing )
			{
				CurrentState.SpeedX = -CurrentState.SpeedX;
			}
		}

		if( sideEffects.ResetSpeed )
		{
			ClearSpeed();
		}

		if( sideEffects.ResetForces )
		{
			ClearForces();
		}

		// ResetMovement applies IdleImpulse rather than clearing speed and forces like the two
		// flags above.
		if( sideEffects.ResetMovement )
		{
			ApplyImpulse( Parameters.IdleImpulse );
		}
	}

	/// <summary>
	/// Shifts both fighters by the same vector so the pair's horizontal span sits at least xMargin
	/// inside the walls and the lower fighter at least yMargin above the floor. The left wall is
	/// checked first, and y is only ever pushed up. Example: LeftWall -500, xMargin 50, leftmost x
	/// -480, so both move +30. Nothing moves while either fighter is attached.
	/// </summary>
	protected void MoveToSafezone( int xMargin, int yMargin )
	{
		var myMinX = Mathf.Min( CurrentState.Position.x, Opponent.CurrentState.Position.x );
		var myMaxX = Mathf.Max( CurrentState.Position.x, Opponent.CurrentState.Position.x );
		var myMinY = Mathf.Min( CurrentState.Position.y, Opponent.CurrentState.Position.y );

		var maxDisplacementLeft = TScene.LeftWall + xMargin;
		var maxDisplacementRight = TScene.RightWall - xMargin;
		var maxDisplacementBottom = TScene.Floor + yMargin;

		var displacementX = 0f;

		if( myMinX < maxDisplacementLeft )
		{
			displacementX = maxDisplacementLeft - myMinX;
		}
		else if( myMaxX > maxDisplacementRight )
		{
			displacementX = maxDisplacementRight - myMaxX;
		}

		var displacementY = 0f;
		if( myMinY < maxDisplacementBottom )
		{
			displacementY = maxDisplacementBottom - myMinY;
		}

		if( !IsAttached && !Opponent.IsAttached )
		{
			CurrentState.Position += new Vector2( displacementX, displacementY );
			Opponent.CurrentState.Position += new Vector2( displacementX, displacementY );
		}
	}

	/// <summary>
	/// Moves this fighter so its single grapple anchor lands on the opponent's anchor, while the
	/// opponent stays put. The fighter this is called on is the one that moves. Both animations
	/// must carry exactly one anchor, as the asserts check.
	/// </summary>
	protected void LinkGrappleAnchors()
	{
		TGlobalExtensions.Assert( this, IsAttacking || IsTakingDamage, "Tentando acoplar os personagens sem estar em agarrão" );
		TGlobalExtensions.Assert( this, Opponent.IsAttacking || Opponent.IsTakingDamage, "Tentando acoplar os personagens sem estar em agarrão" );

		TGlobalExtensions.Assert( this, CurrentAnchors.Count() == 1,
			$"Não há âncoras de agarrão na animação atual do master. {CurrentAnimationId}-{CurrentState.CurrentFrame}" );

		TGlobalExtensions.Assert( this, Opponent.CurrentAnchors.Count() == 1,
			$"Não há âncoras de agarrão na animação atual do master. {Opponent.CurrentAnimationId}-{Opponent.CurrentState.CurrentFrame}" );

		var oppAnchorCoords = Opponent.CurrentAnchors.First().ToWorldCoordinates( Opponent );
		var myAnchorCoords = CurrentAnchors.First().ToWorldCoordinates( this );

		CurrentState.Position += oppAnchorCoords - myAnchorCoords;

		// If SafePosition pulls this fighter inward on its outer side, both fighters shift by that
		// amount so the anchors stay together. Example: leftmost at x -520 with a safe x of -500
		// gives me - safe = -20, so both x rise by 20.
		if( IsTheLeftmostPlayer )
		{
			if( SafePosition().x > CurrentState.Position.x )
			{
				var me = CurrentState.Position.x;
				var safe = SafePosition().x;
				CurrentState.Position.x -= me - safe;
				Opponent.CurrentState.Position.x -= me - safe;
			}
		}
		else
		{
			if( SafePosition().x < CurrentState.Position.x )
			{
				var me = CurrentState.Position.x;
				var safe = SafePosition().x;
				CurrentState.Position.x -= me - safe;
				Opponent.CurrentState.Position.x -= me - safe;
			}
		}

		// The position was set directly, so any speed left over would carry the pair apart on the
		// next movement update.
		ClearSpeed();
	}

	/// <summary>
	/// Returns to Idle. A guard at exactly 0 is refilled and its broken flag cleared. An
	/// anticipation animation plays with 1, otherwise any animation above id 2 drops back to 1.
	/// IdleImpulse stops the movement.
	/// </summary>
	public void Stop( int anticipationAnimation = -1 )
	{
		if( CurrentState.Guard == 0 )
		{
			Debug.Log( "STOP CHAMADO" );
			ResetGuard();
		}

		if( anticipationAnimation != -1 )
		{
			PlayAnimation( anticipationAnimation, 1 );
		}
		else if( CurrentAnimationId > 2 )
		{
			PlayAnimation( 1, false );
		}

		CurrentState.State = TPlayerState.Idle;
		ApplyImpulse( Parameters.IdleImpulse );
	}

	/// <summary>
	/// Plays 1 whatever is current, unlike Stop, which leaves ids 1 and 2 alone.
	/// </summary>
	public void Idle()
	{
		PlayAnimation( 1, false );
		CurrentState.State = TPlayerState.Idle;
		ApplyImpulse( Parameters.IdleImpulse );
	}

	/// <summary>
	/// Starts walking, or with forced set re-aims a walk already in progress after a side switch
	/// (WalkingUpdate). The fighter is turned to the opponent first, so IsForward is judged against
	/// the new facing. Example: after turning to face left, left pressed gives forward walk 13 with
	/// WalkForwardImpulse, and right gives 14 with WalkBackwardImpulse.
	/// </summary>
	public void Walk( bool left, bool forced = false )
	{
		if( forced )
		{
			TGlobalExtensions.Assert( this, IsWalking, "Tentando forçar a troca de lado do Walk sem estar andando" );
		}
		else
		{
			TGlobalExtensions.Assert( this, !CanDash( left ), "Incosistência: o dash está como permitido durante um estado de move" );
			TGlobalExtensions.Assert( this, !IsWalking, "Tentando andar já andando" );
		}

		FlipTowardsTheOpponent( forced: true, "Flipa-se imediatamente " + ( forced ? "durante" : "ao começar" ) + " o walk" );

		if( IsForward( left ) )
		{
			if( forced )
			{
				PlayAnimation( 13, false );
			}
			else
			{
				PlayAnimation( 13, 13 );
			}

			ApplyImpulse( Parameters.WalkForwardImpulse, left );
		}
		else
		{
			if( forced )
			{
				PlayAnimation( 14, false );
			}
			else
			{
				PlayAnimation( 14, 14 );
			}

			ApplyImpulse( Parameters.WalkBackwardImpulse, left );
		}
		CurrentState.State = TPlayerState.Walking;
	}

	/// <summary>
	/// Either way the fighter goes back to Idle with 1 as the anticipation animation.
	/// </summary>
	public void EndWalk()
	{
		TGlobalExtensions.Assert( this, IsWalking, $"'StopWalking' foi chamdo sem que o personagem esteja andando. {CurrentState.State}" );

		if( IsForward( CurrentState.SpeedX < 0 ) )
		{
			Stop( 1 );
		}
		else
		{
			Stop( 1 );
		}
	}

	/// <summary>
	/// Starts the dash wind-up (22 forward, 23 backward) after a forced turn. The type is set to
	/// Weak for now, and Dash settles the real type.
	/// </summary>
	public void PreDash( bool left )
	{
		TGlobalExtensions.Assert( this, CanDash( left ) || IsAttacking, "Tentando realizar um Dash sem a permissão para isso" );

		FlipTowardsTheOpponent( forced: true, "Deve-se flipar imediatamente antes do dash" );

		if( IsForward( left ) )
		{
			PlayAnimation( 22, false );
		}
		else
		{
			PlayAnimation( 23, false );
		}
		// The +1 makes HasDashEnded (counter == 0) come true right after the animation's length of
		// unpaused frames. Duration 8 sets 9, which reaches 0 after nine PreControllerUpdate
		// ticks.
		CurrentState.dashDurationCounter = CurrentState.CurrentAnimation.Duration + 1;
		CurrentState.State = TPlayerState.Dashing;
		CurrentState.CurrentDashType = TDashType.Weak;

		// Movement is cleared so the wind-up does not keep the earlier speed.
		ClearMovement(); // reduz o tranco
	}

	/// <summary>
	/// Continues a dash begun by PreDash, choosing animation, type and impulse from the direction
	/// relative to facing. A forward dash becomes Running with RunImpulse. A backward strong dash
	/// becomes Strong with DashStrongBackwardImpulse.
	/// </summary>
	public void Dash( bool left, bool strong = false )
	{
		strong = true;
		TGlobalExtensions.Assert( this, IsDashing, "Tentando continuar a lógica do dash sem estar em um dash" );
		TGlobalExtensions.Assert( this, CurrentState.CurrentDashType != TDashType.None, "Tentando realizar o dash sem uma direção definida" );

		if( IsForward( left ) )
		{
			if( strong )
			{
				PlayAnimation( 20, false );
				CurrentState.CurrentDashType = TDashType.Running;
				ApplyImpulse( Parameters.RunImpulse, left );
			}
			else
			{
				PlayAnimation( 20, false );
				CurrentState.CurrentDashType = TDashType.Weak;
				ApplyImpulse( Parameters.DashWeakForwardImpulse, left );
			}
		}
		else
		{
			if( strong )
			{
				PlayAnimation( Assets.Scripts.Game.Animations.backDashStrong, false );
				CurrentState.CurrentDashType = TDashType.Strong;
				ApplyImpulse( Parameters.DashStrongBackwardImpulse, left );
			}
			else
			{
				PlayAnimation( Assets.Scripts.Game.Animations.backDashWeak, false );
				CurrentState.CurrentDashType = TDashType.Weak;
				ApplyImpulse( Parameters.DashWeakBackwardImpulse, left );
			}
		}

		// A Running dash keeps the old counter, which goes on down to -1, and ConsistencyCheck
		// skips its dash checks while running. Other dash types restart the counter at the new
		// animation's length, with no +1, so a 12-frame back dash ends after 12 ticks.
		if( CurrentState.CurrentDashType != TDashType.Running )
		{
			CurrentState.dashDurationCounter = CurrentState.CurrentAnimation.Duration;
		}
	}

	/// <summary>
	/// Ends a Weak or Strong dash. Running goes through EndRun. The dash state is cleared before
	/// Stop so that, once the fighter is Idle, ConsistencyCheck finds the type None and the counter
	/// -1.
	/// </summary>
	public void EndDash( bool left )
	{
		TGlobalExtensions.Assert( this, IsDashing, "Tentando finalizar o Dash sem estar em um dash" );
		TGlobalExtensions.Assert( this, HasDashEnded, "Tentando finalizar o Dash sem ele ter acabado" );
		TGlobalExtensions.Assert( this, CurrentState.CurrentDashType == TDashType.Weak || CurrentState.CurrentDashType == TDashType.Strong,
			$"Tentando finalizar um dash sem estar em um estado de dash válido: {CurrentState.CurrentDashType}" );

		ClearNeutralState();
		Stop();
	}

	/// <summary>
	/// Stops a run by playing 22 with IdleImpulse. ClearDashState is put off until that animation
	/// finishes, so the Running type lasts through the slowdown.
	/// </summary>
	public void EndRun( bool left )
	{
		TGlobalExtensions.Assert( this, IsRunning, $"Tentando finalizar a corrida sem estar em um estado de corrida: {CurrentState.State}" );

		ClearIntents();
		PlayAnimation( 22, false );
		ApplyImpulse( Parameters.IdleImpulse );
		SetPostCurrentAnimationAction( ClearDashState );
	}

	/// <summary>
	/// Starts a jump wind-up after a forced turn. Callers must pass Weak. If the impulse window is
	/// open, type is raised one step, and animation 16 replaces 15 when that step gives Inpulse.
	/// type is a value parameter, so Jump later decides the strength again.
	/// </summary>
	public void PreJump( TJumpType type, TJumpDirection dir )
	{
		TGlobalExtensions.Assert( this, CanJump, "Tentando pular sem estar no chão" );
		TGlobalExtensions.Assert( this, !IsJumping, "Tentando começar um Jump já estando em um Jump" );
		TGlobalExtensions.Assert( this, type == TJumpType.Weak, "Tentando forçar um pulo forte/impulso antes da hora.  Este método e o Jump que definem a força do pulo." );

		FlipTowardsTheOpponent( forced: true, "Antes de pular, deve-se flipar imediatamente" );

		var preJumpAnimation = 15;
		if( CanInpulseJump )
		{
			type++;
			if( type == TJumpType.Inpulse )
			{
				preJumpAnimation++;
			}
		}

		PlayAnimation( preJumpAnimation, false );
		if( CanInpulseJump )
		{
			// Lengthens the open impulse window by the wind-up's duration plus one frame, so the
			// wind-up does not run it out.
			CurrentState.canInpulseJumpCounter += CurrentState.CurrentAnimation.Duration + 1;
		}

		CurrentState.State = TPlayerState.PreJump;
	}

	/// <summary>
	/// Performs the jump after PreJump, picking animation and impulse from the direction relative
	/// to facing. Only intents are cleared, so the dash type lasts into the jump, and
	/// ConsistencyCheck does not require it cleared while jumping. ResumeJump and EndJump clear it.
	/// </summary>
	public void Jump( TJumpType type, TJumpDirection dir )
	{
		TGlobalExtensions.Assert( this, CanJump, "Tentando pular sem estar no chão" );
		TGlobalExtensions.Assert( this, IsPreJumping, "Tentando pular sem realizar o PreJump anteriormente" );
		TGlobalExtensions.Assert( this, type != TJumpType.Inpulse, "Tentando forçar um pulo com impulso antes da hora. Este método que decide por dar ou não o impulso" );

		// A dash counts only if some dash type is active and the jump goes the same way as the
		// last dash intent. Example: a Running dash with canDashLeft false and dir Right counts.
		bool dash = CurrentState.CurrentDashType != TDashType.None &&
		            ( ( CurrentState.canDashLeft && dir == TJumpDirection.Left ) ||
		              ( !CurrentState.canDashLeft && dir == TJumpDirection.Right ) );

		var animation = 0;
		var prevAnimation = 0;

		if( dir == TJumpDirection.None )
		{
			animation = 16;
			prevAnimation = 16;
		}
		else
		if( IsForward( dir == TJumpDirection.Left ) )
		{
			animation = 17;
			prevAnimation = 17;
		}
		else
		{
			animation = 18;
			prevAnimation = 18;
		}

		PlayAnimation( animation, prevAnimation );

		var dashForward = Parameters.JumpForwardDashingWeakImpulse;
		var jumpForward = Parameters.JumpForwardWeakImpulse;
		var jumpVertical = Parameters.JumpWeakImpulse;
		var jumpBackward = Parameters.JumpBackwardWeakImpulse;
		var dashBackward = Parameters.JumpBackwardDashingWeakImpulse;

		// A neutral jump uses the weak vertical impulse. A forward or backward jump uses the
		// dashing variant when the check above passed. Example: facing right, dir Right, so
		// IsForward(false) is true, giving 17 and JumpForwardDashingWeakImpulse after a rightward
		// dash.
		if( dir == TJumpDirection.None )
		{
			ApplyImpulse( jumpVertical, CurrentState.IsFacingLeft );
		}
		else if( IsForward( dir == TJumpDirection.Left ) )
		{
			ApplyImpulse( dash ? dashForward : jumpForward );
		}
		else
		{
			ApplyImpulse( dash ? dashBackward : jumpBackward );
		}

		CurrentState.State = TPlayerState.Jumping;

		ClearIntents();
	}

	/// <summary>
	/// Wind-up for a wall jump: it needs wall contact, a sideways direction and Weak type. The
	/// recovery variant requires TakingDamage and the normal one requires Jumping or PreJump. The
	/// fighter turns away from the wall, plays 85, gets a longer impulse window as in PreJump, and
	/// its movement is cleared.
	/// </summary>
	public void PreWallJump( TJumpType type, TJumpDirection dir, bool isRecoveringAtTheWall = false )
	{
		TGlobalExtensions.Assert( this, IsOnTheWall(), "Tentando WallJump sem estar numa parede" );
		TGlobalExtensions.Assert( this, dir != TJumpDirection.None, "Tentando realizar um WallJump para cima" );
		TGlobalExtensions.Assert( this, type == TJumpType.Weak,
			"Tentando forçar um WallJump forte/impulso antes da hora. Este método e o Jump que definem a força do pulo." );

		if( isRecoveringAtTheWall )
		{
			TGlobalExtensions.Assert( this, IsTakingDamage,
				$"Tentando realizar um WallJump de recuperação sem estar tomando dano: {CurrentState.State}" );
		}
		else
		{
			TGlobalExtensions.Assert( this, IsJumping || IsPreJumping, $"Tentando realizar um WallJump sem estar em um Jump: {CurrentState.State}" );
		}

		FlipTowardsTheWall( "O WallJump é auto-corrigido em relação à parede" );
		PlayAnimation( 85, false );

		if( CanInpulseJump )
		{
			CurrentState.canInpulseJumpCounter += CurrentState.CurrentAnimation.Duration + 1;
		}

		CurrentState.State = TPlayerState.PreJump;

		ClearMovement(); // reduz o tranco
	}

	/// <summary>
	/// Launches the wall jump. An open impulse window raises type by one step. The animation id is
	/// 64 plus the enum's integer value, so it follows TJumpType's numbering. The recovery flag
	/// outranks type when the impulse is chosen.
	/// </summary>
	public void WallJump( TJumpType type, TJumpDirection dir, bool isRecoveringAtTheWall )
	{
		TGlobalExtensions.Assert( this, IsOnTheWall(), "Tentando realizar o WallJump sem estar na parede" );
		TGlobalExtensions.Assert( this, dir != TJumpDirection.None, "Tentando realizar um WallJump para cima" );
		TGlobalExtensions.Assert( this, IsPreJumping || IsTakingDamage, "Tentando realizar um WallJump sem executar o PreWallJump anteriormente ou estar num estado de dano" );
		TGlobalExtensions.Assert( this, type != TJumpType.Inpulse, "Tentando forçar um WallJump com impulso. Este método que decide por dar ou não o impulso" );

		if( CanInpulseJump )
		{
			type++;
		}

		int animation = 64 + (int)type;
		int prevAnimation = 87;

		PlayAnimation( animation, prevAnimation );

		if( isRecoveringAtTheWall )
		{
			ApplyImpulse( Parameters.WallRecoveryImpulse );
		}
		else
		if( type == TJumpType.Weak )
		{
			ApplyImpulse( Parameters.WallJumpWeakImpulse );
		}
		else
		if( type == TJumpType.Strong )
		{
			ApplyImpulse( Parameters.WallJumpStrongImpulse );
		}
		else
		{
			ApplyImpulse( Parameters.WallJumpImpulseImpulse );
		}

		CurrentState.State = TPlayerState.Jumping;

		ClearIntents();
	}

	/// <summary>
	/// Brings an airborne fighter back to Jumping after an attack, a hit or a block. LandingImpulse
	/// is applied only while still rising (SpeedY &gt; 0), and intents and dash state are cleared.
	/// </summary>
	public void ResumeJump( int anticipationAnimation = -1 )
	{
		TGlobalExtensions.Assert( this, IsOnTheAir(), "Tentando retomar o estado de pulo sem estar no ar" );
		TGlobalExtensions.Assert( this, IsAttacking || IsTakingDamage || IsBlocking, $"Tentando retornar de um pulo de um estado inválido: ${CurrentState.State}" );

		int animation;
		if( Math.Abs( CurrentState.SpeedX ) < 0.1f )
		{
			animation = 24;
		}
		else if( IsForward( CurrentState.SpeedX < 0f ) )
		{
			animation = 24;
		}
		else
		{
			animation = 24;
		}

		if( CurrentState.SpeedY > 0f )
		{
			ApplyImpulse( Parameters.LandingImpulse );
		}

		if( anticipationAnimation != -1 )
		{
			PlayAnimation( anticipationAnimation, animation );
		}
		else
		{
			PlayAnimation( animation, false );
		}

		CurrentState.State = TPlayerState.Jumping;

		ClearIntents();
		ClearDashState();
	}

	/// <summary>
	/// Handles landing. After ResetPlayer has set Reseted, one call skips all landing work, and the
	/// flag is cleared either way. Otherwise the impulse and recover windows and the dash state are
	/// cleared, Stop(19) runs, and a landing impulse is chosen by horizontal speed.
	/// </summary>
	public void EndJump()
	{
		TGlobalExtensions.Assert( this, IsOnTheGround(), "Tentando finalizar o pulo sem estar no chão" );
		if( !CurrentState.Reseted )
		{
			CurrentState.canInpulseJumpCounter = -1;
			CurrentState.canRecoverCounter = -1;
			ClearDashState();

			// |SpeedX| under 0.1 uses the neutral landing. Otherwise SpeedX < 0 (moving left)
			// counts as forward when facing left. Example: facing left with SpeedX -3 uses
			// LandingForwardImpulse. Each impulse is applied after Stop's IdleImpulse, so it wins
			// over it.
			if( Math.Abs( CurrentState.SpeedX ) < 0.1f )
			{
				Stop( 19 );
				ApplyImpulse( Parameters.LandingImpulse );
			}
			else if( IsForward( CurrentState.SpeedX < 0f ) )
			{
				Stop( 19 );
				ApplyImpulse( Parameters.LandingForwardImpulse );
			}
			else
			{
				Stop( 19 );
				ApplyImpulse( Parameters.LandingBackwardImpulse );
			}

			// y is snapped onto TScene.Floor so the landing frame does not leave the fighter
			// slightly in the air or below the floor.
			CurrentState.Position = new Vector2( CurrentState.Position.x, TScene.Floor );

			FlipTowardsTheOpponent( forced: true, "Após o pouso, o flip é imediato" );
		}

		CurrentState.Reseted = false;
	}

	/// <summary>
	/// Plays 25 with 26. Both ids are in GroundAttackAnimationPermissions, and EnforceConsistency
	/// drops any DamageState while either plays.
	/// </summary>
	public void Idle2()
	{
		PlayAnimation( 25, 26 );
	}

	/// <summary>
	/// Ducks from idle, walk, block, attack or damage on the ground. The animation starts first and
	/// the forced turn follows, the dash window is closed, and IdleImpulse stops movement.
	/// </summary>
	public void Duck( int anticipationAnimation = -1 )
	{
		TGlobalExtensions.Assert( this, IsOnTheGround(), "Tentando abaixar sem estar no chão" );
		TGlobalExtensions.Assert( this, IsIdle || IsWalking || IsBlocking || IsAttacking || IsTakingDamage,
			$"Tentando abaixar fora de um estado válido: {CurrentState.State}" );

		if( anticipationAnimation != -1 )
		{
			PlayAnimation( anticipationAnimation, 4 );
		}
		else
		{
			PlayAnimation( 4, false );
		}

		FlipTowardsTheOpponent( forced: true, "Antes de abaixar, deve-se flipar imediatamente" );

		CurrentState.State = TPlayerState.Ducking;
		CurrentState.canDashCounter = -1;

		ApplyImpulse( Parameters.IdleImpulse );
	}

	/// <summary>
	/// Stands up through Stop with 5 as the anticipation animation.
	/// </summary>
	public void EndDuck()
	{
		TGlobalExtensions.Assert( this, IsDucking, $"Tentando sair do estado abaixado sem estar abaixado: {CurrentState.State}" );

		Stop( 5 );
	}

	/// <summary>
	/// Pins y to the current stage floor taken from the HUD singleton, not TScene.Floor, and plays
	/// 116. KnockedOut still counts as IsTakingDamage.
	/// </summary>
	public void Knockout()
	{
		TGlobalExtensions.Assert( this, IsTakingDamage, "Tentando deitar no chão sem estar tomando dano" );
		CurrentState.Position = new Vector2( CurrentState.Position.x, TSingleton<BraveryHUD>.Instance.CurrentStage.floor );
		PlayAnimation( 116, true );
		CurrentState.State = TPlayerState.KnockedOut;
	}

	/// <summary>
	/// Plays the get-up 117 and clears ExtraFlip only when it finishes. The state is not changed
	/// here, and EnforceConsistency drops DamageState while 117 plays.
	/// </summary>
	public void EndKnockout()
	{
		TGlobalExtensions.Assert( this, IsKnockedOut || IsTakingDamage, "Tentando levantar sem estar deitado" );
		CurrentState.Position = new Vector2( CurrentState.Position.x, TSingleton<BraveryHUD>.Instance.CurrentStage.floor );
		PlayAnimation( 117, false );
		SetPostCurrentAnimationAction( () => ClearAdditionalFlip( "Animação de Levanta Corrige (987)" ) );
	}

	/// <summary>
	/// Requires the locked-resources condition that RemoveHealth sets on a killing blow, then
	/// clears intents, dash and movement.
	/// </summary>
	public void CriticalState()
	{
		TGlobalExtensions.Assert( this, IsUncouncious, "Tentando entrar em estado crítico sem ter zerado a vida" );
		ClearAll();
		CurrentState.State = TPlayerState.CriticalState;
	}

	/// <summary>
	/// Enters the dizzy pose once the dizzy bar is at 0 or below. 118 is started only if not
	/// already playing. IgnoreHit is cleared, so TakeDamage_BeginGroundStanding takes its 118
	/// branch, which refills the bar.
	/// </summary>
	public void DizzyState()
	{
		TGlobalExtensions.Assert( this, IsDizzy, "Tentando entrar em estado tonto sem ter zerado a barra de Dizzy" );

		if( CurrentAnimationId != 118 )
		{
			PlayAnimation( 118, false );
		}
		if( !IsFacingTheOpponent )
		{
			FlipImmediately( "Tonteou" );
		}
		CurrentState.IgnoreHit = false;
		ClearAll();
		CurrentState.State = TPlayerState.Dizzy;
	}
	#endregion

	#region ataque
	/// <summary>
	/// Starts an attack if its costs can be paid, and returns false otherwise. A negative Power or
	/// Elemental value is a cost and a positive one a gain. isCanceled is read from the shared
	/// parameters object and reset there, so a flag set by the caller works for one call only.
	/// cancel records whether an attack was already running. It becomes the new state's
	/// HasCanceled.
	/// </summary>
	public virtual bool Attack( TAttackParameters attack )
	{
		if( TTime.CurrentFrame == lastAttackCallTimestamp ) // Checa se este é o primeiro ataque do frame
		{
			return false;
		}

		var cancel = CurrentState.AttackState != null;
		var isCanceled = attack.isCanceled;
		attack.isCanceled = false;
		lastAttackCallTimestamp = TTime.CurrentFrame;

		// The elemental cost (and the UseElemental health rule) is checked before the power cost
		// is paid, so an attack refused for either takes no power.
		if( attack.Elemental != 0 && ( !HasEnoughElemental( isCanceled ? attack.CancelationElemental : attack.Elemental ) || ( attack.UseElemental && Owner.CurrentState.Health > 600 ) ) )
		{
			return false;
		}

		if( attack.Power != 0 )
		{
			// HasEnoughPower passes any non-negative cost. Example: a cost of -1500 with 1000
			// power is refused.
			if( ( !isCanceled && HasEnoughPower( attack.Power ) ) || ( isCanceled && HasEnoughPower( attack.CancelationPower ) ) )
			{
				if( isCanceled )
				{
					if( attack.CancelationPower == -1500 ) //-100% power bar = super
					{
						// A full-bar cancel adds 20 to both fighters' juggle and shows the
						// super-cancel alert. Other cancels show the other alert.
						CurrentState.Juggle += 20;
						Opponent.CurrentState.Juggle += 20;
						TSingleton<BraveryHUD>.Instance.DisplayAlert( IsLocal ? 0 : 1, BraveryHUD.AlertType.SCancel );
					}
					else
					{
						TSingleton<BraveryHUD>.Instance.DisplayAlert( IsLocal ? 0 : 1, BraveryHUD.AlertType.ECancel );
					}
					AlterPower( attack.CancelationPower );
				}
				else
				{
					AlterPower( attack.Power );
				}

				// Reads the attack being canceled, since the new AttackState is only assigned
				// further down.
				if( isCanceled && !CurrentState.AttackState.CurrentAttack.IsNormalOrGrapple )
				{
					TEffects.CreateEffect( this, GameParameters.SpellCancelFlash );
				}
			}
			else
			{
				return false;
			}
		}

		if( attack.Elemental != 0 )
		{
			if( ( !isCanceled && HasEnoughElemental( attack.Elemental ) ) || ( isCanceled && HasEnoughElemental( attack.CancelationElemental ) ) )
			{
				if( attack.UseElemental && Owner.CurrentState.Health > 600 )
				{
					return false;
				}

				if( isCanceled )
				{
					// CurrentCancelationCost is read before the new state replaces the old one, so
					// it reflects the attack being canceled. Example: a cost of -300 with a
					// multiplier of 1.5 takes 450.
					AlterElemental( attack.CancelationElemental, CurrentCancelationCost );
				}
				else
				{
					AlterElemental( attack.Elemental, CurrentCancelationCost );
				}

				// Once IsElementalUsed is set, AlterElemental refuses every later change, so the
				// gauge stays frozen. The payment just above went through because the flag was
				// still clear.
				if( attack.UseElemental )
				{
					CurrentState.IsElementalUsed = true;
				}
			}
			else
			{
				return false;
			}
		}


		// From here on IsAttacking still shows the previous state, which is set to Attacking only
		// further down. The combo animation is used only when chaining from an attack already
		// running. Ground attacks turn the fighter toward the opponent first, and air attacks keep
		// their facing.
		CurrentState.AttackState = new TPlayerAttackingState( attack, cancel );
		if( !IsOnTheAir() )
		{
			FlipTowardsTheOpponent( true, "Antes de ataques, deve-se virar para o oponente" );
		}

		if( CurrentState.AttackState.CurrentNode.KeepCurrentAnimation is false )
		{
			if( IsAttacking && CurrentState.AttackState.CurrentNode.AnimationInCombo != -1 )
			{
				PlayAnimation( CurrentState.AttackState.CurrentNode.AnimationInCombo, false );
			}
			else
			{
				PlayAnimation( CurrentState.AttackState.CurrentNode.Animation, false );
			}
		}

		// SetAttackingParameters runs after the new state exists because it reads HasCanceled.
		ClearNeutralState();
		BringForward();
		SetAttackingParameters( attack );
		CurrentState.State = TPlayerState.Attacking;

		// The startup pause freezes the opponent and every living spark, but not the attacker.
		if( attack.StartupPauseDuration > 0 )
		{
			Opponent.Pause( attack.StartupPauseDuration );
			foreach( var spark in TSingleton<TSparks>.Instance.LivingSparks )
			{
				spark.Pause( attack.StartupPauseDuration, isSuperOrKO: true );
			}
		}

		return true;
	}

	/// <summary>
	/// Swaps in another attack with no frame guard, no costs and no turn, and always marks it as a
	/// cancel. Called from Attack_Advance, IsAttacking is already true, so AnimationInCombo is used
	/// when the node has one.
	/// </summary>
	public virtual void ChangeCurrentAttack( TAttackParameters attack )
	{
		CurrentState.AttackState = new TPlayerAttackingState( attack, true );
		if( CurrentState.AttackState.CurrentNode.KeepCurrentAnimation is false )
		{
			if( IsAttacking && CurrentState.AttackState.CurrentNode.AnimationInCombo != -1 )
			{
				PlayAnimation( CurrentState.AttackState.CurrentNode.AnimationInCombo, false );
			}
			else
			{
				PlayAnimation( CurrentState.AttackState.CurrentNode.Animation, false );
			}
		}

		ClearNeutralState();
		BringForward();
		SetAttackingParameters( attack );
		CurrentState.State = TPlayerState.Attacking;

		if( attack.StartupPauseDuration > 0 )
		{
			Opponent.Pause( attack.StartupPauseDuration );
			foreach( var spark in TSingleton<TSparks>.Instance.LivingSparks )
			{
				spark.Pause( attack.StartupPauseDuration, isSuperOrKO: true );
			}
		}
	}

	/// <summary>
	/// Asks the transition whether it is open at the attack's current frame, given whether a hit
	/// has been confirmed.
	/// </summary>
	public bool IsTransitionPossible( TAttackTransition transition )
	{
		TGlobalExtensions.Assert( this, IsAttacking, "Tentando continuar um ataque sem estar atacando" );
		return transition.IsEnabled( CurrentState.AttackState.CurrentFrame, CurrentState.AttackState.HitConfirmed );
	}

	/// <summary>
	/// Follows a transition. The special goto "ChangeCurrentAttack" switches to the attack named by
	/// transition.Attack, along with its own animation and impulse. Any other goto moves to that
	/// node in the current attack. The transition's power and elemental changes are applied with no
	/// affordability check and clamp at 0, so 200 power with -500 ends at 0.
	/// </summary>
	public void Attack_Advance( TAttackTransition transition )
	{
		TGlobalExtensions.Assert( this, IsAttacking, "Tentando continuar um ataque sem estar atacando" );
		TGlobalExtensions.Assert( this, IsTransitionPossible( transition ), "Tentando avançar para uma transição inativa" );

		if( transition.Goto == "ChangeCurrentAttack" )
		{
			ChangeCurrentAttack( Parameters.AttackParameters[transition.Attack] );
			
			if( transition.TransitionAnimation != -1 )
			{
				PlayAnimation( transition.TransitionAnimation, false );
			}

			if( transition.TransitionImpulse != null )
			{
				ApplyImpulse( transition.TransitionImpulse );
			} 
		}
		else
		{
			CurrentState.AttackState.Advance( transition.Goto );
		}

		AlterPower( transition.Power );
		AlterElemental( transition.Elemental );

		// Then the node's own effects follow in order: its animation unless kept, the power
		// exchange between the fighters, moving the pair into the safe zone, side effects on both,
		// and the attachment animations on the opponent.
		TAttackNode node = CurrentState.AttackState.CurrentNode;
		if( node.KeepCurrentAnimation is false )
		{
			if( IsAttacking && CurrentState.AttackState.CurrentNode.AnimationInCombo != -1 )
			{
				PlayAnimation( CurrentState.AttackState.CurrentNode.AnimationInCombo, false );
			}
			else
			{
				PlayAnimation( CurrentState.AttackState.CurrentNode.Animation, false );
			}
		}

		AlterPower( node.PowerReceived );
		Opponent.AlterPower( node.PowerGiven );
		MoveToSafezone( node.SafeMarginX, node.SafeMarginY );

		ApplySideEffects( node.SideEffects );
		Opponent.ApplySideEffects( node.OpponentSideEffects );

		var attachment = CurrentState.AttackState.CurrentNode.Attachment;
		if( attachment != null )
		{
			Opponent.PlayAnimation( attachment.OpponentAnimations );
		}
	}
	#endregion

	#region auxiliares de ataque

	/// <summary>
	/// Prepares movement for an attack start. On the ground, outside a dash, speed is zeroed, while
	/// a dash keeps its speed. The optional pre-attack impulse depends on air or ground. Gravity of
	/// 360 or less is raised to 3384 for attacks that need it. PreCancelationImpulse applies only
	/// when the new attack is a cancel.
	/// </summary>
	protected void SetAttackingParameters( TAttackParameters attack )
	{
		if( IsOnTheGround() && !IsDashing )
		{
			CurrentState.SpeedX = 0;
			CurrentState.SpeedY = 0;
		}

		if( attack.UsePreAttackImpulse )
		{
			if( IsOnTheAir() )
			{
				ApplyImpulse( Parameters.PreAirAttackImpulse );
			}
			else
			{
				ApplyImpulse( Parameters.PreGroundAttackImpulse );
			}
		}

		if( CurrentState.Gravity <= 360d && attack.RequiresGravity )
		{
			CurrentState.Gravity = 3384f;
		}

		if( CurrentState.AttackState.HasCanceled && attack.PreCancelationImpulse != null )
		{
			ApplyImpulse( attack.PreCancelationImpulse );
		}
	}

	/// <summary>
	/// Runs one timed attack event. Random below 1 is a chance per execution, so 0.25 fires about a
	/// quarter of the time, and 1 or more always fires. The event type picks a single action.
	/// </summary>
	protected void ExecuteAttackEvent( TAttackEvent e )
	{
		bool execute = true;

		if( e.Random < 1f )
		{
			execute = UnityEngine.Random.Range( 0f, 1f ) < e.Random;
		}

		if( execute )
		{
			if( e.Type == TAttackEventType.Print )
			{
				TGlobalExtensions.Log( this, e.Message );
			}
			else if( e.Type == TAttackEventType.Impulse )
			{
				// While either fighter is attached, the same impulse also goes to the other so the
				// grappled pair moves together.
				ApplyImpulse( e.Impulse );
				if( IsAttached || Opponent.IsAttached )
					Opponent.ApplyImpulse( e.Impulse );
			}
			else if( e.Type == TAttackEventType.ClearImpulse )
			{
				ApplyImpulse( new TImpulseParameter { ClearAll = true } );
			}
			else if( e.Type == TAttackEventType.Impulse_P2 )
			{
				Opponent.ApplyImpulse( e.Impulse );
				if( IsAttached || Opponent.IsAttached )
					ApplyImpulse( e.Impulse );
			}
			else if( e.Type == TAttackEventType.LightsOn )
			{
				foreach( var npc in TSingleton<BraveryHUD>.Instance.CurrentStage.npcs )
				{
					npc.SpecialInteract();
				}
				TSingleton<BraveryHUD>.Instance.LightsOn();
			}
			else if( e.Type == TAttackEventType.LightsOff )
			{
				TSingleton<BraveryHUD>.Instance.LightsOff( e.AnimationBound );
			}
			else if( e.Type == TAttackEventType.LightsFadeIn )
			{
				foreach( var npc in TSingleton<BraveryHUD>.Instance.CurrentStage.npcs )
				{
					npc.SpecialInteract();
				}
				TSingleton<BraveryHUD>.Instance.LightFadeIn();
			}
			else if( e.Type == TAttackEventType.Sparks )
			{
				TSparks.CreateSpark( this, e.Sparks, e.SparksOverride );
			}
			else if( e.Type == TAttackEventType.CorrectOpponent )
			{
				Opponent.FlipTowardsTheOpponent(forced: true, "Evento" );
			}
			else if( e.Type == TAttackEventType.Sound )
			{
				TSounds.CreateSounds( this, e.Sounds );
				TSounds.CreateSounds( this, e.SoundsParams );
			}
			else if( e.Type == TAttackEventType.Damage )
			{
				// Damage from an event goes through ApplyDamageAndPower, which asserts that the
				// opponent is taking damage or blocking.
				Opponent.ApplyDamageAndPower( e.Damage );
				TSparks.CreateSpark( this, e.Damage.Sparks );
				TSounds.CreateSounds( this, e.Damage.Sounds );
			}
			else if( e.Type == TAttackEventType.CharacterPause )
			{
				Pause( e.Pause, e.Shake );
			}
			else if( e.Type == TAttackEventType.CharacterPause_P2 )
			{
				Opponent.Pause( e.Pause, e.Shake );
			}
			else if( e.Type == TAttackEventType.CharactersPause )
			{
				Pause( e.Pause, e.Shake );
				Opponent.Pause( e.Pause, e.Shake );
			}
			else if( e.Type == TAttackEventType.AddPosition )
			{
				// X is mirrored by facing, so a positive X moves toward where the fighter faces. Y
				// is applied as is.
				if( CurrentState.IsFacingLeft )
				{
					CurrentState.Position.x -= e.X;
					CurrentState.Position.y += e.Y;
				}
				else
				{
					CurrentState.Position.x += e.X;
					CurrentState.Position.y += e.Y;
				}
			}
			else if( e.Type == TAttackEventType.CameraShake )
			{
				TSingleton<TCamera>.Instance.Shake( this, e.Shake );
			}
			else if( e.Type == TAttackEventType.AddArmor )
			{
				// Armor points have no upper limit here. Removal floors them at 0.
				Owner.CurrentState.ArmorPoints++;
			}
			else if( e.Type == TAttackEventType.RemoveArmor )
			{
				Owner.CurrentState.ArmorPoints--;
				if( Owner.CurrentState.ArmorPoints < 0 )
				{
					Owner.CurrentState.ArmorPoints = 0;
				}
			}
			else if( e.Type == TAttackEventType.Effect )
			{
				TEffects.CreateEffect( this, e.Effect );
			}
		}
	}
	#endregion

	#region auxiliares de dano
	/// <summary>
	/// Predicts a lethal hit using the current damage scaling. Training mode never kills, and an
	/// attack box whose Kill is false never kills. Example: 60 total damage against 50 health
	/// returns true.
	/// </summary>
	public bool WillDieFromThisDamage( THit hit )
	{
		var total = GetTotalHitDamage( hit, Opponent, this );
		if( TSingleton<BraveryHUD>.Instance.trainingMode ) return false;
		if( hit.A.Collider.IsAttackBox() )
		{
			if( !hit.A.Collider.AsAttackBox().Kill || TSingleton<BraveryHUD>.Instance.trainingMode ) return false;
		}
		return total >= CurrentState.Health;
	}

	/// <summary>
	/// Main entry for a damage hit. The state before the hit is saved, then the state becomes
	/// TakingDamage and a DamageState is created only if none exists, so hit count and scaling
	/// build up across a combo. Pause, spark (skipped for counters), damage and the extra-flip
	/// reset follow. The saved state then chooses the knocked, ducking, standing or air starter.
	/// </summary>
	public void TakeDamage( THit hit, bool isCounter )
	{
		TGlobalExtensions.Assert( this, hit.IsDamage, "Tentando levar dano sem ter um hit de dano" );
		TGlobalExtensions.Assert( this, hit.IsTheReceiver, "Tentando levar dano de uma caixa de colisão que não é do inimigo" );
		TGlobalExtensions.Assert( this, hit.A.Collider.IsAttackBox(), "Tentando levar dano de uma caixa que não é de dano" );

		if( hit.A.Collider.AsAttackBox().GetIntensity >= 3 ) // 3, 4 e 5 são hard knockdowns: sempre olham pro inimigo
		{
			FlipTowardsTheOpponent( forced: true, $"O hit '{hit}' tem intensidade 3, 4 ou 5" );
		}

		if( IsBlocking )
		{
			// Creates the guard-miss flash when the hit lands while the fighter is in a blocking
			// state.
			TEffects.CreateEffect( this, GameParameters.GuardMissFlash );
		}


		var prevState = CurrentState.State;
		CurrentState.State = TPlayerState.TakingDamage;
		if( CurrentState.DamageState == null )
		{
			CurrentState.DamageState = new TPlayerDamageState();
		}

		// Overwritten on each hit. ReverseKnockback only works when the latest hit began on the
		// ground.
		CurrentState.DamageState.DamageStartedOnTheGround = IsOnTheGround();
		CurrentState.DamageState.Hits += hit.A.Collider.AsAttackBox().Hits;

		var attack = Opponent.CurrentState.AttackState;
		if( attack != null )
		{
			// Marks the opponent's attack as confirmed when the attack box belongs to a player or
			// to something a player owns.
			if( hit.A.Owner.IsPlayer || hit.A.Owner.Owner.IsPlayer )
			{
				attack.HitConfirmed = true;
			}
		}

		if( hit.Type == THitType.Counter )
		{
			TEffects.CreateEffect( this, GameParameters.CounterHitConfirmFlash );
		}

		ClearNeutralState();
		ClearMovement(); // reduz o tranco

		ApplyPause( hit );
		if( !isCounter )
		{
			ApplySpark( hit );
		}
		ApplyDamageAndGana( hit );

		ClearAdditionalFlip( "Antes de um novo hit, deve-se limpar os flips extras" );

		if( prevState == TPlayerState.KnockedOut )
		{
			TakeDamage_BeginGroundKnocked( hit );
		}
		else if( prevState == TPlayerState.Ducking || IsDucking )
		{
			TakeDamage_BeginGroundDucking( hit );
		}
		else if( IsOnTheGround() && CurrentState.LaunchedIntoAir == false )
		{
			TakeDamage_BeginGroundStanding( hit );
		}
		else
		{
			TakeDamage_BeginAir( hit );
		}

		// && binds tighter than ||: knockback applies when the fighter is neither dizzy nor
		// ignoring hits, or when 108 is playing, or when vertical speed is exactly 0.
		if( !IsDizzy && !CurrentState.IgnoreHit
			 || CurrentAnimationId == 108
			 || CurrentState.SpeedY == 0 )
		{
			ApplyKnockback( hit );
		}

		// Plays the new animation's first frame on this same tick.
		UpdateAnimation();
	}

	/// <summary>
	/// Takes a grapple hit, with no pause, damage or knockback here. The fighter enters
	/// TakingDamage, a DamageState is created only if none exists (its ground flag is set only
	/// then), the opponent's attack is confirmed, and the grapple box's spark and sound are
	/// created.
	/// </summary>
	public void TakeGrapple( THit hit )
	{
		TGlobalExtensions.Assert( this, hit.IsGrapple, "Tentando fazer um agarrão sem um hit de agarrão" );
		TGlobalExtensions.Assert( this, hit.IsTheReceiver, "Tentando levar dano de uma caixa de colisão que não é do inimigo" );
		TGlobalExtensions.Assert( this, hit.A.Collider.IsGrappleBox(), "Tentando levar agarrão de uma caixa que não é de agarrão" );

		CurrentState.AlreadyTakingGrapple = true;
		CurrentState.IgnoreHit = true;

		if( CurrentState.DamageState == null )
		{
			CurrentState.DamageState = new TPlayerDamageState();
			CurrentState.DamageState.DamageStartedOnTheGround = IsOnTheGround();
		}

		CurrentState.State = TPlayerState.TakingDamage;

		ClearAdditionalFlip( "Antes de um novo hit, deve-se limpar os flips extras" );

		if( Opponent.CurrentState.AttackState != null )
		{
			Opponent.CurrentState.AttackState.HitConfirmed = true;
		}
		else
		{
			Debug.Log( $"DEVERIA DAR ERRO = {IsLocal}" );
		}

		CurrentState.IgnoreHit = false;

		ClearNeutralState();
		ClearMovement(); // reduz o tranco

		ApplySpark( hit );
	}
	
	/// <summary>
	/// Applies hit freeze. hitStunTime freezes this fighter and hitStopTime freezes the attacker
	/// and every living spark. A clash freezes only this fighter. Block and counter-guard use the
	/// box's defense pauses, and counter-guard sets both to the larger one.
	/// </summary>
	protected void ApplyPause( THit hit )
	{
		TGlobalExtensions.Assert( this,
			hit.IsClash
			|| hit.IsCounterGuard
			|| IsTakingDamage
			|| IsBlocking
			|| hit.IsArmor,
			$"Tentando calcular a pausa sem estar tomando dano/defesa. {CurrentState.State}" );
		TGlobalExtensions.Assert( this,
			hit.IsDamage
			|| hit.IsClash
			|| hit.IsDefense
			|| hit.IsAutoguard
			|| hit.IsCounterGuard
			|| hit.IsArmor,
			"Tentando aplicar a pausa de um hit que não foi de dano/defesa" );
		TGlobalExtensions.Assert( this
			, hit.IsTheReceiver
			|| hit.IsClash
			, "Tentando calcular o knockback sem ser o personagem atingido" );
		
		int hitStopTime;
		int hitStunTime;
		TShakeParameters shake;

		if( hit.IsDefense || hit.IsCounterGuard )
		{
			hitStopTime = hit.A.Collider.AsAttackBox().PauseOnDefense;
			hitStunTime = hit.A.Collider.AsAttackBox().PauseGivenOnDefense;
			if( hit.IsCounterGuard )
			{
				hitStopTime = Mathf.Max( hitStopTime, hitStunTime );
				hitStunTime = hitStopTime;
			}
			shake = GameParameters.BlockConfirmShake;

		}
		else
		{
			hitStopTime = hit.A.Collider.AsAttackBox().PauseOnHit;

			if( hit.IsClash )
			{
				// A clash takes both boxes' PauseOnHit and uses the larger value for the freeze.
				hitStunTime = hit.B.Collider.AsAttackBox().PauseOnHit;
				hitStopTime = Mathf.Max( hitStopTime, hitStunTime );
				hitStunTime = hitStopTime;
			}
			else
			{
				hitStunTime = hit.A.Collider.AsAttackBox().PauseGivenOnHit;
			}

			if (hit.IsDamageOnCounterBox)
			{
				// Hitting a counter box scales both values and rounds them. Example: 10 × 1.5
				// gives 15.
				hitStopTime = (int)Mathf.Round(hitStopTime * GameParameters.PauseFactorOnHittingCounter);
				hitStunTime = (int)Mathf.Round(hitStunTime * GameParameters.PauseFactorPauseGivenOnHittingCounter);
			}
			shake = GameParameters.HitConfirmShake;
		}

		Pause( hitStunTime, shake );

		if( !hit.IsClash )
		{
			Opponent.Pause( hitStopTime );
		}

		foreach( var spark in TSingleton<TSparks>.Instance.LivingSparks )
		{
			spark.Pause( hitStopTime );
		}

		// The shake chosen above also carries sparks and sounds, which are created here.
		TSparks.CreateSpark( this, shake.Sparks );
		TSounds.CreateSounds( this, shake.Sounds );
	}

	
	/// <summary>
	/// Sets knockback speed from the attacker's box. The body values are replaced by the air values
	/// while airborne and by the over-limit values once this animation has landed HitLimit hits.
	/// isBlock caps X at 3 before scaling.
	/// </summary>
	protected void ApplyKnockback( THit hit, bool isBlock = false )
	{
		TGlobalExtensions.Assert( this,
			hit.IsClash
			|| IsTakingDamage
			|| IsBlocking,
			$"Tentando calcular knockback sem estar tomando dano/defesa. {CurrentState.State}" );
		TGlobalExtensions.Assert( this
			, hit.IsDamage
			|| hit.IsClash
			|| hit.IsDefense
			|| hit.IsAutoguard
			, "Tentando aplicar knockback de um hit que não foi de dano/defesa" );
		TGlobalExtensions.Assert( this
			, hit.IsTheReceiver
			|| hit.IsClash
			, "Tentando calcular o knockback sem ser o personagem atingido" );


		var collider = hit.A.Collider.AsAttackBox();

		float speedX = collider.KnockbackBodyX;

		if( IsOnTheAir() )
		{
			if( collider.KnockbackOnAirX != null )
			{
				speedX = (float)collider.KnockbackOnAirX;
			}
		}

		var animationHits = CurrentState.DamageMoves[hit.A.AnimationId];
		if( animationHits >= collider.HitLimit )
		{
			if( collider.KnockbackOverLimitX != null )
			{
				speedX = (float)collider.KnockbackOverLimitX;
			}
		}

		if( isBlock && speedX > 3.0f )
		{
			speedX = 3.0f;
		}

		float speedY = collider.KnockbackBodyY;

		if( IsOnTheAir() )
		{
			if( collider.KnockbackOnAirY != null )
			{
				speedY = (float)collider.KnockbackOnAirY;
			}
		}

		if( animationHits >= collider.HitLimit )
		{
			if( collider.KnockbackOverLimitY != null )
			{
				speedY = (float)collider.KnockbackOverLimitY;
			}
		}

		float KBRModifier_Body = collider.KBRModifier_Body;

		// Tested on the raw box values before scaling: a purely horizontal push stronger than 1
		// adds a clash spark after 10.
		if( speedX > 1.0f && speedY == 0.0f )
		{
			TSparks.CreateSpark( this, GameParameters.AttackClashSpark_3,10 );
		}

		// The side from the previous movement step is checked first, then the current one. The
		// fighter on the right gets positive X and the one on the left negative, both ×60.
		// Example: X 4 for the right-hand fighter becomes 240. Y is also scaled ×60.
		if( WasTheRightmostPlayer )
		{
			speedX *= 60;
		}
		else if( WasTheLeftmostPlayer )
		{
			speedX *= -60;
		}
		else if( IsTheRightmostPlayer )
		{
			speedX *= 60;
		}
		else if( IsTheLeftmostPlayer )
		{
			speedX *= -60;
		}

		speedY *= 60;

		var intensity = hit.A.Collider.AsAttackBox().GetIntensity;

		if( IsOnTheGround() )
		{
			// On the ground, intensity below 3, intensity 9, blocks and clashes lose all vertical
			// push, so only strong hits launch.
			if( intensity < 3 || intensity == 9 || hit.IsDefense || hit.IsClash )
			{
				speedY = 0;
			}
		}

		// Any upward push marks the fighter as launched, so its next hits take the air starter.
		if( speedY > 0 )
		{
			CurrentState.LaunchedIntoAir = true;
		}

		// At the wall the attacker is pushed back instead: -35 with friction 70 while it plays
		// 332, or -95 with friction 50 on the ground unless it plays one of the listed ids.
		if( IsOnTheWall() && Opponent.CurrentAnimationId == 332 )
		{
			var impulse = new TImpulseParameter();
			impulse.ImpulseX = -35;
			impulse.Friction = 70;
			Opponent.ApplyImpulse( impulse );
		}
		else if( IsOnTheWall() && Opponent.CurrentAnimationId != 420
		         && Opponent.CurrentAnimationId != 400 && Opponent.CurrentAnimationId != 310 
		         && Opponent.CurrentAnimationId != 311 && Opponent.CurrentAnimationId != 315 
		         && Opponent.CurrentAnimationId != 410 
		         && !IsOnTheAir() )
		{	
			var impulse = new TImpulseParameter();
			impulse.ImpulseX = -95;
			impulse.Friction = 50;
			Opponent.ApplyImpulse( impulse );
		}

		// The knockback impulse runs first. The two assignments after it then set the final speed.
		ApplyDamageImpulse( Parameters.KnockbackImpulse );

		CurrentState.SpeedX = speedX;
		CurrentState.SpeedY = speedY;

		if( collider.Gravity != null )
		{
			// collider.Gravity is a string, parsed as an integer.
			CurrentState.Gravity = int.Parse( collider.Gravity );
		}

		if( CurrentState.DamageState != null )
		{
			// Stored for ReverseKnockback, which moves the opponent by this share of the wall
			// correction.
			CurrentState.DamageState.KBRModifier = KBRModifier_Body;
		}
	}

	/// <summary>
	/// Creates the hit's sparks, sounds and effects at the attacker's position. Blocks use the
	/// break versions once guard is 0 or below, and grapples use the grapple box with no effects.
	/// BlockConfirm calls this after damage so the guard check sees the guard after this hit.
	/// </summary>
	protected void ApplySpark( THit hit )
	{
		TGlobalExtensions.Assert( this,
			hit.IsClash
			|| hit.IsCounterGuard
			|| IsTakingDamage
			|| IsBlocking
			|| hit.IsAutoguard
			|| hit.IsArmor,
			$"Tentando criar spark sem estar tomando dano/defesa. {CurrentState.State}" );
		TGlobalExtensions.Assert( this,
			hit.IsDamage
			|| hit.IsGrapple
			|| hit.IsClash
			|| hit.IsDefense
			|| hit.IsAutoguard
			|| hit.IsCounterGuard
			|| hit.IsArmor,
			"Tentando criar spark de um hit que não foi de dano/defesa" );
		TGlobalExtensions.Assert( this
			, hit.IsTheReceiver
			|| hit.IsClash
			, "Tentando criar spark sem ser o personagem atingido" );


		TSparkParameters[] sparks;
		TSoundParameters[] sounds;
		TEffectParameters[] effects;

		if( hit.IsDefense || hit.IsAutoguard )
		{
			if( CurrentState.Guard <= 0 )
			{
				sparks = hit.A.Collider.AsAttackBox().SparkOnDefenseBreak;
				sounds = hit.A.Collider.AsAttackBox().SoundOnDefenseBreak;
				effects = hit.A.Collider.AsAttackBox().EffectOnDefenseBreak;
			}
			else
			{
				sparks = hit.A.Collider.AsAttackBox().SparkOnDefense;
				sounds = hit.A.Collider.AsAttackBox().SoundOnDefense;
				effects = hit.A.Collider.AsAttackBox().EffectOnDefense;
			}
		}
		else if( hit.IsGrapple )
		{
			sparks = hit.A.Collider.AsGrappleBox().SparkOnHit;
			sounds = hit.A.Collider.AsGrappleBox().SoundOnHit;
			effects = null;
		}
		else
		{
			sparks = hit.A.Collider.AsAttackBox().SparkOnHit;
			sounds = hit.A.Collider.AsAttackBox().SoundOnHit;
			effects = hit.A.Collider.AsAttackBox().EffectOnHit;
		}

		TSparks.CreateSpark( Opponent, sparks, null, hit );
		TSounds.CreateSounds( Opponent, sounds, hit );
		TEffects.CreateEffect( Opponent, effects );
	}

	/// <summary>
	/// Chains multipliers. Example: DamageOnHit 100, counter factor 1.25 gives 125, then taken
	/// modifier 1.0, combo scale 0.8 gives 100, then attacker multiplier 1.0 and global 1.0 gives
	/// 100. Clashes and other hit types start from 0.
	/// </summary>
	public float GetTotalHitDamage( THit hit, TPlayer attacker, TPlayer victim )
	{
		var total = 0f;
		var type = hit.GetDamageType();

		if( hit.IsDamage )
		{
			total = hit.A.Collider.AsAttackBox().DamageOnHit;

			if( hit.IsDamageOnCounterBox )
			{
				total *= victim.GameParameters.DamageFactorOnHittingCounter;
			}
		}
		else if( hit.IsDefense || hit.IsAutoguard )
		{
			total = hit.A.Collider.AsAttackBox().DamageOnDefense;
		}

		total *= victim.Parameters.DamageTakenModifier;

		if( victim.CurrentState.DamageState != null )
		{
			total *= victim.CurrentState.DamageState.DamageScale( type );
		}

		total *= attacker.CurrentState.DamageMultiplier;

		total *= GameParameters.GlobalDamageMultiplier;

		return total;
	}

	/// <summary>
	/// Returns guard damage only for blocks and autoguards: the box's DamageOnHit times the taken
	/// modifier times BlockDamageModifier. Other hits give 0. RemoveGuard triples it later.
	/// </summary>
	public float GetTotalShieldDamage( THit hit )
	{
		var total = 0f;
		var blockDamageModifier = 0f;
		var type = hit.GetDamageType();

		if( hit.IsDefense || hit.IsAutoguard )
		{
			total = hit.A.Collider.AsAttackBox().DamageOnHit;
			blockDamageModifier = hit.A.Collider.AsAttackBox().BlockDamageModifier;
		}

		total *= Parameters.DamageTakenModifier;
		total *= blockDamageModifier;

		return total;
	}

	/// <summary>
	/// Applies damage, gauge gains, guard loss, dizzy and juggle for a hit or block. Both amounts
	/// are worked out before UpdateDamageScale, so this hit uses the scaling left by the previous
	/// one. The attacker receives PowerOnHit and ElementalOnHit, and the receiver gets the Given
	/// amounts, with its elemental gain scaled by PowerGivenModifier.
	/// </summary>
	protected void ApplyDamageAndGana( THit hit )
	{
		TGlobalExtensions.Assert( this,
			IsTakingDamage
			|| IsBlocking
			|| hit.IsAutoguard,
			$"Tentando tomar dano sem estar tomando dano/defesa. {CurrentState.State}" );
		TGlobalExtensions.Assert( this
			, !hit.IsClash
			, "Tentando aplicar dano em um clash. Clashes não dão dano" );
		TGlobalExtensions.Assert( this
			, hit.IsDamage
			|| hit.IsDefense
			|| hit.IsAutoguard
			, "Tentando tomar dano de um hit que não foi de dano/defesa" );
		TGlobalExtensions.Assert( this
			, hit.IsTheReceiver
			, "Tentando tomar dano sem ser o personagem atingido" );

		var total = GetTotalHitDamage( hit, Opponent, this );
		var shieldDamage = GetTotalShieldDamage( hit );

		float powerOnHit = 0;
		float powerGivenOnHit = 0;
		float elementalOnHit = 0;
		float elementalGivenOnHit = 0;

		if( CurrentState.State == TPlayerState.Dizzy )
		{
			RemoveDizzines();
		}

		var type = hit.GetDamageType();
		if( hit.IsDamage )
		{
			powerOnHit = hit.A.Collider.AsAttackBox().PowerOnHit;
			powerGivenOnHit = hit.A.Collider.AsAttackBox().PowerGivenOnHit;
			elementalOnHit = hit.A.Collider.AsAttackBox().ElementalOnHit;
			elementalGivenOnHit = hit.A.Collider.AsAttackBox().ElementalGivenOnHit;

			if( hit.A.Collider.AsAttackBox().AddsDizzy )
			{
				AddDizzy( total );
			}
		}
		else if( hit.IsDefense || hit.IsAutoguard )
		{
			powerOnHit = hit.A.Collider.AsAttackBox().PowerOnDefense;
			powerGivenOnHit = hit.A.Collider.AsAttackBox().PowerGivenOnDefense;
			elementalOnHit = hit.A.Collider.AsAttackBox().ElementalOnDefense;
			elementalGivenOnHit = hit.A.Collider.AsAttackBox().ElementalGivenOnDefense;
		}

		RemoveHealth( total, hit.A.Collider.AsAttackBox().Kill );
		Opponent.AlterPower( powerOnHit );
		Opponent.AlterElemental( elementalOnHit );

		AlterPower( powerGivenOnHit );
		AlterElemental( elementalGivenOnHit, Parameters.PowerGivenModifier );

		RemoveGuard( shieldDamage );
		
		UpdateDamageScale(type);

		// Juggle: usa o do último hit
		var pair = hit.Pair;
		if( pair.B.Player.IsTakingDamageOnAir )
		{
			pair = hit.Pair;
			pair.B.Player.CurrentState.Juggle -= pair.A.Collider.AsAttackBox().Juggle;
		}
		else
		{
			pair = hit.Pair;
			if( pair.A.Collider.AsAttackBox().Juggle < 0 )
			{
				pair = hit.Pair;
				pair.B.Player.CurrentState.Juggle -= pair.A.Collider.AsAttackBox().Juggle;
			}
		}

		if( hit.IsDamage )
		{
			if( hit.A.Collider.AsAttackBox().ShakeOnHit != null )
			{
				TSingleton<TCamera>.Instance.Shake( this, hit.A.Collider.AsAttackBox().ShakeOnHit );
			}
		}

		// The first time guard reaches 0, the break plays with shake, sound, spark and animation
		// 119. GuardBreaked keeps it from repeating until ResetGuard.
		if( CurrentState.Guard == 0 && !CurrentState.GuardBreaked )
		{
			CurrentState.GuardBreaked = true;
			Shake( GameParameters.GuardBreakShake );
			TSounds.CreateSounds( this, new[] { new TSoundParameters( "SFX Defesa quebrando" ) } );
			TSparks.CreateSpark( this, GameParameters.ShieldBreakSpark, null, hit );
			PlayAnimation( 119, false );
		}
	}
	/// <summary>
	/// Damage from a timed event, with no collider. The type comes from the opponent's current
	/// attack, or Normal if none, and scaling is applied as in GetTotalHitDamage except for the
	/// counter factor. There is no guard damage and no juggle change, and dizzy builds from the
	/// scaled total.
	/// </summary>
	protected void ApplyDamageAndPower( TDamageParameters damageParameter )
	{
		TGlobalExtensions.Assert( this,
			IsTakingDamage || IsBlocking,
			$"Tentando tomar dano sem estar tomando dano/defesa. {CurrentState.State}" );

		if( CurrentState.DamageState == null )
		{
			CurrentState.DamageState = new TPlayerDamageState();
		}

		if( CurrentState.State == TPlayerState.Dizzy )
		{
			RemoveDizzines();
		}

		CurrentState.DamageState.DamageStartedOnTheGround = IsOnTheGround();
		CurrentState.DamageState.Hits += damageParameter.HitCount;

		var type = Opponent.CurrentState.AttackState?.CurrentAttack.DamageType ?? TDamageType.Normal;

		var totalDamage = damageParameter.Damage;
		var originPowerOnHit = damageParameter.PowerOnHit;
		var originPowerGivenOnHit = damageParameter.PowerGivenOnHit;
		var originElementalOnHit = damageParameter.ElementalOnHit;
		var originElementalGivenOnHit = damageParameter.ElementalGivenOnHit;

		totalDamage *= Parameters.DamageTakenModifier;
		totalDamage *= CurrentState.DamageState.DamageScale( type );

		totalDamage *= Opponent.CurrentState.DamageMultiplier;
		totalDamage *= GameParameters.GlobalDamageMultiplier;

		RemoveHealth( totalDamage, damageParameter.Kill );
		Opponent.AlterPower( originPowerOnHit );
		Opponent.AlterElemental( originElementalOnHit );

		if( damageParameter.AddsDizzy )
		{
			AddDizzy( totalDamage );
		}

		AlterPower( originPowerGivenOnHit );
		AlterElemental( originElementalGivenOnHit, Parameters.PowerGivenModifier );

		UpdateDamageScale( type );
	}
	#endregion

	/// <summary>
	/// Freezes both fighters and every living spark for 200 frames. A super finish also adds the
	/// background spark with no owner.
	/// </summary>
	public void DoEndOfRoundPause( bool fromSuper )
	{
		var duration = IsLocal ? 200 : 200;
		Pause( duration );
		Opponent.Pause( duration );
		foreach( var spark in TSingleton<TSparks>.Instance.LivingSparks )
		{
			spark.Pause( duration, isSuperOrKO: true );
		}

		if( fromSuper )
		{
			TSparks.CreateSpark( null, GameParameters.DeathBySuperBackground );
		}
	}

	/// <summary>
	/// Lowers one damage type's combo scale by its per-hit rate, never below its minimum. Example:
	/// 1.0 with rate 0.1 and minimum 0.3 gives 0.9, and the scale stays at 0.3 from the eighth hit
	/// on.
	/// </summary>
	protected void UpdateDamageScale( TDamageType damageType )
	{
		var oldScale = CurrentState.DamageState.DamageScale( damageType );
		var diffRate = GameParameters.DamageScalePerHit( damageType );
		var minimum = GameParameters.MinimumDamageScale( damageType );

		CurrentState.DamageState.ApplyDamageScale( damageType, Mathf.Max( minimum, oldScale - diffRate ) );
	}

	/// <summary>
	/// Picks the airborne damage animation. The collider cast requires a TColliderAttack. A
	/// knocked-out fighter ignores further hits, plays 111 (or the air intensity + 100 when the
	/// opponent plays 401) and sets KO status. The dizzy impulse is applied only if the current
	/// animation is outside 100–199.
	/// </summary>
	public void TakeDamage_BeginAir( THit hit )
	{
		TGlobalExtensions.Assert( this, CurrentState.LaunchedIntoAir || IsOnTheAir(), "Tentando levar dano no ar sem estar no chão" );
		TGlobalExtensions.Assert( this, hit.IsDamage, $"Tentando levar dano no chão e abaixado de um hit não suportado: {hit}" );

		var coll = (TColliderAttack)hit.A.Collider;

		AirRecovery = false;
		AlreadyOnAir = false;
		CurrentState.LaunchedIntoAir = true;

		if( coll.FlipEnemy )
		{
			FlipImmediately( "Golpe mandou flipar" );
		}

		if( Opponent.Character != "Nuno" || (Opponent.CurrentAnimationId != 400 && Opponent.CurrentAnimationId != 401 ) )
		{
			AlreadyOnAir = true;
		}

		if( IsUncouncious )
		{
			CurrentState.IgnoreHit = true;

			if( Opponent.CurrentAnimationId == 401 )
			{
				PlayAnimation( coll.GetIntensityOnAir + 100, false );
				TSingleton<BraveryHUD>.Instance.currentStatus = BraveryHUD.CurrentStatus.KO;
			}
			else
			{
				if( CurrentAnimationId < 100 || CurrentAnimationId >= 200 )
				{
					ApplyImpulse( GameParameters.DizzyImpulse );
				}

				PlayAnimation( 111, false );
				TSingleton<BraveryHUD>.Instance.currentStatus = BraveryHUD.CurrentStatus.KO;
			}
		}
		else
		{
			// A conscious fighter hit lightly (air intensity under 6) loses all movement and plays
			// 106 with AirRecovery set. Intensity 11 plays 106 if AlreadyOnAir is set and 111
			// otherwise. Any other value plays intensity + 100, for example 7 gives 107.
			if( coll.GetIntensityOnAir < 6 )
			{
				var clear = new TImpulseParameter();
				clear.ClearAll = true;
				ApplyImpulse( clear );
				PlayAnimation( 106, false );
				AirRecovery = true;
			}
			else if( coll.GetIntensityOnAir == 11 )
			{
				if( AlreadyOnAir )
				{
					PlayAnimation( 106, false );
				}
				else
				{
					PlayAnimation( coll.GetIntensityOnAir + 100, false );
				}
			}
			else
			{
				PlayAnimation( coll.GetIntensityOnAir + 100, false );
			}
		}
	}


	/// <summary>
	/// Picks the standing damage animation. A fighter that is knocked out, or dizzy and not yet in
	/// 118, ignores hits and plays 111 with the dizzy impulse, and only the knocked-out case sets
	/// KO status. A dizzy fighter already in 118 gets a full dizzy bar and intensity + 100.
	/// Otherwise intensity + 100 plays, with a turn to the opponent above intensity 6, for example
	/// 2 gives 102.
	/// </summary>
	public void TakeDamage_BeginGroundStanding( THit hit )
	{
		TGlobalExtensions.Assert( this, IsOnTheGround(), "Tentando levar dano no chão sem estar no chão" );
		TGlobalExtensions.Assert( this, hit.IsDamage, $"Tentando levar dano no chão e abaixado de um hit não suportado: {hit}" );

		var coll = (TColliderAttack)hit.A.Collider;

		LastKnockbackDragX = coll.KnockbackDragX;
		if( IsUncouncious )
		{
			CurrentState.IgnoreHit = true;
			ApplyImpulse( GameParameters.DizzyImpulse );
			PlayAnimation( 111, false );
			TSingleton<BraveryHUD>.Instance.currentStatus = BraveryHUD.CurrentStatus.KO;
		}
		else if( IsDizzy && CurrentAnimationId != 118 )
		{
			CurrentState.IgnoreHit = true;

			if( !IsFacingTheOpponent )
			{
				FlipImmediately( "Tonteou" );
			}

			ApplyImpulse( GameParameters.DizzyImpulse );
			PlayAnimation( 111, false );
		}
		else if( IsDizzy && CurrentAnimationId == 118 )
		{
			CurrentState.IgnoreHit = false;

			if( !IsFacingTheOpponent )
			{
				FlipImmediately( "Tonteou" );
			}
			CurrentState.Dizzy = MaxDizzy;
			PlayAnimation( coll.GetIntensity + 100, false );
		}
		else
		{
			if( coll.GetIntensity > 6 && !IsFacingTheOpponent )
			{
				FlipImmediately( "Intensidade maior que 6 vira automático" );
			}

			PlayAnimation( coll.GetIntensity + 100, false );
		}
	}

	/// <summary>
	/// A ducking fighter plays 104 for intensities 0 and 2 and 105 for 1 and 3. Higher values use
	/// intensity + 100, and a knocked-out fighter takes the 111 path.
	/// </summary>
	public void TakeDamage_BeginGroundDucking( THit hit )
	{
		TGlobalExtensions.Assert( this, IsOnTheGround(), "Tentando levar dano no chão sem estar no chão" );
		TGlobalExtensions.Assert( this, hit.IsDamage, $"Tentando levar dano no chão e abaixado de um hit não suportado: {hit}" );

		var coll = (TColliderAttack)hit.A.Collider;

		LastKnockbackDragX = coll.KnockbackDragX;

		if( IsUncouncious )
		{
			TSingleton<BraveryHUD>.Instance.currentStatus = BraveryHUD.CurrentStatus.KO;
			CurrentState.IgnoreHit = true;
			ApplyImpulse( GameParameters.DizzyImpulse );
			PlayAnimation( 111, false );
		}
		else if( coll.GetIntensity == 0 || coll.GetIntensity == 2 )
		{
			PlayAnimation( 104, false );
		}
		else if( coll.GetIntensity == 1 || coll.GetIntensity == 3 )
		{
			PlayAnimation( 105, false );
		}
		else
		{
			PlayAnimation( coll.GetIntensity + 100, false );
		}
	}

	/// <summary>
	/// A fighter on the floor plays intensity + 100, or the knockout 111 path, and the drag value
	/// is stored either way.
	/// </summary>
	public void TakeDamage_BeginGroundKnocked( THit hit )
	{
		TGlobalExtensions.Assert( this, IsOnTheGround(), "Tentando levar dano no chão sem estar no chão" );
		TGlobalExtensions.Assert( this, hit.IsDamage, $"Tentando levar dano no chão e caído de um hit não suportado: {hit}" );

		var coll = (TColliderAttack)hit.A.Collider;

		if( IsUncouncious )
		{
			TSingleton<BraveryHUD>.Instance.currentStatus = BraveryHUD.CurrentStatus.KO;
			CurrentState.IgnoreHit = true;
			ApplyImpulse( GameParameters.DizzyImpulse );
			PlayAnimation( 111, false );
		}
		else
		{
			PlayAnimation( coll.GetIntensity + 100, false );
		}
		LastKnockbackDragX = coll.KnockbackDragX;
	}

	/// <summary>
	/// Counter-hit reaction after a forced turn. Airborne it plays 111 with the air counter
	/// impulse. On the ground it plays 120, clears movement first and applies the ground counter
	/// impulse. Both create the counter spark and camera shake.
	/// </summary>
	public void TakeDamage_Counter( THit hit )
	{
		FlipTowardsTheOpponent( forced: true, "Counter" );

		if( IsOnTheAir() )
		{
			PlayAnimation( 111, false );
			TSparks.CreateSpark( this, GameParameters.CounterSpark, hit: hit );
			ApplyImpulse( GameParameters.CounterOnAirImpulse );
			TSingleton<TCamera>.Instance.Shake( this, GameParameters.CounterShake );
		}
		else
		{
			PlayAnimation( 120, false );
			TSparks.CreateSpark( this, GameParameters.CounterSpark, hit: hit );
			ClearImpulse();
			ApplyImpulse( GameParameters.CounterImpulse );
			TSingleton<TCamera>.Instance.Shake( this, GameParameters.CounterShake );
		}
	}
	
	/// <summary>
	/// Tech roll on landing: a conscious fighter not in a hard knockdown who holds down plus any of
	/// the four buttons plays 150 and gets true. The state is left for the caller to change.
	/// </summary>
	public bool TryQuickRecovery()
	{
		if( !IsUncouncious && !CurrentState.IsHardknock )
		{
			// Aperta A, B, X ou Y abaixado
			TAttackTransition_Input checkA = new TAttackTransition_Input( "/D+a" );
			TAttackTransition_Input checkB = new TAttackTransition_Input( "/D+b" );
			TAttackTransition_Input checkX = new TAttackTransition_Input( "/D+x" );
			TAttackTransition_Input checkY = new TAttackTransition_Input( "/D+y" );

			if( Controller.CheckSubCommands( checkA ) || Controller.CheckSubCommands( checkB ) ||
			    Controller.CheckSubCommands( checkX ) || Controller.CheckSubCommands( checkY ) )
			{
				PlayAnimation( 150, false );
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Floor contact during damage, chosen by the current animation. 119 (guard break) refills
	/// guard and falls through the checks below, none of which match 119. 24 and 109 land through
	/// EndJump. 125 falls to 115 unless a quick recovery is done, which a hard knockdown rules out.
	/// </summary>
	public void TakeDamage_UponHittingTheFloor()
	{
		TGlobalExtensions.Assert( this, IsTakingDamage, $"Tentando dar continuidade pro fluxo do dano sem estar em um estado de dano. {CurrentState.State}" );

		if( CurrentAnimationId == 119 )
		{
			ResetGuard();
		}

		if( InArray( CurrentAnimationId, 24, 109 ) )
		{
			EndJump();
		}
		else if( InArray( CurrentAnimationId, 125 ) )
		{
			if( CurrentState.IsHardknock || !TryQuickRecovery() )
			{
				PlayAnimation( 115, false );
				TSparks.CreateSpark( this, GameParameters.FallDust );
				TSounds.CreateSounds( this, new[] { new TSoundParameters( "SFX Queda" ) } );
			}
		}
		// Hard knockdown air - Sustentação Fraca
		else if( InArray( CurrentAnimationId, 108, 107 ) )
		{
			CurrentState.IsHardknock = true;
			PlayAnimation( 115, false );

			if( !AlreadyOnAir )
			{
				TSparks.CreateSpark(this, GameParameters.FallDust );
				if( TVersusLoader.DefaultScenario == "Nuno" )
				{
					TSparks.CreateSpark( this, GameParameters.GroundImpact1 );
				}
				else if( TVersusLoader.DefaultScenario == "Sebastian" )
				{
					TSparks.CreateSpark( this, GameParameters.GroundImpact2 );
				}
				else if( TVersusLoader.DefaultScenario == "Training" )
				{
					TSparks.CreateSpark( this, GameParameters.GroundImpact3 );
				}
				else
				{
					TSparks.CreateSpark( this, GameParameters.AttackClashSpark_5 );
				}
				TSingleton<TCamera>.Instance.Shake( this, GameParameters.GroundContactShake );
				CurrentState.DamageState.KBRModifier = 0;
				TSounds.CreateSounds( this, new[] { new TSoundParameters( "SFX Queda mais forte" ) } );
			}
			else
			{
				TSparks.CreateSpark( this, GameParameters.FallDust );
				TSounds.CreateSounds( this, new[] { new TSoundParameters( "SFX Queda" ) } );
			}

			AlreadyOnAir = false;
		}
		else if( InArray( CurrentAnimationId, 124 ) )
		{
			FlipImmediately( "Depois do wallhit" );
			TSparks.CreateSpark( this, GameParameters.AttackClashSpark_4 );
			Knockout();
		}
		// Hard knockdown air - Sustentação Mediana
		else if( InArray( CurrentAnimationId, 112 ) )
		{
			if( !TryQuickRecovery() )
			{
				// A nonzero stored drag makes the fighter slide on 115 with a 250 impulse and
				// friction 700, three staggered dust sparks and a drag sound. Otherwise it plays
				// 114.
				if( LastKnockbackDragX != 0 )
				{
					PlayAnimation( 115, false );
					ClearImpulse();

					var impulse = new TImpulseParameter();
					impulse.ImpulseX = 250;
					impulse.Friction = 700;
					ApplyDamageImpulse( impulse );
					TSparks.CreateSpark( this, GameParameters.AttackClashSpark_1 );
					TSparks.CreateSpark( this, GameParameters.AttackClashSpark_1, 20 );
					TSparks.CreateSpark( this, GameParameters.AttackClashSpark_1, 40 ); 
					TSounds.CreateSounds( this, new[] { new TSoundParameters( "SFX Arrastando" ) } );
				}
				else
				{
					PlayAnimation( 114, false );
					TSparks.CreateSpark( this, GameParameters.FallDust );
				}

				TSounds.CreateSounds( this, new[] { new TSoundParameters( "SFX Queda" ) } );
			}
		}
		else if( InArray( CurrentAnimationId, 126 ) )
		{
			FlipImmediately( "Depois de um wallhit" );
			TSparks.CreateSpark( this, GameParameters.AttackClashSpark_4 );
			Knockout();
		}
		else if( InArray( CurrentAnimationId, 111 ) )
		{
			// The 111 tumble bounces: 116 plays, the previous vertical speed is restored, and the
			// ground-contact impulse uses the direction of travel (SpeedX < 0) as its reference.
			if( !TryQuickRecovery() )
			{
				PlayAnimation( 116, false );
				CurrentState.SpeedY = CurrentState.LastSpeedY;

				ApplyImpulse( Parameters.GroundContactImpulse, CurrentState.SpeedX < 0 );

				TSingleton<TCamera>.Instance.Shake( this, GameParameters.GroundContactShake );
				CurrentState.DamageState.KBRModifier = 0;
				TSounds.CreateSounds( this, new[] { new TSoundParameters( "SFX Queda mais forte" ) } );
			}
		}
		else if( CurrentAnimationId == 113 )
		{
			if( !TryQuickRecovery() )
			{
				if( LastKnockbackDragX != 0 )
				{
					PlayAnimation( 115, false );

					ClearImpulse();

					var impulse = new TImpulseParameter();
					impulse.ImpulseX = 250;
					impulse.Friction = 700;
					ApplyDamageImpulse( impulse );
					TSparks.CreateSpark( this, GameParameters.AttackClashSpark_1 );
					TSparks.CreateSpark( this, GameParameters.AttackClashSpark_1, TSingleton<BraveryHUD>.Instance.delay );
					TSparks.CreateSpark( this, GameParameters.AttackClashSpark_1, TSingleton<BraveryHUD>.Instance.delay * 2 );
					TSounds.CreateSounds( this, new[] { new TSoundParameters( "SFX Arrastando" ) } );
				}
				else
				{
					PlayAnimation( 114, false );
					TSparks.CreateSpark( this, GameParameters.FallDust );
				}

				TSounds.CreateSounds( this, new[] { new TSoundParameters( "SFX Queda" ) } );
			}
		}
	}

	/// <summary>
	/// Wall contact while airborne. If the recover window is open during 111, the fighter does a
	/// recovery wall jump, in direction Left when x &lt; 0. A splat animation (122 or 123) becomes
	/// 124 with the wall impulse, shake and sound, and KBRModifier goes to 0.
	/// </summary>
	public void TakeDamage_UponHittingTheWall()
	{
		TGlobalExtensions.Assert( this, IsTakingDamage, $"Tentando dar continuidade pro fluxo do dano sem estar em um estado de dano. {CurrentState.State}" );
		TGlobalExtensions.Assert( this, IsOnTheWall(), "Tentando continuar o fluxo do dano para a parede sem estar na parede" );

		if( CanRecover && CurrentAnimationId == 111 )
		{
			TJumpDirection jumpDirection = ( CurrentState.Position.x < 0 ) ? TJumpDirection.Left : TJumpDirection.Right;
			PreWallJump( TJumpType.Weak, jumpDirection, true );
			return;
		}

		if( InArray( CurrentAnimationId, 122, 123 ) )
		{
			Debug.Log( "Bateu na parede" );
			PlayAnimation( 124, false );

			ClearImpulse();
			ApplyImpulse( GameParameters.WallHitImpulse );

			TSparks.CreateSpark( this, GameParameters.AttackClashSpark_2 );
			TSingleton<TCamera>.Instance.Shake( this, GameParameters.WallContactShake );
			CurrentState.DamageState.KBRModifier = 0;
			TSounds.CreateSounds( this, new[] { new TSoundParameters( "SFX Queda mais forte" ) } );
		}
	}

	/// <summary>
	/// Ground version of the wall splat. It also marks the fighter as launched, so later hits take
	/// the air starter.
	/// </summary>
	public void TakeDamage_UponHittingTheWallOnFloor()
	{
		TGlobalExtensions.Assert( this, IsTakingDamage, $"Tentando dar continuidade pro fluxo do dano sem estar em um estado de dano. {CurrentState.State}" );
		TGlobalExtensions.Assert( this, IsOnTheWall(), "Tentando continuar o fluxo do dano para a parede sem estar na parede" );

		if( InArray( CurrentAnimationId, 122, 123 ) )
		{
			CurrentState.LaunchedIntoAir = true;
			Debug.Log( "Bateu na parede no chão" );
			PlayAnimation( 124, false );

			ClearImpulse();
			ApplyImpulse( GameParameters.WallHitImpulse );

			TSparks.CreateSpark( this, GameParameters.AttackClashSpark_2 );
			TSingleton<TCamera>.Instance.Shake( this, GameParameters.WallContactShake );
			CurrentState.DamageState.KBRModifier = 0;
			TSounds.CreateSounds( this, new[] { new TSoundParameters( "SFX Queda mais forte" ) } );
		}
	}

	/// <summary>
	/// Chains damage animations as each one ends: 122→123, 111→113, 109→24 with juggle back to 15,
	/// 107→108, 134→110, 132→133, 110/133→125 (133 also sets hard knockdown), 166→111 ignoring
	/// hits, and 127 to Knockout. The order of the 106 branches matters: AirRecovery wins and gives
	/// 109, then AlreadyOnAir gives 107, and any other 106 gives 111.
	/// </summary>
	public void TakeDamage_UponAnimationEnded()
	{
		TGlobalExtensions.Assert( this, IsTakingDamage, $"Tentando dar continuidade pro fluxo do dano sem estar em um estado de dano. {CurrentState.State}" );
		TGlobalExtensions.Assert( this, IsFinishingCurrentAnimation, "Tentando continuar o fluxo do dano para a próxima animação sem a atual ter acabado" );

		if( InArray( CurrentAnimationId, 122 ) )
		{
			PlayAnimation( 123, false );
		}
		else if( CurrentAnimationId == 111 )
		{
			PlayAnimation( 113, false );
		}
		// Durante o air recovery, há alguns frames onde ainda não é possível mais dar recupera, e o personagem fica o tremendo todo:
		// animação parada. Isso serve para não ficar com a animação parada
		else if( InArray( CurrentAnimationId, 106 ) && AirRecovery )
		{
			AirRecovery = false;

			ClearImpulse();
			ApplyImpulse( GameParameters.AirRecoveryImpulse );
			PlayAnimation( 109, false );
			CurrentState.IgnoreHit = true;
		}
		else if( InArray( CurrentAnimationId, 109 ) )
		{
			PlayAnimation( 24, false );
			CurrentState.Juggle = MaxJuggle;
		}
		else if( InArray( CurrentAnimationId, 106 ) && AlreadyOnAir )
		{
			PlayAnimation( 107, false );
		}
		else if( InArray( CurrentAnimationId, 107 ) )
		{
			PlayAnimation( 108, false );
		}
		else if( InArray( CurrentAnimationId, 134 ) )
		{
			PlayAnimation( 110, false );
		}
		else if( InArray( CurrentAnimationId, 132 ) )
		{
			PlayAnimation( 133, false );
		}
		else if( InArray( CurrentAnimationId, 110, 133 ) )
		{
			if( CurrentAnimationId == 133 )
			{
				CurrentState.IsHardknock = true;
			}

			PlayAnimation( 125, false );
		}
		else if( InArray( CurrentAnimationId, 106 ) )
		{
			PlayAnimation( 111, false );
		}
		else if( InArray( CurrentAnimationId, 166 ) )
		{
			CurrentState.IgnoreHit = true;
			PlayAnimation( 111, false );
		}
		else if( InArray( CurrentAnimationId, 127 ) )
		{
			Knockout();
		}
		else if( InArray( CurrentAnimationId, 114, 115, 112, 113 ) )
		{
			if( IsUncouncious )
			{
				StartCoroutine( TSingleton<BraveryHUD>.Instance.RoundOver( BraveryHUD.CurrentStatus.Win ) );
			}

			Knockout();
		}
	}
	#region bloqueio

	/// <summary>
	/// Enters block alert from a position allowed by CanBlockAlert. The dash is cleared, and Ground
	/// plays 8 while Ducking plays 11. Other positions keep their animation. A walking fighter's
	/// horizontal speed is zeroed, then the fighter turns to the opponent and gets
	/// BlockAlertImpulse.
	/// </summary>
	public void BlockAlert( TPositionState positionState )
	{
		TGlobalExtensions.Assert( this, CanBlockAlert( positionState ), "Tentando entrar no block alert sem ter as permissões para isso" );
		TGlobalExtensions.Assert( this, PositionState != TPositionState.Knocked, "Tentando entrar no block alert estando derrubado" );

		ClearDashState();

		if( IsBlocking )
		{
			switch( positionState )
			{
			case TPositionState.Ground:
				PlayAnimation( 8, false );
				break;
			case TPositionState.Ducking:
				PlayAnimation( 11, false );
				break;
			}
		}
		else
		{
			switch( positionState )
			{
			case TPositionState.Ground:
				PlayAnimation( 8, false );
				break;
			case TPositionState.Ducking:
				PlayAnimation( 11, false );
				break;
			}
		}

		if( CurrentState.State == TPlayerState.Walking )
		{
			CurrentState.SpeedX = 0;
		}

		CurrentState.State = TPlayerState.BlockAlert;

		FlipTowardsTheOpponent( forced: true, "Auto-corrige do block alert" );
		ApplyImpulse( Parameters.BlockAlertImpulse );
	}

	/// <summary>
	/// Switches the alert to standing with 7. The assert keeps it from restarting while 7 or 8
	/// already plays.
	/// </summary>
	public void BlockAlert_Stand()
	{
		TGlobalExtensions.Assert( this, CurrentState.State == TPlayerState.BlockAlert, "Precisa estar em block alert para variar a posição" );
		TGlobalExtensions.Assert( this, CurrentAnimationId != 8 && CurrentAnimationId != 7,
		                          "Tentando agachar no Block Alert já estando agachado" );

		PlayAnimation( 7, false );
	}

	/// <summary>
	/// Switches the alert to crouching with 10 unless 10 or 11 already plays.
	/// </summary>
	public void BlockAlert_Duck()
	{
		TGlobalExtensions.Assert( this, CurrentState.State == TPlayerState.BlockAlert, "Precisa estar em block alert para variar a posição" );
		TGlobalExtensions.Assert( this, CurrentAnimationId != 11 && CurrentAnimationId != 10,
		                          "Tentando agachar no Block Alert já estando agachado" );

		PlayAnimation( 10, false );
	}

	/// <summary>
	/// Blocks a hit. A fresh DamageState is made on each block, so the combo scale starts again at
	/// 1. The opponent's attack is marked hit and blocked only when the box owner is itself a
	/// player. Knockback is capped for blocking.
	/// </summary>
	public void BlockConfirm( THit hit )
	{
		TGlobalExtensions.Assert( this, IsBlocking, $"Tentando entrar no block confirm sem vim do alert. {CurrentState.State}" );
		TGlobalExtensions.Assert( this, hit.IsTheReceiver, "Tentando defender sem ser o recipiente da ação" );
		TGlobalExtensions.Assert( this, hit.IsDefense, "Tentando dar block confirm sem uma defesa registrada" );
		TGlobalExtensions.Assert( this, hit.A.Collider.IsAttackBox(), "Tentando defender uma caixa que não é de ataque" );
		TGlobalExtensions.Assert( this, hit.B.Collider.IsDefenseBox(), "Tentando defender com uma caixa que não é de defesa" );

		CurrentState.DamageState = new TPlayerDamageState()
		{
			DamageStartedOnTheGround = IsOnTheGround()
		};

		if( hit.A.Owner.IsPlayer )
		{
			Opponent.CurrentState.AttackState.HitConfirmed = true;
			Opponent.CurrentState.AttackState.BlockConfirmed = true;
		}

		ClearNeutralState();
		ClearMovement(); // reduz o tranco

		ApplyPause( hit );
		ApplyKnockback( hit, true );
		ApplyDamageAndGana( hit );
		ApplySpark( hit );

		// With guard left, standing 7–9 plays 8 and crouching 10–12 plays 11. A broken guard adds
		// the flash and plays 9 or 12.
		if( CurrentState.Guard > 0 )
		{
			if( InArray( CurrentAnimationId, 7, 8, 9 ) )
			{
				PlayAnimation( 8, false );
			}
			else if( InArray( CurrentAnimationId, 10, 11, 12 ) )
			{
				PlayAnimation( 11, false );
			}
		}
		else
		{
			TEffects.CreateEffect( this, GameParameters.GuardBreakFlash );
			if( InArray( CurrentAnimationId, 7, 8, 9 ) )
			{
				PlayAnimation( 9, false );
			}
			else if( InArray( CurrentAnimationId, 10, 11, 12 ) )
			{
				PlayAnimation( 12, false );
			}
		}

		UpdateAnimation();
	}

	/// <summary>
	/// Sets BlockStun and returns the box's stun frame count for the caller to time it.
	/// </summary>
	public int BlockStun( THit hit )
	{
		TGlobalExtensions.Assert( this, hit.IsTheReceiver, "Tentando defender sem ser o recipiente da ação" );
		TGlobalExtensions.Assert( this, hit.IsDefense, "Tentando dar block stun sem uma defesa registrada" );
		TGlobalExtensions.Assert( this, hit.A.Collider.IsAttackBox(), "Tentando defender uma caixa que não é de ataque" );
		TGlobalExtensions.Assert( this, hit.B.Collider.IsDefenseBox(), "Tentando defender com uma caixa que não é de defesa" );

		CurrentState.State = TPlayerState.BlockStun;
		return hit.A.Collider.AsAttackBox().BlockStunTime;
	}

	/// <summary>
	/// Ends a block by stance: standing 7/8 goes to Idle through 9, crouching 10/11 goes to Duck
	/// through 12. Any other animation goes to Idle and raises the assert.
	/// </summary>
	public void EndBlock( bool wasInAir )
	{
		if( InArray( CurrentAnimationId, 8, 7 ) )
		{
			Stop( 9 );
		}
		else if( InArray( CurrentAnimationId, 11, 10 ) )
		{
			Duck( 12 );
		}
		else
		{
			Stop();
			TGlobalExtensions.Assert( this, false, $"O block terminou em uma animação que não é de block {CurrentAnimationId}" );
		}
	}

	/// <summary>
	/// After a guard break, a fighter still airborne resumes the jump. One now grounded but
	/// reported as airborne lands through EndJump. Otherwise it stops.
	/// </summary>
	public void EndGuardBreak( bool isOnTheAir )
	{
		if( IsOnTheAir() )
		{
			ResumeJump();
		}
		else if( isOnTheAir )
		{
			EndJump();
		}
		else
		{
			Stop();
		}
	}

	/// <summary>
	/// A counter guard gets only the freeze and the effects, with no damage or knockback.
	/// </summary>
	public void CounterHit( THit hit )
	{
		TGlobalExtensions.Assert( this, hit.IsTheReceiver, "Tentando counterar sem ser o recipiente da ação" );
		TGlobalExtensions.Assert( this, hit.IsCounterGuard, "Tentando dar counter sem uma defesa por counter" );
		TGlobalExtensions.Assert( this, hit.A.Collider.IsAttackBox(), "Tentando counterar uma caixa que não é de ataque" );
		TGlobalExtensions.Assert( this, hit.B.Collider.IsDefenseBox(), "Tentando counterar com uma caixa que não é de defesa" );

		ApplyPause( hit );
		ApplySpark( hit );
	}

	/// <summary>
	/// Armor absorbs the hit: freeze and effects only, without the asserts the other handlers make.
	/// </summary>
	public void ArmorHit( THit hit )
	{
		ApplyPause( hit );
		ApplySpark( hit );
	}

	/// <summary>
	/// An autoguard with guard left does nothing here. Once guard is 0 or below, the break
	/// animation plays by stance and the rest of BlockConfirm's steps run. Here the knockback is
	/// not capped.
	/// </summary>
	public void Autoblock( THit hit )
	{
		TGlobalExtensions.Assert( this, hit.IsTheReceiver, "Tentando defender sem ser o recipiente da ação" );
		TGlobalExtensions.Assert( this, hit.IsAutoguard, "Tentando dar auto block sem uma defesa por auto guard" );
		TGlobalExtensions.Assert( this, hit.A.Collider.IsAttackBox(), "Tentando defender uma caixa que não é de ataque" );
		TGlobalExtensions.Assert( this, hit.B.Collider.IsDefenseBox(), "Tentando defender com uma caixa que não é de defesa" );

		if( CurrentState.Guard <= 0 )
		{
			switch( PositionState )
			{
			case TPositionState.Ground:
				PlayAnimation( 9, false );
				break;
			case TPositionState.Ducking:
				PlayAnimation( 12, false );
				break;
			default:
				TGlobalExtensions.Assert( this, false, $"O personagem não está em um estado válido: {PositionState}" );
				break;
			}

			// Set before the damage, which updates its scaling.
			CurrentState.DamageState = new TPlayerDamageState()
			{
				DamageStartedOnTheGround = IsOnTheGround()
			};
			ApplyDamageAndGana( hit );
			ApplySpark( hit );

			CurrentState.State = TPlayerState.BlockConfirm;

			if( hit.A.Owner.IsPlayer )
			{
				Opponent.CurrentState.AttackState.HitConfirmed = true;
				Opponent.CurrentState.AttackState.BlockConfirmed = true;
			}

			ClearNeutralState();
			ClearMovement(); // reduz o tranco

			ApplyPause( hit );
			ApplyKnockback( hit );

			UpdateAnimation();
		}
	}
	#endregion
	#region debugging

	/// <summary>
	/// The frame is shown counting from 1. Paused fighters show the pause counter instead.
	/// </summary>
	public override string DebugDraw_GetDebugString()
	{
		var sb = new StringBuilder();

		if( CurrentState.IsPaused )
		{
			sb.AppendLine( $"Pausa: {CurrentState.PauseCounter}" );
		}
		else
		{
			sb.AppendLine( $"Frame: {CurrentState.CurrentFrame + 1:#00} / {CurrentState.CurrentAnimation.Duration:#00}" );
		}

		sb.AppendLine( $"HP: {CurrentState.Health:###0} Power: {CurrentState.Power:###0}" );
		sb.AppendLine( $"Guard: {CurrentState.Guard:###0} Elemental: {CurrentState.Elemental:###0}" );

		return sb.ToString();
	}

	/// <summary>
	/// The panel sits 20 pixels from the left for the local fighter and from the right edge for the
	/// remote one, 352×256 pixels, 40 down.
	/// </summary>
	public override void DebugDraw_OnGUI()
	{
		GUILayout.BeginArea( new Rect( IsLocal ? 20 : Screen.width - 350 - 20, 40, 352, 256 ) );

		GUILayout.BeginVertical();

		GUILayout.Label( DebugDraw_GetDebugString(), TGL.LeftAlignedStyle );

		GUILayout.EndVertical();
		GUILayout.EndArea();
	}
	#endregion

	#region Saúde

	public float MaxHealth => Parameters.MaxHealth;
	public float MaxDizzy => Parameters.MaxDizzy;
	/// <summary>
	/// Juggle points refilled after air recovery (109 ending) and at startup.
	/// </summary>
	public int MaxJuggle => 15;
	/// <summary>
	/// Dizzy when the bar is 0 or below, except for a dead fighter.
	/// </summary>
	public bool IsDizzy => IsDead == false && CurrentState.Dizzy <= 0;
	/// <summary>
	/// Set by RemoveHealth on a killing blow. While set, health, power, elemental and guard changes
	/// are ignored.
	/// </summary>
	protected bool ResourcesLock { get; set; }
	public bool IsUncouncious => ResourcesLock;
	/// <summary>
	/// Health at exactly 0 outside training. RemoveHealth clamps to 0, so that value is reached.
	/// </summary>
	public bool IsDead => CurrentState.Health == 0 && TSingleton<BraveryHUD>.Instance.trainingMode == false;

	/// <summary>
	/// Unlocks resources and refills guard. Health is not restored here.
	/// </summary>
	public void WakeUp()
	{
		TGlobalExtensions.Assert( this, IsUncouncious, "Tentando levantar um player que está inconciente" );
		ResourcesLock = false;
		CurrentState.Guard = MaxGuard;
	}

	/// <summary>
	/// Puts the fighter back to Idle and sets Reseted, so the next EndJump skips its landing work
	/// once.
	/// </summary>
	public void ResetPlayer()
	{
		ResourcesLock = false;
		CurrentState.Guard = MaxGuard;
		CurrentState.Reseted = true;
		ClearImpulse();
		Idle();
	}

	#endregion

	#region Gana

	public float MaxPower => Parameters.MaxPower;
	public float MaxElemental => Parameters.MaxElemental;

	public bool IsLastResorts => false;

	/// <summary>
	/// Costs are negative amounts: 0 or more always passes, and -500 needs at least 500 stored.
	/// </summary>
	public bool HasEnoughPower( float cost, float modifier = 1f ) => cost >= 0 || CurrentState.Power >= Math.Abs( cost );
	
	public bool HasEnoughElemental( float cost, float modifier = 1f ) => cost >= 0 || CurrentState.Elemental >= Math.Abs( cost );

	/// <summary>
	/// The multiplier for elemental paid on a cancel: the game's CancelationCost while the running
	/// attack is neither normal nor grapple, and 1 in every other case.
	/// </summary>
	public float CurrentCancelationCost
	{
		get
		{
			if( IsAttacking && ( CurrentState.AttackState.CurrentAttack.IsNormalOrGrapple == false ) )
				return TAssets.GetGameParameters().CancelationCost;
			return 1f;
		}
	}

	#endregion

	public float MaxGuard => Parameters.MaxGuard;
	public float DizzyRegen => Parameters.DizzyRegen;

	/// <summary>
	/// True only during the standing and crouching hit animations 100–105.
	/// </summary>
	public bool CanExecuteBreaker => InArray( CurrentAnimationId, 100, 101, 102, 103, 104, 105 );

	/// <summary>
	/// Full health, guard, dizzy and juggle, with empty power and elemental.
	/// </summary>
	protected void InitializeResources()
	{
		ResourcesLock = false;
		CurrentState.Health = MaxHealth;
		CurrentState.Power = 0;
		CurrentState.Elemental = 0;
		CurrentState.Guard = MaxGuard;
		CurrentState.Dizzy = MaxDizzy;
		CurrentState.Juggle = MaxJuggle;
	}

	/// <summary>
	/// Ignored while locked or when the HUD is not in the fighting status. Health is floored at 0.
	/// Only a killing hit at 0, outside training and with round time left, locks resources and
	/// starts the KO. Without kill, health can sit at 0 and the round goes on.
	/// </summary>
	public void RemoveHealth( float amount, bool kill )
	{
		if( ResourcesLock || TSingleton<BraveryHUD>.Instance.currentStatus != BraveryHUD.CurrentStatus.Fighting )
			return;

		CurrentState.Health -= amount;
		if( CurrentState.Health < 0 ) CurrentState.Health = 0;

		if( CurrentState.Health == 0 && !TSingleton<BraveryHUD>.Instance.trainingMode && TSingleton<BraveryHUD>.Instance.roundTime > 0 )
		{
			if( kill )
			{
				CurrentState.Health = 0;
				ResourcesLock = true;

				// An opponent animation in 400–499 turns the KO into a super finish: spark, defeat
				// voice, music at 0.1 volume, slow motion and the super KO banner. Other kills use
				// the end-of-round pause.
				if( Opponent.CurrentAnimationId >= 400 && Opponent.CurrentAnimationId <= 499 )
				{
					TSingleton<BraveryHUD>.Instance.WasSuperFinish = true;

					TSparks.CreateSpark( this, GameParameters.SuperFinishSpark );

					TSounds.CreateSounds( this, new[] { new TSoundParameters( Character + " Derrota" ) } );

					TSingleton<BraveryHUD>.Instance.backgroundMusic.volume = 0.1f;

					TSingleton<BraveryHUD>.Instance.Slow();
					TSingleton<BraveryHUD>.Instance.ShowKO( true );
				}
				else
				{
					TSingleton<BraveryHUD>.Instance.WasSuperFinish = false;

					DoEndOfRoundPause( false );

					TSingleton<BraveryHUD>.Instance.ShowKO( false );
				}
			}
		}
	}

	/// <summary>
	/// Has no effect once dizzy, and the bar is not floored. Dizzy 30 hit by 100 damage at the 0.5
	/// factor goes to -20.
	/// </summary>
	public void AddDizzy( float amount )
	{
		if( IsDizzy == false )
		{
			CurrentState.Dizzy -= amount * dizzyMul;
		}
	}

	/// <summary>
	/// Refills the bar and sets the state to Idle directly.
	/// </summary>
	public void RemoveDizzines()
	{
		CurrentState.Dizzy = MaxDizzy;
		CurrentState.State = TPlayerState.Idle;
	}

	/// <summary>
	/// Clamps power to 0..MaxPower and reports whether it changed. Example: 1400 + 300 with a 1500
	/// max gives 1500 and true, and a second +300 gives false.
	/// </summary>
	public bool AlterPower( float amount )
	{
		if( ResourcesLock || TSingleton<BraveryHUD>.Instance.currentStatus != BraveryHUD.CurrentStatus.Fighting )
			return false;

		var before = CurrentState.Power;
		if( amount != 0 )
		{
			CurrentState.Power += amount;
		}

		if( CurrentState.Power >= MaxPower )
		{
			CurrentState.Power = MaxPower;
		}
		else if( CurrentState.Power <= 0 )
		{
			CurrentState.Power = 0;
		}

		return !( before == CurrentState.Power );
	}

	
	/// <summary>
	/// Like AlterPower but scales the amount by modifier. It also refuses all changes after an
	/// attack has used elemental.
	/// </summary>
	public bool AlterElemental( float amount, float modifier = 1f )
	{
		if( ResourcesLock || TSingleton<BraveryHUD>.Instance.currentStatus != BraveryHUD.CurrentStatus.Fighting || CurrentState.IsElementalUsed )
			return false;

		var before = CurrentState.Elemental;
		if( amount != 0 )
		{
			CurrentState.Elemental += amount * modifier;
		}

		if( CurrentState.Elemental >= MaxElemental )
		{
			CurrentState.Elemental = MaxElemental;
		}
		else if( CurrentState.Elemental <= 0 )
		{
			CurrentState.Elemental = 0;
		}

		return !( before == CurrentState.Elemental );
	}
	
	/// <summary>
	/// Guard loss is triple the amount, floored at 0 (20 shield damage takes 60). Each call
	/// restarts the regeneration cooldown, which is a quarter as long in training.
	/// </summary>
	public void RemoveGuard( float amount )
	{
		TGlobalExtensions.Assert( this, amount >= 0, "Nunca se ganha guard" );
		if( ResourcesLock || TSingleton<BraveryHUD>.Instance.currentStatus != BraveryHUD.CurrentStatus.Fighting )
			return;

		CurrentState.Guard = Mathf.Max( 0, CurrentState.Guard - amount * 3 ); //Mutiplicador 3
		
	    if (TSingleton<BraveryHUD>.Instance.trainingMode)
	    {
	        CurrentState.guardRecoveryCooldown = GameParameters.GuardCooldownTime / 4;
	    }
	    else
	    {
	        CurrentState.guardRecoveryCooldown = GameParameters.GuardCooldownTime;
	    }
	}

	/// <summary>
	/// Called when guard regenerates after a break through Stop or when 119 reaches the floor.
	/// </summary>
	public void ResetGuard()
	{
		CurrentState.GuardBreaked = false;
		CurrentState.Guard = MaxGuard;
	}

	#region referências auxiliares

	public TPlayerController Controller { get; protected set; }
	public TPlayerVoice Voice { get; protected set; }
	/// <summary>
	/// Input and Opponent are picked by IsLocal from the static player and input references on
	/// every access.
	/// </summary>
	public TInputState Input => IsLocal ? TInput.LocalPlayerInputs : TInput.SecondPlayerInputs;
	public TPlayer Opponent => IsLocal ? TBehaviour.PlayerRemote : TBehaviour.PlayerLocal;

	/// <summary>
	/// Looked up by Character on every access, with no caching here.
	/// </summary>
	public TCharacterParameters Parameters => TAssets.GetCharacterParameters( Character );
	public TFlyingParameters FlyingParameters => Parameters.FlyingParameters;
	public TCrawlParameters CrawlParameters => Parameters.CrawlParameters;

	public TAttackParameters AttackParameters( TAttackType type )
	{
		return Parameters.GetAttackParameters( type );
	}

	public IEnumerable<TAttackParameters> Attacks
	{
		get
		{
			return Parameters.EnumerateAttacks();
		}
	}
	#endregion

	#region referências OverlapBox

	/// <summary>
	/// The fighters count as on top of each other when TMath.Similar puts their safe x positions
	/// within 0.5.
	/// </summary>
	public bool IsOnTopOfTheOpponent => TMath.Similar( SafePosition().x, Opponent.SafePosition().x, 0.5f );
	/// <summary>
	/// Facing the opponent means facing left when not the leftmost. Example: at x 100 against 0
	/// that means facing left. Overlapping fighters count as facing either way.
	/// </summary>
	public bool IsFacingTheOpponent => ( CurrentState.IsFacingLeft != IsTheLeftmostPlayer ) || IsOnTopOfTheOpponent;

	public bool IsTheLeftmostPlayer => SafePosition().x < Opponent.SafePosition().x;
	public bool IsTheRightmostPlayer => SafePosition().x > Opponent.SafePosition().x;
	/// <summary>
	/// Uses each fighter's LastDiffPosition, the side before the latest step, which ApplyKnockback
	/// checks before the current side.
	/// </summary>
	public bool WasTheLeftmostPlayer => CurrentState.LastDiffPosition.x < Opponent.CurrentState.LastDiffPosition.x;
	public bool WasTheRightmostPlayer => CurrentState.LastDiffPosition.x > Opponent.CurrentState.LastDiffPosition.x;
	public float DistanceToOpponnent => Math.Abs( CurrentState.Position.x - Opponent.CurrentState.Position.x );
	public float DistanceToOpponnent_Y => Math.Abs( CurrentState.Position.y - Opponent.CurrentState.Position.y );

	/// <summary>
	/// IsForward(true) is true when facing left, in which case the back wall is the right one.
	/// </summary>
	public float DistanceToBackWall =>
		IsForward( true ) ? TScene.RightWall - CurrentState.Position.x : CurrentState.Position.x - TScene.LeftWall;

	/// <summary>
	/// A direction is forward when it matches facing, so "left pressed" is forward for a fighter
	/// facing left.
	/// </summary>
	public bool IsForward( bool leftIsPressed )
	{
		return leftIsPressed == CurrentState.IsFacingLeft;
	}

	public bool IsBackward( bool leftIsPressed )
	{
		return !IsForward( leftIsPressed );
	}

	/// <summary>
	/// Left points toward the opponent unless this fighter is strictly the leftmost. At equal x,
	/// left counts as toward.
	/// </summary>
	public bool IsTowardsTheOpponent( bool leftIsPressed )
	{
		return leftIsPressed == !IsTheLeftmostPlayer;
	}

	public bool IsOppositeToTheOpponent( bool leftIsPressed )
	{
		return !IsTowardsTheOpponent( leftIsPressed );
	}
	#endregion

	#region estados do jogador

	/// <summary>
	/// Treats the fighter as still when TMath.Similar judges SpeedX close to 0 with tolerance 1.
	/// The two movement properties below check this as well.
	/// </summary>
	public bool IsStanding => TMath.Similar( CurrentState.SpeedX, 0f, 1f );
	public bool IsMovingForward => IsForward( CurrentState.SpeedX < 0 ) && !IsStanding;
	public bool IsMovingBackwards => IsBackward( CurrentState.SpeedX < 0 ) && !IsStanding;

	public bool IsIdle => CurrentState.State == TPlayerState.Idle;

	/// <summary>
	/// Counts as ducking in the Ducking state and also during crouch attack, crouch block and
	/// crouch hit animations, whatever the state.
	/// </summary>
	public bool IsDucking =>
		CurrentState.State == TPlayerState.Ducking ||
		DuckAttackAnimationPermissions.Contains( CurrentAnimationId ) ||
		IsDuckingAndBlocking ||
		IsDuckingAndTakingHit;

	public bool IsDashing => CurrentState.State == TPlayerState.Dashing;
	public bool IsRunning => IsDashing && CurrentState.CurrentDashType == TDashType.Running;

	public bool IsWalking => CurrentState.State == TPlayerState.Walking;
	public bool IsPreJumping => CurrentState.State == TPlayerState.PreJump;
	public bool IsJumping => CurrentState.State == TPlayerState.Jumping;
	public bool IsAttacking => CurrentState.State == TPlayerState.Attacking;
	/// <summary>
	/// Includes KnockedOut, so asserts and updates that ask for damage also accept a fighter lying
	/// down.
	/// </summary>
	public bool IsTakingDamage => CurrentState.State == TPlayerState.TakingDamage || CurrentState.State == TPlayerState.KnockedOut;
	public bool IsTakingDamageOnAir => InArray( CurrentAnimationId, 106, 107, 108, 109, 110, 111, 112, 113,
		122, 123, 124, 125, 132, 133, 134 );

	public bool IsKnockedOut => CurrentState.State == TPlayerState.KnockedOut;

	public bool IsBlocking => CurrentState.State == TPlayerState.BlockAlert ||
	                          CurrentState.State == TPlayerState.BlockConfirm ||
	                          CurrentState.State == TPlayerState.BlockStun;

	public bool IsCriticalState => CurrentState.State == TPlayerState.CriticalState;
	public bool IsDefeated => CurrentState.State == TPlayerState.Defeated;
	public bool IsSuper => CurrentState.AttackState?.CurrentAttack.IsSuper ?? false;
	public bool IsAirGrapple => CurrentState.AttackState?.CurrentAttack.IsAirGrapple ?? false;
	public bool NeedsAlternativeCamera => IsSuper || IsAirGrapple;
	public bool IsDuckingAndBlocking => InArray( CurrentAnimationId, 10, 11, 12 );
	public bool IsDuckingAndTakingHit => InArray( CurrentAnimationId, 104, 105 );
	public bool HasDashEnded => CurrentState.dashDurationCounter == 0;
	public bool HasJumpEnded => IsOnTheGround() && CurrentState.SpeedY <= 0;

	/// <summary>
	/// Checked in priority order: block confirm, air, knocked, crouching (including 206–209), then
	/// the damage animation groups while taking damage, and Ground otherwise.
	/// </summary>
	public TPositionState PositionState
	{
		get
		{
			if( CurrentState.State == TPlayerState.BlockConfirm )
			{
				return TPositionState.BlockConfirm;
			}
			else if( IsOnTheAir() )
			{
				return TPositionState.Air;
			}
			else if( IsKnockedOut )
			{
				return TPositionState.Knocked;
			}
			else if( IsDucking || InArray( CurrentAnimationId, 206, 207, 208, 209 ) )
			{
				return TPositionState.Ducking;
			}
			else if( IsTakingDamage )
			{
				if( KnockedDamageAnimations.Contains( CurrentAnimationId ) )
				{
					return TPositionState.Knocked;
				}
				else if( DuckingDamageAnimations.Contains( CurrentAnimationId ) )
				{
					return TPositionState.Ducking;
				}
				else if( AirDamageAnimations.Contains( CurrentAnimationId ) )
				{
					return TPositionState.Air;
				}
			}

			return TPositionState.Ground;
		}
	}
	#endregion

	#region referências auxiliares compostas

	public bool IsAttached => CurrentState.AttackState?.IsAttached ?? false;
	public bool CanDash( bool left ) => CurrentState.canDashCounter > 0 && CurrentState.canDashLeft == left;

	public bool CanJump => IsOnTheGround();
	public bool CanWallJump => false;
	public bool CanInpulseJump => CurrentState.canInpulseJumpCounter > 0;
	public bool CanRecover => CurrentState.canRecoverCounter > 0;

	/// <summary>
	/// On the ground while already attacking (a cancel), or when both the state and the animation
	/// are in the permission sets.
	/// </summary>
	public bool CanGroundAttack => IsOnTheGround()
	                               && ( IsAttacking
	                                    || ( GroundAttackStatePermissions.Contains( CurrentState.State )
	                                         && GroundAttackAnimationPermissions.Contains( CurrentAnimationId ) ) );

	/// <summary>
	/// Same as ground attacks, but false whenever a crouch attack is possible.
	/// </summary>
	public bool CanStandAttack => IsOnTheGround() 
	                              && !CanDuckAttack 
	                              && ( IsAttacking
	                                   || ( GroundAttackStatePermissions.Contains( CurrentState.State )
	                                        && GroundAttackAnimationPermissions.Contains( CurrentAnimationId ) ) );
  
	public bool CanDuckAttack => IsOnTheGround() && DuckAttackAnimationPermissions.Contains( CurrentAnimationId );

	public bool CanAirAttack => IsOnTheAir()
	                            && ( IsAttacking
	                                 || ( AirAttackStatePermissions.Contains( CurrentState.State )
	                                      && AirAttackAnimationPermissions.Contains( CurrentAnimationId ) ) );

	public bool CanKnockedAttack => IsKnockedOut
	                                && KnockedAttackStatePermissions.Contains( CurrentState.State )
	                                && KnockedAttackAnimationPermissions.Contains( CurrentAnimationId );

	public bool CanBlockConfirmAttack => IsBlocking
	                                     && BlockConfirmAttackStatePermissions.Contains( CurrentState.State )
	                                     && BlockConfirmAttackAnimationPermissions.Contains( CurrentAnimationId );

	/// <summary>
	/// An attack may declare two position states, and either one is enough.
	/// </summary>
	public bool CanAttack( TAttackParameters attack )
	{
		return CanAttack( attack.PositionState ) || CanAttack( attack.PositionState2 );
	}

	public bool CanAttack( TPositionState positionState )
	{
		switch( positionState )
		{
		case TPositionState.Undefined:
			return false;
		case TPositionState.Air:
			return CanAirAttack;
		case TPositionState.Stand:
			return CanStandAttack;
		case TPositionState.Ground:
			return CanGroundAttack;
		case TPositionState.Ducking:
			return CanDuckAttack;
		case TPositionState.Knocked:
			return CanKnockedAttack;
		case TPositionState.BlockConfirm:
			return CanBlockConfirmAttack;
		default:
			// Any enum value not listed above reports through Break and refuses the attack.
			TGlobalExtensions.Break( this, true, "Estado de posição inválido" );
			return false;
		}
	}

	/// <summary>
	/// Per-instance lookup sets. The fields are readonly, but the set contents can still be
	/// changed.
	/// </summary>
	public readonly HashSet<TPlayerState> GroundAttackStatePermissions = new()
	{
		TPlayerState.Idle, TPlayerState.Walking, TPlayerState.Ducking, TPlayerState.Dashing, TPlayerState.BlockAlert, TPlayerState.BlockFinish
	};

	public readonly HashSet<int> GroundAttackAnimationPermissions = new()
	{
		1, 2, 7, 8, 9, 13, 14, 19, 20, 25, 26
	};

	public readonly HashSet<int> DuckAttackAnimationPermissions = new()
	{
		3, 4, 5, 6, 10, 11, 12, 206, 207, 208, 209
	};

	public readonly HashSet<TPlayerState> AirAttackStatePermissions = new() { TPlayerState.Jumping, TPlayerState.BlockAlert };

	public readonly HashSet<int> AirAttackAnimationPermissions = new()
	{
		15, 16, 17, 18
	};

	public readonly HashSet<TPlayerState> KnockedAttackStatePermissions = new() { TPlayerState.KnockedOut };

	public readonly HashSet<int> KnockedAttackAnimationPermissions = new()
	{
		974
	};

	public readonly HashSet<TPlayerState> BlockConfirmAttackStatePermissions = new() { TPlayerState.BlockConfirm, TPlayerState.BlockStun };

	public readonly HashSet<int> BlockConfirmAttackAnimationPermissions = new()
	{
		302, 304, 306, 322, 324, 326, 342, 344, 346
	};

	public readonly HashSet<TPlayerState> BlockAlertStatePermissions = new()
	{
		TPlayerState.Idle,
		TPlayerState.Walking,
		TPlayerState.Ducking,
		TPlayerState.Dashing,
		TPlayerState.BlockFinish,
		TPlayerState.KnockedOut
	};

	public readonly HashSet<int> BlockAlertAnimationPermissions = new()
	{
		1, 2, 3, 4, 5, 9, 12, 14
	};

	public readonly HashSet<TPlayerState> BlockAlertAirStatePermissions = new()
	{
		TPlayerState.Jumping,
		TPlayerState.BlockFinish
	};

	public readonly HashSet<int> BlockAlertAirAnimationPermissions = new()
	{
		55, 56, 75, 76, 78, 79, 86, 88, 347
	};

	public readonly HashSet<int> GroundDamageAnimations = new()
	{
		100, 101, 102, 103
	};

	public readonly HashSet<int> DuckingDamageAnimations = new()
	{
		104, 105
	};

	public readonly HashSet<int> AirDamageAnimations = new()
	{
		106, 107, 108, 109, 110, 111, 112, 113, 166
	};

	public readonly HashSet<int> KnockedDamageAnimations = new()
	{
		114, 115, 116
	};

	public bool CanGroundBlockAlert => IsOnTheGround()
	                                   && BlockAlertStatePermissions.Contains( CurrentState.State )
	                                   && BlockAlertAnimationPermissions.Contains( CurrentAnimationId );

	public bool CanAirBlockAlert => IsOnTheAir()
	                                && BlockAlertAirStatePermissions.Contains( CurrentState.State )
	                                && BlockAlertAirAnimationPermissions.Contains( CurrentAnimationId );

	/// <summary>
	/// BlockStun always allows re-entering the alert. Ground and ducking positions need the
	/// opponent within 100 units and CanGroundBlockAlert. Any other position, and a distance of 100
	/// or more, gives false.
	/// </summary>
	public bool CanBlockAlert( TPositionState positionState )
	{
		if( CurrentState.State == TPlayerState.BlockStun )
			return true;

		if( positionState == TPositionState.Ground || positionState == TPositionState.Ducking )
			if (DistanceToOpponnent < 100 )
			return CanGroundBlockAlert;

		return false;
	}

	#endregion

	#region controller update

	/// <summary>
	/// Runs before the controller each frame unless the fighter is defeated. Input windows and the
	/// dash counter go down only while unpaused and stop at -1, and the attack frame moves on.
	/// ExtraFlip is dropped as soon as the fighter is not taking damage.
	/// </summary>
	public void PreControllerUpdate()
	{
		if( IsDefeated ) return;

		GameElementUpdate();

		if( CurrentState.IsPaused == false )
		{
			CurrentState.canDashCounter = Mathf.Max( -1, CurrentState.canDashCounter - 1 );
			CurrentState.canInpulseJumpCounter = Mathf.Max( -1, CurrentState.canInpulseJumpCounter - 1 );
			CurrentState.canRecoverCounter = Mathf.Max( -1, CurrentState.canRecoverCounter - 1 );
			CurrentState.dashDurationCounter = Mathf.Max( -1, CurrentState.dashDurationCounter - 1 );
			CurrentState.AttackState?.Update();
		}

		if( IsTakingDamage == false && CurrentState.ExtraFlip )
		{
			ClearAdditionalFlip( "Só pode haver extraFlip durante o takingDamage" );
		}
	}

	/// <summary>
	/// Runs after the controller. Movement runs while unpaused, or during block stun even if
	/// paused. Resources regenerate only outside the critical, attacking and damage states.
	/// Per-state upkeep and ReverseKnockback follow, EnforceConsistency clamps the results, and the
	/// animation advances only while unpaused.
	/// </summary>
	public void PostControllerUpdate()
	{
		if( IsDefeated ) return;

		if( !CurrentState.IsPaused || CurrentState.IsInBlockStun )
		{
			MovementUpdate();
		}

		ShakeUpdate();

		if( IsCriticalState == false && IsAttacking == false && IsTakingDamage == false )
		{
			ResourcesUpdate();
		}

		if( IsAttacking )
		{
			AttackingUpdate();
		}
		else if( IsIdle || IsDucking )
		{
			IdleOrDuckUpdate();
		}
		else if( IsWalking )
		{
			WalkingUpdate();
		}

		if( IsTakingDamage || (IsBlocking && CurrentState.DamageState != null ))
		{
			ReverseKnockback();
		}

		EnforceConsistency();

		if( CurrentState.IsPaused == false )
		{
			UpdateAnimation();
		}
	}

	/// <summary>
	/// Regenerates resources only while not blocking or hurt. Regeneration waits until the guard
	/// cooldown is -1, and each call lowers the cooldown by one down to -1.
	/// </summary>
	protected void ResourcesUpdate()
	{
		if( !IsBlocking && !IsTakingDamage )
		{
			if( CurrentState.guardRecoveryCooldown == -1 )
			{
				var guardFillRate = GameParameters.GuardFillrate;
				if( TSingleton<BraveryHUD>.Instance.trainingMode )
				{
					// In training the chosen option values cap health regeneration at 600 for one
					// side or both, otherwise at MaxHealth. At 2000 per second and a 1/60 delta
					// that adds about 33 per frame.
					if( IsLocal && ( TSingleton<BraveryHUD>.Instance.TrainingLifeOption == 4 || TSingleton<BraveryHUD>.Instance.TrainingLifeOption == 6 ) )
					{
						CurrentState.Health = Mathf.Min( CurrentState.Health + 2000 * TTime.DeltaTime, 600f );
					}
					else if( !IsLocal && ( TSingleton<BraveryHUD>.Instance.TrainingLifeOption == 5 || TSingleton<BraveryHUD>.Instance.TrainingLifeOption == 6 ) )
					{
						CurrentState.Health = Mathf.Min( CurrentState.Health + 2000 * TTime.DeltaTime, 600f );
					}
					else
					{
						CurrentState.Health = Mathf.Min( CurrentState.Health + 2000 * TTime.DeltaTime, MaxHealth );
					}

					if( IsLocal && ( TSingleton<BraveryHUD>.Instance.TrainingPowerOption == 3 || TSingleton<BraveryHUD>.Instance.TrainingPowerOption == 5 ) )
					{
						CurrentState.Power = Mathf.Min( CurrentState.Power + 500 * TTime.DeltaTime, MaxPower );
					}
					else if( !IsLocal && ( TSingleton<BraveryHUD>.Instance.TrainingPowerOption == 4 || TSingleton<BraveryHUD>.Instance.TrainingPowerOption == 5 ) )
					{
						CurrentState.Power = Mathf.Min( CurrentState.Power + 500 * TTime.DeltaTime, MaxPower );
					}

					if( IsLocal && ( TSingleton<BraveryHUD>.Instance.TrainingElementalOption == 3 || TSingleton<BraveryHUD>.Instance.TrainingElementalOption == 5 ) )
					{
						CurrentState.Elemental = Mathf.Min( CurrentState.Elemental + 500 * TTime.DeltaTime, MaxElemental );
					}
					else if( !IsLocal && ( TSingleton<BraveryHUD>.Instance.TrainingElementalOption == 4 || TSingleton<BraveryHUD>.Instance.TrainingElementalOption == 5 ) )
					{
						CurrentState.Elemental = Mathf.Min( CurrentState.Elemental + 500 * TTime.DeltaTime, MaxElemental );
					}

					// Guard refills at 500 per second in training and at GuardFillrate otherwise.
					CurrentState.Guard = Mathf.Min( CurrentState.Guard + 500 * TTime.DeltaTime, MaxGuard );
				}
				else
				{
					CurrentState.Guard = Mathf.Min( CurrentState.Guard + guardFillRate * TTime.DeltaTime, MaxGuard );
				}
			}

			CurrentState.guardRecoveryCooldown = Mathf.Max( CurrentState.guardRecoveryCooldown - 1, -1 );
		}
	}

	/// <summary>
	/// Late step: unless paused, the fighter named by the attachment's Master is glued to the
	/// other's anchor. Then the asserts run, and the transform is saved to LastPosition before the
	/// new Position + Offset is written.
	/// </summary>
	public void PostControllerLateUpdate()
	{
		if( IsDefeated ) return;
		
		if( CurrentState.IsPaused == false && IsAttached )
		{
			if( CurrentState.AttackState.CurrentNode.Attachment.Master == TAttachmentMaster.Player )
			{
				LinkGrappleAnchors();
			}
			else if( CurrentState.AttackState.CurrentNode.Attachment.Master == TAttachmentMaster.Opponent )
			{
				Opponent.LinkGrappleAnchors();
			}
		}

		ConsistencyCheck();

		CurrentState.LastPosition = transform.position;
		transform.position = CurrentState.Position + CurrentState.Offset;
	}

	/// <summary>
	/// Uses the non-forced turn, so idle and crouching fighters play 2 or 6 rather than flipping at
	/// once.
	/// </summary>
	protected void IdleOrDuckUpdate()
	{
		FlipTowardsTheOpponent( forced: false, "Se o personagem está parado, ele pode realizar o flip normalmente, caso necessário" );
	}

	/// <summary>
	/// After a side switch, the walk is re-issued in the direction the fighter is moving (SpeedX
	/// &lt; 0 is left).
	/// </summary>
	protected void WalkingUpdate()
	{
		if( IsFacingTheOpponent == false )
		{
			Walk( CurrentState.SpeedX < 0, true );
		}
	}

	/// <summary>
	/// Runs every event due up to the attack's current frame.
	/// </summary>
	private void AttackingUpdate()
	{
		foreach( TAttackEvent e in CurrentState.AttackState.GetEvents() )
		{
			ExecuteAttackEvent( e );
		}
	}

	/// <summary>
	/// Only for damage that began on the ground with the opponent also grounded. The fighter is
	/// pushed back inside the walls and the opponent is moved by the same correction times
	/// KBRModifier. Example: x -520 against a wall at -500 gives +20, and with 0.5 the opponent
	/// moves +10.
	/// </summary>
	protected void ReverseKnockback()
	{
		if( CurrentState.DamageState != null )
			if( CurrentState.DamageState.DamageStartedOnTheGround && Opponent.IsOnTheGround() )
			{
				Vector2 correction = Vector2.zero;

				if( CurrentState.Position.x < TScene.LeftWall )
				{
					correction = Vector2.right * ( TScene.LeftWall - CurrentState.Position.x );
				}
				else if( CurrentState.Position.x > TScene.RightWall )
				{
					correction = Vector2.left * ( CurrentState.Position.x - TScene.RightWall );
				}

				CurrentState.Position += correction;
				Opponent.CurrentState.Position += correction * CurrentState.DamageState.KBRModifier;
			}
	}

	/// <summary>
	/// Unattached fighters are clamped to SafePosition. The attack state exists only while
	/// attacking. The damage state exists only while hurt, blocking or dizzy, and never during 117,
	/// 1, 25 or 26.
	/// </summary>
	protected void EnforceConsistency()
	{
		if( IsAttached == false && Opponent.IsAttached == false )
		{
			CurrentState.Position = SafePosition();
		}

		CurrentState.AttackState = IsAttacking ? CurrentState.AttackState : null;
		CurrentState.DamageState = ( IsTakingDamage || IsBlocking || IsDizzy) && 
		                           (CurrentAnimationId != 117
		                           && CurrentAnimationId != 1
		                           && CurrentAnimationId != 25 && CurrentAnimationId != 26) ? CurrentState.DamageState : null;
	}

	/// <summary>
	/// Asserts only. A non-running dash needs a type and a counter of 0 or more. Outside dash and
	/// jump the type must be None and the counter -1. While jumping, the impulse window may stay
	/// open only against a wall. Critical state needs locked resources, and power must lie within
	/// 0..MaxPower.
	/// </summary>
	protected void ConsistencyCheck()
	{
		if( IsRunning == false )
		{
			if( IsDashing )
			{
				TGlobalExtensions.Assert( this, CurrentState.CurrentDashType != TDashType.None, "Inconsistência: está em dash, mas não tem o tipo do dash definido" );
				TGlobalExtensions.Assert( this, CurrentState.dashDurationCounter >= 0, "Inconsistência: está em dash, mas o dash já acabou" );
			}
			else if( !IsJumping && !IsPreJumping ) // caso o personagem nunca tenha tentado o dash, mas esteja no meio do move, o tipo do dash fica como none
			{
				TGlobalExtensions.Assert( this, CurrentState.CurrentDashType == TDashType.None, $"Inconsistência: se não está em dash, não é pra ter um dash definido: {CurrentState.State}" );
				TGlobalExtensions.Assert( this, CurrentState.dashDurationCounter == -1, $"Inconsistência: se não está em dash, o contador é pra estar parado: {CurrentState.dashDurationCounter}, {CurrentState.State}" );
			}
		}

		if( IsJumping )
		{
			TGlobalExtensions.Assert( this, !CanInpulseJump || IsOnTheWall_NoDeadzone(), "Inconsistência: a flag de pulo com impulso está ativada com o player já pulando. Isso só é possível na parede, com o impulso lateral" );
		}

		if( IsCriticalState )
		{
			TGlobalExtensions.Assert( this, IsUncouncious, "Em estado crítico sem estar inconciente" );
		}

		TGlobalExtensions.Assert( this, CurrentState.Power >= 0 && CurrentState.Power <= MaxPower, "A gana saiu do limite" );
	}
	#endregion

	/// <summary>
	/// Running state of one attack: its current node, a frame counter that restarts at each node,
	/// and that node's ordered event list with a cursor. HitConfirmed and BlockConfirmed are reset
	/// on each Advance, while HasCanceled stays true once set.
	/// </summary>
	[Serializable]
	public class TPlayerAttackingState
	{
		public TAttackParameters CurrentAttack { get; set; }
		public TAttackNode CurrentNode { get; set; }
		public string History { get; private set; }

		public bool HitConfirmed { get; set; } = false;
		public bool BlockConfirmed { get; set; } = false;
		public bool HitConnected => HitConfirmed && !BlockConfirmed;

		public bool CounterConfirmed { get; set; } = false;
		public bool HasCanceled { get; set; } = false;
		public bool TouchedTheGround { get; set; } = false;
		public bool TouchedTheWall { get; set; } = false;
		public bool IsAttached => CurrentNode.Attachment != null && CurrentNode.Attachment.Master != TAttachmentMaster.Release;
		public bool IsAttachmentMaster => IsAttached && CurrentNode.Attachment.Master == TAttachmentMaster.Player;

		public int CurrentFrame { get; private set; } = 0;
		public int CurrentEvent { get; private set; } = 0;

		public List<TAttackEvent> CurrentStateEventQueue { get; private set; }

		public TPlayerAttackingState( TAttackParameters attack, bool hasCanceled )
		{
			CurrentAttack = attack;
			CurrentNode = attack.InitialNode;
			HasCanceled = hasCanceled;

			SetEventsQueue( CurrentNode.Events );

			History = "Initial Node";

		}

		/// <summary>
		/// Called once per unpaused frame from PreControllerUpdate.
		/// </summary>
		public void Update()
		{
			CurrentFrame++;
		}

		public void OnPause()
		{
			CurrentFrame--;
		}

		/// <summary>
		/// Moves to the named node and restarts its frame and events. HasCanceled becomes true if
		/// the node counts as a cancel and never goes back to false. The node name is added to
		/// History.
		/// </summary>
		public void Advance( string nodeId )
		{
			CurrentNode = CurrentAttack.Nodes[nodeId];
			HitConfirmed = false;
			BlockConfirmed = false;
			CounterConfirmed = false;

			HasCanceled |= CurrentNode.CountAsCancel;
			SetEventsQueue( CurrentNode.Events );

			if( CurrentNode.DebugMessage != null )
			{
				TGlobalExtensions.Log( this, CurrentNode.DebugMessage );
			}

			History += ", " + CurrentNode.Name;
		}

		public void SetEventsQueue( List<TAttackEvent> queue )
		{
			CurrentStateEventQueue = queue;
			CurrentFrame = 0;
			CurrentEvent = 0;
		}

		/// <summary>
		/// Events before the given frame count as done. With events at 0, 3, 3, 7 and frame 3, the
		/// cursor goes to 1 so both frame-3 events run again.
		/// </summary>
		public void ResetQueueToFrame( int frame )
		{
			CurrentFrame = frame;
			CurrentEvent = CurrentStateEventQueue.Count( x => x.Frame < frame );
		}

		/// <summary>
		/// Lazy iterator: the cursor moves only after the caller has handled each event, and the
		/// loop stops at the first future event. Each event must be drained on its own frame. One
		/// left behind with a lower frame than CurrentFrame fails the assertion.
		/// </summary>
		public IEnumerable<TAttackEvent> GetEvents()
		{
			TGlobalExtensions.Assert( this, CurrentStateEventQueue != null, "A fila de eventos de ataque estava nula!" );
			while( CurrentEvent < CurrentStateEventQueue.Count )
			{
				TAttackEvent e = CurrentStateEventQueue[CurrentEvent];

				if( e.Frame > CurrentFrame )
				{
					break;
				}

				TGlobalExtensions.Assert( this, e.Frame == CurrentFrame, $"A ordem dos eventos de ataque não está crescente: {e.Frame} >= {CurrentFrame}" );

				yield return e;

				CurrentEvent++;
			}
		}

		/// <summary>
		/// Asks the current node whether the current frame allows a cancel.
		/// </summary>
		public bool CanCancel()
		{
			return CurrentNode.IsFrameCancelable( CurrentFrame );
		}

		public bool CanBeBlocked()
		{
			return CurrentNode.IsDefensable( CurrentFrame );
		}
	}

	/// <summary>
	/// Per-combo damage record. All three scales start at 1 (full damage), UpdateDamageScale lowers
	/// them hit by hit, and Hits adds up the box hit counts.
	/// </summary>
	[Serializable]
	public class TPlayerDamageState
	{
		public int Hits // QUANTOS HITS O ADVERSÁRIO ACERTOU NESTA SEQUÊNCIA?
		{
			get;
			set;
		}

		public bool DamageStartedOnTheGround
		{
			get;
			set;
		}

		public bool IsClash // ESTA SEQUÊNCIA VEIO DE UM CLASH?
		{
			get;
			set;
		}

		public float SavedSpeedX
		{
			get;
			set;
		}

		public float SavedSpeedY
		{
			get;
			set;
		}

		public float KBRModifier
		{
			get;
			set;
		}

		public float DamageScale_Normal // a sequência reduz percentualmente o dano do golpe? 1.0f = 100% do dano
		{
			get;
			set;
		}

		public float DamageScale_Special
		{
			get;
			set;
		}

		public float DamageScale_Super
		{
			get;
			set;
		}

		/// <summary>
		/// Any type not listed falls back to the Normal scale.
		/// </summary>
		public float DamageScale( TDamageType type )
		{
			switch( type )
			{
			case TDamageType.Super:
				return DamageScale_Super;
			case TDamageType.Special:
				return DamageScale_Special;
			case TDamageType.Normal:
				return DamageScale_Normal;
			default:
				return DamageScale_Normal;
			}
		}

		/// <summary>
		/// Rejects negative scales through the assert. Unlisted types write the Normal scale.
		/// </summary>
		public void ApplyDamageScale( TDamageType type, float value )
		{
			TGlobalExtensions.Assert( this, value >= 0, "Não pode haver damage scale negativo" );

			switch( type )
			{
			case TDamageType.Super:
				DamageScale_Super = value;
				return;
			case TDamageType.Special:
				DamageScale_Special = value;
				return;
			case TDamageType.Normal:
				DamageScale_Normal = value;
				return;
			default:
				DamageScale_Normal = value;
				return;
			}
		}

		public TPlayerDamageState()
		{
			DamageScale_Normal = 1;
			DamageScale_Special = 1;
			DamageScale_Super = 1;
		}
	}
}
