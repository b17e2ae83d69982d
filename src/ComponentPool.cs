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

    public ComponentPool(T prefab, Transform parent)
    {
        this.prefab = prefab;
        this.parent = parent;
    }

    public T Rent()
    {
        var item = pool.Count > 0 ? pool.Pop() : Object.Instantiate(prefab, parent);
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
