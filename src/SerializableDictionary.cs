/*
 * Stores each value straight in the storage array with no wrapper, so TValue acts as both value
 * and storage type. The overrides give the base class index-based reads and writes for that array.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

[System.Serializable]
public class SerializableDictionary<TKey, TValue> : SerializableDictionaryBase<TKey, TValue, TValue>
{
    #region Constructors

    public SerializableDictionary() { }

    public SerializableDictionary(IDictionary<TKey, TValue> dict) : base(dict) { }

    protected SerializableDictionary(SerializationInfo info, StreamingContext context) : base(info, context) { }

    #endregion

    protected override TValue GetValue(TValue[] storage, int i)
    {
        return storage[i];
    }

    protected override void SetValue(TValue[] storage, int i, TValue value)
    {
        storage[i] = value;
    }
}
