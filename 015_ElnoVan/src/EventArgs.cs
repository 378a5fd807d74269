/*
 * Event data carrying one value of type T, fixed by the constructor and exposed read-only through
 * Value.
 */
namespace ElnoVan
{
	#region Using Directives...

	using System;
	using System.Diagnostics;

	#endregion

	[DebuggerStepThrough]
	public class EventArgs<T> : EventArgs
	{
		readonly T m_value;

		public T Value
		{
			get { return m_value; }
		}

		public EventArgs(T value)
		{
			m_value = value;
		}
	}
}
