/*
 * Compares weak keys by their stored hash first, then by whether each is alive, then by the
 * wrapped comparer on the targets.
 */
using System;
using System.Collections.Generic;

namespace ElnoVan
{
    internal class WeakEqualityComparer<T> : IEqualityComparer<WeakRefKey<T>>
        where T : class
    {
        private IEqualityComparer<T> m_comparer;

        public WeakEqualityComparer(IEqualityComparer<T> comparer)
        {
            m_comparer = comparer;
        }

        public bool Equals(WeakRefKey<T> x, WeakRefKey<T> y)
        {
            if (x.HashCode != y.HashCode)
            {
                return false;
            }
            // Reading the targets into locals keeps them alive through the liveness check and the
            // comparison.
            T targetX = x.Target;
            T targetY = y.Target;
            if (x.IsAlive != y.IsAlive)
            {
                return false;
            }

            return m_comparer.Equals(targetX, targetY);
        }

        public int GetHashCode(WeakRefKey<T> obj)
        {
            return obj.HashCode;
        }
    }
}
