using System.Collections;
using System.Collections.Generic;

/// <summary>
/// A queue open at both ends, kept in a ring buffer that doubles when full. Items are added at the
/// back and taken from the front; index 0 is the front (the oldest item) and enumeration runs from
/// front to back.
/// </summary>
public class TDeque<T> : IEnumerable<T>
{
    #region Fields

    private T[] items = new T[8];
    private int front;

    #endregion

    #region Properties

    public int Count { get; private set; }

    /// <summary>
    /// The item at position index counted from the front.
    /// </summary>
    public T this[int index] => items[(front + index) % items.Length];

    #endregion

    public void AddToBack(T item)
    {
        if (Count == items.Length)
        {
            Grow();
        }

        items[(front + Count) % items.Length] = item;
        Count++;
    }

    /// <summary>
    /// Takes the front item out and returns it.
    /// </summary>
    public T RemoveFromFront()
    {
        var item     = items[front];
        items[front] = default;
        front        = (front + 1) % items.Length;
        Count--;
        return item;
    }

    public void Clear()
    {
        System.Array.Clear(items, 0, items.Length);
        front = 0;
        Count = 0;
    }

    /// <summary>
    /// Copies the items in order into a buffer twice as large, so the front moves to 0.
    /// </summary>
    private void Grow()
    {
        var larger = new T[items.Length * 2];
        for (var k = 0; k < Count; k++)
        {
            larger[k] = this[k];
        }

        items = larger;
        front = 0;
    }

    public IEnumerator<T> GetEnumerator()
    {
        for (var k = 0; k < Count; k++)
        {
            yield return this[k];
        }
    }

    IEnumerator IEnumerable.GetEnumerator()
    {
        return GetEnumerator();
    }
}
