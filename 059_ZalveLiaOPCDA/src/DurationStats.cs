using System;

namespace ZalveLia.OPC.DA
{
	/// <summary>
	/// Summary description for DurationStatsClass.
	/// </summary>
	internal class DurationStats
	{
		private uint[] statEntries;
		/// <summary>
		/// This is the next slot to write. It wraps modulo capacity, so the oldest duration is
		/// overwritten.
		/// </summary>
		private uint index;

		private uint nbOfEntryAdded;
		private uint nbOfEntryInLastMinute;

		public uint capacity;

		public uint NbOfEntryAdded
		{
			get 
			{
				return this.nbOfEntryAdded;
			}
		}
		public uint NbOfEntryInLastMinute
		{
			get
			{
				return this.nbOfEntryInLastMinute;
			}
		}

		public uint Capacity
		{
			get
			{
				return this.capacity;
			}
		}

		public DurationStats(uint capacity)
		{
			this.capacity = capacity ;
			this.nbOfEntryAdded		= 0;
			this.nbOfEntryInLastMinute =0;
			// capacity must be above zero, because Add takes the index modulo capacity.
			this.statEntries =new uint[capacity]; //reference on an array made of all zero values
		}

		/// <summary>
		/// nbEntry adds to the per-minute count, but each call stores only one duration.
		/// </summary>
		public void Add(uint durationToAdd, uint nbEntry)
		{
			this.nbOfEntryAdded += nbEntry;

			this.statEntries[this.index] = durationToAdd;
			this.index++;
			this.index %= this.capacity;
		}

		/// <summary>
		/// Call this method every minute
		/// update the last minute stat and reset the entry counter
		/// </summary>
		public void SetMinuteUpdater()
		{
			// This moves the running count into the last-minute figure and starts a new minute at
			// zero.
			this.nbOfEntryInLastMinute = this.nbOfEntryAdded;
			this.nbOfEntryAdded		   =0;
		}


		/// <summary>
		/// 
		/// </summary>
		/// <returns>the min value of the stats array</returns>
		public uint GetMinimum()
		{
			// The scan stops at the first zero, which is treated as an unused slot, so {5, 3, 0,
			// 9} gives 3.
			uint ret = this.statEntries[0];

			foreach (uint val in this.statEntries)
			{
				if (val == 0)
					break;

				ret = Math.Min(ret, val);
			}

			return ret;
		}

		public uint GetMaximum()
		{
			uint ret = this.statEntries[0];

			foreach (uint val in this.statEntries)
			{				
				// The maximum covers every slot, including unused zero slots.
				ret = Math.Max(ret, val);							
			}			
			return ret;
		}

		public uint GetAverage()
		{
			uint sum	= 0;
			uint ret	= 0;
			uint n		= 0;
			// Only values before the first zero are summed and counted, with uint wraparound. For
			// example, {4, 6, 0, 8} gives 10 / 2 = 5.
			foreach (uint val in this.statEntries)
			{				
				sum += val;
				
				if (val <= 0)
					break;
				
				n ++;
			}

			//we crash if n = 0
			if (n > 0)
				{ret = sum / n;}
				
			return ret;
		}
	}
}
