/*
 * Immutable generic pair with value equality: two pairs are equal when both members are equal
 * under their default comparers. The hash code mixes both members, so equal pairs hash alike and
 * can be used as dictionary keys.
 */
using System;
using System.Collections.Generic;

/// <summary>
/// Структура, представляющая пару значений.
/// </summary>
/// <typeparam name="T1">Тип первого значения</typeparam>
/// <typeparam name="T2">Тип второго значения</typeparam>
public struct TPair<T1, T2>
{
	public T1 First { get; }
	public T2 Second { get; }

	public TPair(T1 first, T2 second)
	{
		First = first;
		Second = second;
	}

	public override bool Equals(object obj)
	{
		if (!(obj is TPair<T1, T2>))
		{
			return false;
		}

		var pair = (TPair<T1, T2>)obj;
		return EqualityComparer<T1>.Default.Equals(First, pair.First) &&
			   EqualityComparer<T2>.Default.Equals(Second, pair.Second);
	}

	public override int GetHashCode()
	{
		var hashCode = unchecked(-1030903623);
		// Each step multiplies the running value and then adds the next member's hash, so swapping
		// First and Second usually changes the result.
		hashCode = hashCode * -1521134295 + EqualityComparer<T1>.Default.GetHashCode(First);
		hashCode = hashCode * -1521134295 + EqualityComparer<T2>.Default.GetHashCode(Second);
		return hashCode;
	}

	public override string ToString()
	{
		return string.Format("({0}, {1})", First, Second);
	}
}
