/*
 * A set that Unity's serializer can store: the values live in a hash set at run time and are kept
 * as the m_keys array for serialization. OnBeforeSerialize writes the array from the set;
 * OnAfterDeserialize rebuilds the set from it.
 */
using System.Collections;
using System.Collections.Generic;
using System.Runtime.Serialization;
using UnityEngine;

[System.Serializable]
public class SerializableHashSet<T> : SerializableHashSetBase, ISet<T>, ISerializationCallbackReceiver
{
    [System.NonSerialized]
    private HashSet<T> m_hashSet;
    [SerializeField]
    private T[] m_keys;

    #region Constructors

    public SerializableHashSet()
    {
        m_hashSet = new HashSet<T>();
    }

    public SerializableHashSet(ISet<T> set)
    {
        m_hashSet = new HashSet<T>();
        CopyFrom(set);
    }

    protected SerializableHashSet(SerializationInfo info, StreamingContext context)
    {
        m_hashSet = new HashSet<T>(info, context);
        OnBeforeSerialize();
    }

    #endregion

    public void CopyFrom(ISet<T> set)
    {
        Set.Clear();
        foreach (var value in set)
        {
            Set.Add(value);
        }
        OnBeforeSerialize();
    }

    /// <summary>
    /// The run-time set, rebuilt from the array when an object was filled without the constructor
    /// running.
    /// </summary>
    private HashSet<T> Set
    {
        get
        {
            if (m_hashSet == null)
            {
                OnAfterDeserialize();
            }
            return m_hashSet;
        }
    }

    #region ISerializationCallbackReceiver

    public void OnAfterDeserialize()
    {
        // A new set rather than a cleared one, so a clone never shares the original's.
        m_hashSet = new HashSet<T>();

        if (m_keys != null)
        {
            for (int i = 0; i < m_keys.Length; ++i)
            {
                m_hashSet.Add(m_keys[i]);
            }
        }
    }

    public void OnBeforeSerialize()
    {
        m_keys = new T[Set.Count];
        Set.CopyTo(m_keys);
    }

    #endregion

    #region ISet<T>

    public int Count => Set.Count;
    public bool IsReadOnly => false;

    public bool Add(T item) => Set.Add(item);
    void ICollection<T>.Add(T item) => Set.Add(item);
    public void Clear() => Set.Clear();
    public bool Contains(T item) => Set.Contains(item);
    public void CopyTo(T[] array, int arrayIndex) => Set.CopyTo(array, arrayIndex);
    public bool Remove(T item) => Set.Remove(item);

    public void ExceptWith(IEnumerable<T> other) => Set.ExceptWith(other);
    public void IntersectWith(IEnumerable<T> other) => Set.IntersectWith(other);
    public bool IsProperSubsetOf(IEnumerable<T> other) => Set.IsProperSubsetOf(other);
    public bool IsProperSupersetOf(IEnumerable<T> other) => Set.IsProperSupersetOf(other);
    public bool IsSubsetOf(IEnumerable<T> other) => Set.IsSubsetOf(other);
    public bool IsSupersetOf(IEnumerable<T> other) => Set.IsSupersetOf(other);
    public bool Overlaps(IEnumerable<T> other) => Set.Overlaps(other);
    public bool SetEquals(IEnumerable<T> other) => Set.SetEquals(other);
    public void SymmetricExceptWith(IEnumerable<T> other) => Set.SymmetricExceptWith(other);
    public void UnionWith(IEnumerable<T> other) => Set.UnionWith(other);

    public IEnumerator<T> GetEnumerator() => Set.GetEnumerator();
    IEnumerator IEnumerable.GetEnumerator() => Set.GetEnumerator();

    #endregion
}
