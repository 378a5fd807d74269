/*
 * Defines small EventArgs types carrying an id, an id with a name, or an id with a number. Also
 * defines EventHelper.Fire, which raises an event by calling each subscriber one at a time.
 */
using System;
using System.Windows.Forms;

namespace JALROTIX.CommonLibrary.Designtime.Events
{
	public class IdEventArgs : EventArgs
	{
		public IdEventArgs(int id)
		{
			Id = id;
		}
		public int Id 
		{
			get;
			set;
		}
	}

	public class NameEventArgs : EventArgs
	{
		public NameEventArgs(int id, string name)
		{
      Id = id;
      Name = name;
		}
    public int Id
    {
      get;
      set;
    }
    public string Name
    {
      get;
      set;
    }
	}

	public class NumberEventArgs : EventArgs
	{
    public NumberEventArgs(int id, int number)
    {
      Id = id;
      Number = number;
    }
    public int Id
    {
      get;
      set;
    }
    public int Number
    {
      get;
      set;
    }
	}

	public static class EventHelper
	{
		public static void Fire<T>(EventHandler<T> del, object sender, T args) where T : EventArgs
		{
			if (del == null)
			{
				return;
			}

			// Taking the invocation list lets each subscriber be called on its own instead of
			// invoking the multicast delegate in one call.
			Delegate[] subscribers = del.GetInvocationList();

			foreach (var eventSubscriber in subscribers)
			{
				// Each handler runs in its own try block, so an exception from one is discarded
				// and the remaining handlers still run.
				try
				{
					eventSubscriber.DynamicInvoke(sender, args);
				}
				catch
				{
				}
			}
		}
	}
}
