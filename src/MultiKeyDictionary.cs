/*
 * A dictionary keyed by a first key, whose values are inner dictionaries keyed by a second key.
 */
using System.Collections.Generic;

public class MultiKeyDictionary<T1, T2, T3> : Dictionary<T1, Dictionary<T2, T3>>
{
    /// <summary>
    /// Reading any first key creates and stores an empty inner dictionary if none exists, so even a
    /// lookup adds an entry.
    /// </summary>
    new public Dictionary<T2, T3> this[T1 key]
    {
        get
        {
            if (!ContainsKey(key))
            {
                base.Add(key, new Dictionary<T2, T3>());
            }
            TryGetValue(key, out Dictionary<T2, T3> dic);
            return dic;
        }
    }
    /// <summary>
    /// Never creates entries; it returns false when the first key is absent.
    /// </summary>
    public bool ContainsKey(T1 key1, T2 key2)
    {
        TryGetValue(key1, out Dictionary<T2, T3> dic);
        if (dic == null)
            return false;

        return dic.ContainsKey(key2);
    }
}
