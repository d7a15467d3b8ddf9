/*
 * A per-type singleton pool of Behaviour components, each on its own GameObject and parked
 * disabled under a holder transform. Start prefills 64 objects. GetObject pops one and reactivates
 * it, allocating 16 more when the stack is empty, and ReturnObject disables an object and pushes
 * it back. Holder and Objects exist only after Start, so getting or returning earlier fails.
 */
using System.Collections.Generic;

using UnityEngine;

public class TPool<T> : TSingleton<TPool<T>> where T : Behaviour
{
    #region Properties 

    public Transform       Holder  { get; private set; }
    public Stack<T>        Objects { get; private set; }

    #endregion

    private void Start()
    {
        Holder  = new GameObject(typeof(T).Name + " Pool").transform;
        Objects = new Stack<T>();
        AllocateObjects_Internal(64);
        Holder.parent = transform;
    }

    public static T GetObject()
    {
        return Instance.GetObject_Internal();
    }

    public static void ReturnObject(T obj)
    {
        Instance.ReturnObject_Internal(obj);
    }

    private void AllocateObjects_Internal(int n)
    {
        for (var k = 0; k < n; k++)
        {
            // New objects go through the same return path as used ones, so they start out
            // disabled, renamed and under the holder.
            var obj = new GameObject().AddComponent<T>();
            ReturnObject_Internal(obj);
        }
    }

    private T GetObject_Internal()
    {
        if (Objects.Count == 0)
        {
            AllocateObjects_Internal(16);
        }

        var obj = Objects.Pop();
        obj.enabled                   = true;
        obj.gameObject.SetActive(true);
        return obj;
    }

    private void ReturnObject_Internal(T obj)
    {
        obj.gameObject.name = "Pooled " + typeof(T).Name;
        obj.enabled         = false;

        obj.gameObject.SetActive(false);
        obj.transform.parent   = Holder;
        // Integer Random.Range excludes its maximum, so parked x runs from -100 to 99, at y = 500.
        obj.transform.position = new Vector3(Random.Range(-100, 100), 500f);

        Objects.Push(obj);
    }
}
