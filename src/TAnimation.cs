/*
 * Holds one character animation's data: per-layer sprite frame lists, typed collider arrays,
 * grapple anchors and events, each a keyframe with a start frame and a duration. The constructor
 * fills every array and list empty so that queries work on a fresh instance. InitializeAsset
 * merges the six collider arrays into AllColliders, loads each event's parameters and records
 * Loop. The GetHovered methods filter these by frame time, and ForceLoop and ResetForcedLoop
 * override Loop and then restore it.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;

[Serializable]
public class TAnimation : TAsset
{
	public int Id;
	public string AnimationName = "";
	public string Character = "";
	public int Duration;
	public bool Loop;
	public bool LoopAtTheLastFrame;
	public bool IsUIAnimation;

	/// <summary>
	/// One list per TAnimationLayer, indexed by the layer's enum value; the constructor sizes the
	/// array to Enum&lt;TAnimationLayer&gt;.Count.
	/// </summary>
	public List<TFrame>[] Frames;
	public TColliderSolid[] SolidBoxes;
	public TColliderBody[] BodyBoxes;
	public TColliderAttack[] MeleeBoxes;
	public TColliderAttack[] AttackBoxes;
	public TColliderGrapple[] GrappleBoxes;
	public TColliderDefense[] DefenseBoxes;
	public TGrappleAnchor[] GrappleAnchors;
	public TAnimationEvent[] Events;

	/// <summary>
	/// Built by InitializeAsset from the six collider arrays, with GrappleAnchors left out; until
	/// then it is empty, so GetHoveredColliders yields nothing.
	/// </summary>
	public List<TCollider> AllColliders;

	public TAnimation() : this("Nuno", "Stand", 1) { }

	public TAnimation(string character, string animationName, int animationId)
	{
		AnimationName = animationName;
		Character = character;
		Id = animationId;
		Frames = new List<TFrame>[Enum<TAnimationLayer>.Count];

		// Create an empty list for each layer
		for (int i = 0; i < Enum<TAnimationLayer>.Count; i++)
		{
			Frames[i] = new List<TFrame>();
		}

		SolidBoxes = new TColliderSolid[0];
		BodyBoxes = new TColliderBody[0];
		MeleeBoxes = new TColliderAttack[0];
		AttackBoxes = new TColliderAttack[0];
		GrappleBoxes = new TColliderGrapple[0];
		DefenseBoxes = new TColliderDefense[0];
		GrappleAnchors = new TGrappleAnchor[0];
		Events = new TAnimationEvent[0];
		AllColliders = new List<TCollider>(0);
	}

	public IEnumerable<TFrame> GetHoveredFrames(int time)
	{
		foreach (var layer in Frames)
		{
			// TimeOverlap is half-open: a frame with StartingFrame 4 and Duration 3 matches times
			// 4, 5 and 6 but not 7. Results come layer by layer in enum order.
			foreach (var frame in layer.Where(x => x.TimeOverlap(time)))
			{
				yield return frame;
			}
		}
	}

	public IEnumerable<TCollider> GetHoveredColliders(int time)
	{
		foreach (var c in AllColliders)
		{
			if (c.TimeOverlap(time))
				yield return c;
		}
	}

	public IEnumerable<TGrappleAnchor> GetHoveredGrappleAnchors(int time)
	{
		foreach (var c in GrappleAnchors)
		{
			if (c.TimeOverlap(time))
				yield return c;
		}
	}

	public IEnumerable<TAnimationEvent> GetHoveredEvents(int time)
	{
		foreach (var c in Events)
		{
			// Events match only on their exact start frame and ignore Duration, so an event
			// starting at 10 is returned for time 10 alone.
			if (c.StartingFrame == time)
				yield return c;
		}
	}

	public bool HasAnyAttackBox(int time)
	{
		// Only melee, grapple and generic attack boxes count here; solid, body and defense boxes
		// never make this true. The checks stop at the first match.
		return
			MeleeBoxes.Any(x => x.TimeOverlap(time)) ||
			GrappleBoxes.Any(x => x.TimeOverlap(time)) ||
			AttackBoxes.Any(x => x.TimeOverlap(time));
	}

	public override void InitializeAsset(string assetName)
	{
		base.InitializeAsset(assetName);

		// A new list is made on each call, so calling InitializeAsset again does not duplicate
		// colliders.
		AllColliders = new List<TCollider>();
		AllColliders.AddRange(SolidBoxes);
		AllColliders.AddRange(BodyBoxes);
		AllColliders.AddRange(MeleeBoxes);
		AllColliders.AddRange(AttackBoxes);
		AllColliders.AddRange(GrappleBoxes);
		AllColliders.AddRange(DefenseBoxes);

		// Load all custom data from assets
		foreach (var anEvent in Events)
			anEvent.LoadParameters();

		this.originalLoop = this.Loop;
	}

	public override string ToString()
	{
		return Id + " - " + AnimationName;
	}

	[JsonIgnore]
	private bool originalLoop;

	internal void ForceLoop()
	{
		// The current Loop is saved before forcing. A second call before ResetForcedLoop saves
		// true, and ResetForcedLoop then leaves Loop true.
		this.originalLoop = this.Loop;
		this.Loop = true;
	}

	internal void ResetForcedLoop()
	{
		this.Loop = this.originalLoop;
	}
}
