/*
 * Base contract for data getters: results of type T are published through the Data event, and
 * derived interfaces add their own SetParams.
 */
using System;

namespace DataGetters
{
    public interface IDataGetter<T>
    {
        event Action<T> Data;
    }
}
