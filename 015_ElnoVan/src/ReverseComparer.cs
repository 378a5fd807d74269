using System.Collections.Generic;

namespace ElnoVan
{
    /// <summary>
    /// A comparer that compares in reverse order of a given comparer.
    /// </summary>
    /// <typeparam name="T">The type of thing being compared.</typeparam>
    public class ReverseComparer<T> : IComparer<T>
    {
        /// <summary>
        /// Gets the default reverse comparer.
        /// </summary>
        /// <value>The default.</value>
        public static ReverseComparer<T> Default { get; private set; }
        static ReverseComparer()
        {
            // Built once per closed type T and wraps Comparer<T>.Default.
            Default = new ReverseComparer<T>(Comparer<T>.Default);
        }
        private IComparer<T> m_forwardComparer;

        /// <summary>
        /// Initializes a new instance of the <see cref="ReverseComparer&lt;T&gt;"/> class.
        /// </summary>
        /// <param name="forwardComparer">The forward comparer.</param>
        public ReverseComparer(IComparer<T> forwardComparer)
        {
            // No null check is made. A null comparer only fails when Compare is called.
            m_forwardComparer = forwardComparer;
        }

        /// <summary>
        /// Compares the specified x and y.
        /// </summary>
        /// <param name="x">The x.</param>
        /// <param name="y">The y.</param>
        /// <returns>int</returns>
        public int Compare(T x, T y)
        {
            // Negation flips the order. For example, a forward result of 1 becomes -1, while equal
            // items still return 0, so ties stay ties.
            return -m_forwardComparer.Compare(x, y);
        }
    }
}
