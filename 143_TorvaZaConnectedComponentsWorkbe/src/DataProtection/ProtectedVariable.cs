namespace TorvaZa.ConnectedComponentsWorkbench.Micro800DeviceDetailsDataModel.DataProtection
{
	using System;
	using System.Collections.Generic;

	/// <summary>
	/// This class encapsulates the details of Protected variables
	/// </summary>
	[Serializable]
	public class ProtectedVariable
	{
		/// <summary>
		/// Gets or sets the name of the variable
		/// </summary>
		public string Name { get; set; }
		/// <summary>
		/// Gets or sets the data type of the variable
		/// </summary>
		public string DataType { get; set; }
		/// <summary>
		/// Gets or sets the Datatype value of the variable
		/// </summary>
		public byte DataTypeValue 
		{
			get
			{
				return this.dataTypeValue;
			}
			// The backing field is written only when the value changes, which has the same effect
			// as writing it every time.
			set
			{
				if (this.dataTypeValue != value)
				{
					this.dataTypeValue = value;
				}
			}
		}
		/// <summary>
		/// Gets or sets the Total number of bytes of the variable
		/// </summary>
		public UInt16 TotalSize;
		/// <summary>
		/// Gets or sets the Dimensions of the variable
		/// </summary>
		public List<long> Dimensions { get; set; }
		/// <summary>
		/// Gets or sets the Virtual address of the variable
		/// </summary>
		public UInt16 VirtualAddress;
		/// <summary>
		/// Gets or sets the Valid flag of the variable
		/// </summary>
		public bool Valid { get; set; }
		/// <summary>
		/// Gets or sets the error message of the variable
		/// </summary>
		public string ErrorMsg { get; set; }
		/// <summary>
		/// Gets or sets the index of the variable
		/// </summary>
		public int Index { get; set; }
		private byte dataTypeValue;
	}
}
