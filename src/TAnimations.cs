/*
 * Asset wrapper around a plain array of animations.
 */
using System;

[Serializable]
public class TAnimations : TAsset
{
	public TAnimations()
	{
	}

	public TAnimation[] elements;
}
