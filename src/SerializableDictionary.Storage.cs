/*
 * Storage that holds one value of type T in its public data field.
 */
using UnityEngine;

public static class SerializableDictionary
{
	public class Storage<T> : SerializableDictionaryBase.Storage
	{
		public T data;
	}
}
