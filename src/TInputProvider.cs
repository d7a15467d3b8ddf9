/*
 * Implementers return a TInputKeys flag set from ProvideKeys.
 */
using UnityEngine;
using System.Runtime.CompilerServices;

public interface TInputProvider
{
	TInputKeys ProvideKeys();
}
