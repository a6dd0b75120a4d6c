/*
 * Non-generic base for serializable sets, holding a HashSet subclass that exposes the
 * serialization constructor and an empty Storage base for wrapper types.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

public abstract class SerializableHashSetBase
{
    #region HashSet

    protected class HashSet<TValue> : System.Collections.Generic.HashSet<TValue> 
    {
        #region Constructors

        public HashSet() { }

        /// <summary>
        /// Public so code outside the subclass can rebuild a set from SerializationInfo, since the
        /// base HashSet constructor with this signature is protected.
        /// </summary>
        public HashSet(SerializationInfo info, StreamingContext context) : base(info, context) { }

        #endregion
    }

    #endregion

    #region Storage

    public abstract class Storage
    {

    } 

    #endregion
}
