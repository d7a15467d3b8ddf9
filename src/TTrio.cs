/*
 * Immutable generic triple with value equality: two trios are equal only when all three members
 * match under their default comparers. GetHashCode folds the three members' hashes into one, so
 * equal trios hash alike and can serve as dictionary or set keys.
 */
using System.Collections.Generic;

/// <summary>
/// Структура, представляющая тройку.
/// </summary>
/// <typeparam name="T1">Тип первого значения</typeparam>
/// <typeparam name="T2">Тип второго значения</typeparam>
/// <typeparam name="T3">Тип третьего значения</typeparam>
public struct TTrio<T1, T2, T3>
{
	public T1 First { get; }
	public T2 Second { get; }
	public T3 Third { get; }

	public TTrio(T1 first, T2 second, T3 third)
	{
		First = first;
		Second = second;
		Third = third;
	}

	public override bool Equals(object obj)
	{
		if (!(obj is TTrio<T1, T2, T3>))
		{
			return false;
		}

		var trio = (TTrio<T1, T2, T3>)obj;
		return EqualityComparer<T1>.Default.Equals(First, trio.First) &&
			   EqualityComparer<T2>.Default.Equals(Second, trio.Second) &&
			   EqualityComparer<T3>.Default.Equals(Third, trio.Third);
	}

	public override int GetHashCode()
	{
		// Starting from a fixed seed, each member's hash is added after the running value is
		// multiplied, so member order affects the result.
		var hashCode = unchecked(341329424);
		hashCode = hashCode * -1521134295 + EqualityComparer<T1>.Default.GetHashCode(First);
		hashCode = hashCode * -1521134295 + EqualityComparer<T2>.Default.GetHashCode(Second);
		hashCode = hashCode * -1521134295 + EqualityComparer<T3>.Default.GetHashCode(Third);
		return hashCode;
	}

	public override string ToString()
	{
		return string.Format("({0}, {1}, {2})", First, Second, Third);
	}
}
