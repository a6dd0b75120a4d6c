/*
 * A set that Unity's serializer can store. Only its type is here: StringHashSet names it, and
 * nothing fills or reads one.
 */
[System.Serializable]
public class SerializableHashSet<T> : SerializableHashSetBase
{
}
