/*
 * Timed grapple anchor point; GetRectangle gives an 18-by-18 box centered on X, Y.
 */
using System;

[Serializable]
public class TGrappleAnchor : TKeyframe
{
	public float X { get; set; }
	public float Y { get; set; }

	public TRectangle GetRectangle()
	{
		return new TRectangle(X - 9.0f, Y - 9.0f, X + 9.0f, Y + 9.0f);
	}

	public void Move(TPoint amount)
	{
		X += amount.X;
		Y += amount.Y;
	}
}
