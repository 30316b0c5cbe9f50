/*
 * Generic contract for returning a copy typed as T.
 */
using System;

namespace Common.DataModel.Interfaces
{
    public interface ICloneable<T>
    {
        T Clone();
    }
}
