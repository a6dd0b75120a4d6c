/*
 * Wraps each value in a TValueStorage object and keeps the value in its data field. The base class
 * works with an array of these wrappers, and the two overrides unwrap a value on read and wrap it
 * on write.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

[System.Serializable]
public class SerializableDictionary<TKey, TValue, TValueStorage> : SerializableDictionaryBase<TKey, TValue, TValueStorage>
    where TValueStorage : SerializableDictionary.Storage<TValue>, new()
{
    #region Constructors

    public SerializableDictionary() { }

    public SerializableDictionary(IDictionary<TKey, TValue> dict) : base(dict) { }

    protected SerializableDictionary(SerializationInfo info, StreamingContext context) : base(info, context) { }

    #endregion

    protected override TValue GetValue(TValueStorage[] storage, int i)
    {
        return storage[i].data;
    }

    protected override void SetValue(TValueStorage[] storage, int i, TValue value)
    {
        // Always puts a fresh wrapper in the slot instead of changing the one there, so a slot
        // that is still null never has to be handled.
        storage[i] = new TValueStorage { data = value };
    }
}
