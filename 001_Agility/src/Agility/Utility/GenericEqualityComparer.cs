using System;
using System.Collections.Generic;

namespace Agility.Utility
{
    /// <summary>
    /// Equality by the given function. Every hash code is the same, so Distinct and the like
    /// hand every pair to the function.
    /// </summary>
    public class GenericEqualityComparer<T> : IEqualityComparer<T>
    {
        private readonly Func<T, T, bool> _equals;

        public GenericEqualityComparer(Func<T, T, bool> equals)
        {
            _equals = equals;
        }

        public bool Equals(T x, T y)
        {
            return _equals(x, y);
        }

        public int GetHashCode(T obj)
        {
            return 0;
        }
    }
}
