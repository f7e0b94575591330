/*
 * Adds a read-write value of generic type T to IRDSObject.
 */
using UnityEngine;

namespace rds
{
    public interface IRDSValue<T> : IRDSObject
    {
        T rdsValue {get; set;}
    }
}
