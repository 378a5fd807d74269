/*
 * Holds the settings for one resource: names, primary and secondary IP addresses, resource number,
 * CRC, file paths, counters of added and updated branches and leaves, and three address-space
 * branch references. Every member is a plain get/set property with no validation. CompareTo
 * defines a sort order by ConfigName and then resource name, both compared ordinally and ignoring
 * case, so a sorted list groups entries by configuration.
 */
using System;

namespace ZalveLia.OPC.DA
{
	/// <summary>
	/// This class contains all parameters concerning a resource.
	/// </summary>
	internal class ResourceDescriptor : IComparable
	{
    /// <summary>
    /// String fields start as empty strings, so getters return an empty string, not null, until a
    /// setter assigns something else.
    /// </summary>
    private string driverName = "";
    private string configName = "";
    private string ipAddress = "";                     // Primary IP address.
    private string ipSecondary = "";                   // Secondary IP address.
    private string resCommId = "";                     // Resource ID(URL).
    private string resName = "";                       // Resource full name.

	/// <summary>
	/// Each descriptor gets its own instance, built with 16, which can be replaced through
	/// RsiParameter.
	/// </summary>
	private netParamRSI rsiParameter = new netParamRSI(16);

    private ushort resNumber = 0;                      // = resource number.
    private uint resCRC = 0;

    private string projectPath = "";                  // Everything is there. 
    private string symbolTablePath = "";
    private string complementSymbolPath = "";

    // The number of added & updated branches & leafs.
    private uint addedBranchCount = 0;
    /// <summary>
    /// These counters are only stored here; nothing in this class increments or resets them.
    /// </summary>
    private uint updatedBranchCount = 0;
    private uint addedLeafCount = 0;
    private uint updatedLeafCount = 0;

    /// <summary>
    /// The branch references stay null until they are assigned through their properties.
    /// </summary>
    ZalveLiaDaAddressSpaceElement resourceBranch;            // OPC variable list.
    ZalveLiaDaAddressSpaceElement resourceManagementBranch;
    ZalveLiaDaAddressSpaceElement resourceDRVBranch;
		

    public string DriverName
    {
      get 
      { 
        return (driverName); 
      }
      set 
      { 
        driverName = value; 
      }
    }

    public string ConfigName
    {
      get 
      { 
        return (configName); 
      }
      set 
      { 
        configName = value; 
      }
    }

    public string IpAddress
    {
      get 
      { 
        return (ipAddress); 
      }
      set 
      { 
        ipAddress = value; 
      }
    }

    public string IpSecondary
    {
      get 
      { 
        return (ipSecondary); 
      }
      set 
      { 
        ipSecondary = value; 
      }
    }

    public string ResCommId
    {
      get 
      { 
        return (resCommId); 
      }
      set 
      { 
        resCommId = value; 
      }
    }

    /// <summary>
    /// ResName and ConfigName are the only values CompareTo reads, so changing either one makes the
    /// descriptor's place in an already sorted list out of date.
    /// </summary>
    public string ResName
    {
      get 
      { 
        return (resName); 
      }
      set 
      { 
        resName = value; 
      }
    }

    public ushort ResNumber
    {
      get 
      { 
        return (resNumber); 
      }
      set 
      { 
        resNumber = value; 
      }
    }

    public uint ResCRC
    {
      get 
      { 
        return (resCRC); 
      }
      set 
      { 
        resCRC = value; 
      }
    }

    public netParamRSI RsiParameter
    {
      get 
      { 
        return(rsiParameter); 
      }
      set
      {
				rsiParameter = value;
      }
    }

    public string ProjectPath
    {
      get 
      { 
        return (projectPath); 
      }
      set 
      { 
        projectPath = value; 
      }
    }

    public string SymbolTablePath
    {
      get 
      { 
        return (symbolTablePath); 
      }
      set 
      { 
        symbolTablePath = value; 
      }
    }
    
    public string ComplementSymbolPath
    {
      get 
      { 
        return (complementSymbolPath); 
      }
      set 
      { 
        complementSymbolPath = value; 
      }
    }

    public uint AddedBranchCount
    {
      get 
      { 
        return (addedBranchCount); 
      }
      set 
      { 
        addedBranchCount = value; 
      }
    }
    
    public uint UpdatedBranchCount
    {
      get 
      { 
        return (updatedBranchCount); 
      }
      set 
      { 
        updatedBranchCount = value; 
      }
    }
    
    public uint AddedLeafCount
    {
      get 
      { 
        return (addedLeafCount); 
      }
      set 
      { 
        addedLeafCount = value; 
      }
    }
    
    public uint UpdatedLeafCount
    {
      get 
      { 
        return (updatedLeafCount); 
      }
      set 
      { 
        updatedLeafCount = value; 
      }
    }

    public ZalveLiaDaAddressSpaceElement ResourceBranch
    {
      get 
      { 
        return (resourceBranch); 
      }
      set 
      { 
        resourceBranch = value; 
      }
    }
    
    public ZalveLiaDaAddressSpaceElement ResourceManagementBranch
    {
      get 
      { 
        return (resourceManagementBranch); 
      }
      set 
      { 
        resourceManagementBranch = value; 
      }
    }
    
    public ZalveLiaDaAddressSpaceElement ResourceDRVBranch
    {
      get 
      { 
        return (resourceDRVBranch); 
      }
      set 
      { 
        resourceDRVBranch = value; 
      }
    }
    
		/// <summary>
		/// The constructor
		/// </summary>
    public ResourceDescriptor()
    {            
    }
		
		/// <summary>
		/// Function to handle sorting.
    /// Must implement this method for the IComparable interface.
		/// </summary>
		public int CompareTo(Object obj)
		{
      // Only another ResourceDescriptor is accepted. Any other type throws ArgumentException, and
      // so does a null argument, because null fails the is test.
      ResourceDescriptor rd = null;

      if (obj is ResourceDescriptor)
      {
        rd = (ResourceDescriptor)obj;
      }
      else
      {
        throw new ArgumentException("Object to compare is not a ResourceDescriptor."); 
      }

      if (rd == null) 
        return 1;

      // ConfigName decides first, and resName is checked only when the configurations are equal
      // ignoring case. For example, ("Cfg", "r2") against ("CFG", "R1") has equal configurations,
      // and "r2" sorts after "R1", so the result is 1. A null name set through a setter compares
      // lower than any string.
      if (String.Compare(this.ConfigName, rd.ConfigName, StringComparison.OrdinalIgnoreCase) < 0) 
        return -1;
      else if (String.Compare(this.ConfigName, rd.ConfigName, StringComparison.OrdinalIgnoreCase) == 0)
      {
        // Returns 0 when both names are equal, so such entries compare as equal.
        if (String.Compare(this.resName, rd.resName, StringComparison.OrdinalIgnoreCase) < 0) 
          return -1;
        else if (String.Compare(this.resName, rd.resName, StringComparison.OrdinalIgnoreCase) == 0)
          return 0;
        else
          return 1;
      }
      else
        return 1;
    }   
	}
}
