using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Reuses instances of a prefab: Rent gives an inactive one back active (or a new copy), Return puts it away inactive.
/// </summary>
public class ComponentPool<T> where T : Component
{
    private readonly T prefab;
    private readonly Transform parent;
    private readonly Stack<T> pool = new Stack<T>();

    public ComponentPool(T prefab, Transform parent = null)
    {
        this.prefab = prefab;
        this.parent = parent;
    }

    public T Rent()
    {
        T item = null;
        // Instances destroyed with their scene are skipped.
        while (item == null && pool.Count > 0)
            item = pool.Pop();
        if (item == null)
            item = Object.Instantiate(prefab, parent);
        item.gameObject.SetActive(true);
        return item;
    }

    public void Return(T item)
    {
        if (pool.Contains(item)) return;
        item.gameObject.SetActive(false);
        pool.Push(item);
    }
}
