using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public static class Extensions
{
    /// <summary>
    /// Gets a component.  If component is not found, adds the component to the game objec
    /// </summary>
    /// <typeparam name="T">Any component that derives from MonoBehavior</typeparam>
    /// <param name="gameObject">The game object that should be looking for the component</param>
    public static T _GetOrAddComponent<T>(this GameObject gameObject) where T : Component
    {
        // Unity's overloaded == also catches destroyed objects, so this returns null for them too.
        if (gameObject == null)
        {
            Debug.LogError("Caller gameObject is null or has been destroyed!");
            return default;
        }

        var comp = gameObject.GetComponent<T>();
        if (comp == null)
        {
            comp = gameObject.AddComponent<T>();
        }
        return comp;
    }


    /// <summary>
    /// Builds a readable string from the list, one item per line.
    /// </summary>
    /// <param name="list"></param>
    public static string _ToNeatString<T>(this List<T> list)
    {

        // Every item, the last included, is followed by a newline; an empty list gives an empty
        // string.
        string currentItem = "";

        foreach (T item in list)
        {
            currentItem += item + "\n";
        }

        return currentItem;
    }


    /// <summary>
    /// Builds a readable string from the array, one item per line.
    /// </summary>
    /// <param name="arr"></param>
    public static string _ToNeatString(this Array arr)
    {
        string currentItem = "";
        foreach (object item in arr)
        {
            // Unlike the list version, each item ends with ",\n", the last one too.
            currentItem += item + ",\n";
        }
        return currentItem;
    }

    /// <summary>
    /// One "key = value" line per entry, in the dictionary's enumeration order.
    /// </summary>
    public static string _ToNeatString<TKey, TValue>(this Dictionary<TKey, TValue> dict)
    {
        string currentItem = "";
        foreach (var item in dict)
        {
            currentItem += item.Key + " = " + item.Value + "\n";
        }
        return currentItem;
    }
}
