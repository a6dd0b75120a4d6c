/*
 * A dictionary that Unity's serializer can store: the entries live in a dictionary at run time and
 * are kept as two parallel arrays, m_keys and m_values, for serialization. OnBeforeSerialize writes
 * the arrays from the dictionary; OnAfterDeserialize rebuilds the dictionary from them. Subclasses
 * say how a value is read from and written to a slot of the storage array.
 */
using System.Collections;
using System.Collections.Generic;
using System.Runtime.Serialization;
using UnityEngine;

[System.Serializable]
public abstract class SerializableDictionaryBase<TKey, TValue, TValueStorage> : SerializableDictionaryBase, IDictionary<TKey, TValue>, ISerializationCallbackReceiver
{
    [System.NonSerialized]
    private Dictionary<TKey, TValue> m_dict;
    [SerializeField]
    private TKey[] m_keys;
    [SerializeField]
    private TValueStorage[] m_values;

    #region Constructors

    public SerializableDictionaryBase()
    {
        m_dict = new Dictionary<TKey, TValue>();
    }

    public SerializableDictionaryBase(IDictionary<TKey, TValue> dict)
    {
        m_dict = new Dictionary<TKey, TValue>(dict);
        OnBeforeSerialize();
    }

    protected SerializableDictionaryBase(SerializationInfo info, StreamingContext context)
    {
        m_dict = new Dictionary<TKey, TValue>(info, context);
        OnBeforeSerialize();
    }

    #endregion

    protected abstract TValue GetValue(TValueStorage[] storage, int i);

    protected abstract void SetValue(TValueStorage[] storage, int i, TValue value);

    public void CopyFrom(IDictionary<TKey, TValue> dict)
    {
        Dict.Clear();
        foreach (var kvp in dict)
        {
            Dict[kvp.Key] = kvp.Value;
        }
        OnBeforeSerialize();
    }

    /// <summary>
    /// The run-time dictionary, rebuilt from the arrays when an object was filled without the
    /// constructor running.
    /// </summary>
    private Dictionary<TKey, TValue> Dict
    {
        get
        {
            if (m_dict == null)
            {
                OnAfterDeserialize();
            }
            return m_dict;
        }
    }

    #region ISerializationCallbackReceiver

    public void OnAfterDeserialize()
    {
        // A new dictionary rather than a cleared one, so a clone never shares the original's.
        m_dict = new Dictionary<TKey, TValue>();

        if (m_keys != null && m_values != null && m_keys.Length == m_values.Length)
        {
            for (int i = 0; i < m_keys.Length; ++i)
            {
                m_dict[m_keys[i]] = GetValue(m_values, i);
            }
        }
    }

    public void OnBeforeSerialize()
    {
        int n = Dict.Count;
        m_keys = new TKey[n];
        m_values = new TValueStorage[n];

        int i = 0;
        foreach (var kvp in Dict)
        {
            m_keys[i] = kvp.Key;
            SetValue(m_values, i, kvp.Value);
            ++i;
        }
    }

    #endregion

    #region IDictionary<TKey, TValue>

    public TValue this[TKey key]
    {
        get { return Dict[key]; }
        set { Dict[key] = value; }
    }

    public ICollection<TKey> Keys => Dict.Keys;
    public ICollection<TValue> Values => Dict.Values;
    public int Count => Dict.Count;
    public bool IsReadOnly => false;

    public void Add(TKey key, TValue value) => Dict.Add(key, value);
    public bool ContainsKey(TKey key) => Dict.ContainsKey(key);
    public bool Remove(TKey key) => Dict.Remove(key);
    public bool TryGetValue(TKey key, out TValue value) => Dict.TryGetValue(key, out value);
    public void Clear() => Dict.Clear();

    public void Add(KeyValuePair<TKey, TValue> item) => ((ICollection<KeyValuePair<TKey, TValue>>)Dict).Add(item);
    public bool Contains(KeyValuePair<TKey, TValue> item) => ((ICollection<KeyValuePair<TKey, TValue>>)Dict).Contains(item);
    public void CopyTo(KeyValuePair<TKey, TValue>[] array, int arrayIndex) => ((ICollection<KeyValuePair<TKey, TValue>>)Dict).CopyTo(array, arrayIndex);
    public bool Remove(KeyValuePair<TKey, TValue> item) => ((ICollection<KeyValuePair<TKey, TValue>>)Dict).Remove(item);

    public IEnumerator<KeyValuePair<TKey, TValue>> GetEnumerator() => Dict.GetEnumerator();
    IEnumerator IEnumerable.GetEnumerator() => Dict.GetEnumerator();

    #endregion
}
