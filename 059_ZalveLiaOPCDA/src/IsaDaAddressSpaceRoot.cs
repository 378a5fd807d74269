/*
 * Resolves OPC item IDs requested by clients against a table of known address-space elements, and
 * builds child items on the fly for suffix and bit-index syntax. QueryAddressSpaceElementData
 * first classifies the ID by its last segment. It then checks the would-be parent through
 * FindDaAddressSpaceElementData (retrying with DefaultProjectName as prefix) and
 * ValidateBitFieldRange. Only then, under a static lock, does it return a copy of a stored
 * element, a bare node, a new child element, or a placeholder with an error code. The elements
 * table must be filled before queries for any lookup to succeed.
 */
using System;
using System.Collections;

using Softing.OPCToolbox;
using Softing.OPCToolbox.Server;

namespace ZalveLia.OPC.DA
{
  public class IsaDaAddressSpaceRoot : DaAddressSpaceRoot
  {
    /// <summary>
    /// Static, so one lock is shared by every instance; only the lookup-and-create section of
    /// QueryAddressSpaceElementData takes it, and the name classification before it runs unlocked.
    /// </summary>
    private static readonly object SyncRoot = new object ();

    /// <summary>
    /// FindDaAddressSpaceElementData lower-cases the key it searches and strips its spaces, so an
    /// entry is found only if stored under that same normalized form. While the table is empty,
    /// QueryAddressSpaceElementData also skips its rejection log.
    /// </summary>
    public Hashtable elements = new Hashtable ();

    public IsaProType BooleanType
    {
      get;
      set;
    }

    /// <summary>
    /// Prefix tried when an ID is not found as given: with "Proj" set, a request for "Var" is
    /// retried as "Proj.Var". Null disables every such retry.
    /// </summary>
    private string defaultProjectName;

    public string DefaultProjectName
    {
      get { return defaultProjectName; }
      set { defaultProjectName = value; }
    }

    public IsaDaAddressSpaceRoot (EnumAddressSpaceType type) : base (type)
    { }

    /// <summary>
    /// find the element of ID anElementID in the element table
    /// </summary>
    /// <param name="anElementID">the name of the element to find</param>
    /// <param name="childrenList">the ArrayList of the element's children</param>
    /// <returns>the found element or null</returns>
    AddressSpaceElement FindDaAddressSpaceElementData (
     string anElementID, ArrayList childrenList)
    {
      // element ID must never include a space (except in "var[   29]")
      string tmpElementID = anElementID.Replace (" ", "");

      // Example: "Proj.Arr[ 29]" is looked up as "proj.arr[29]". A missing key gives null from the
      // Hashtable, and the as-cast also gives null for a value of another type, so callers see
      // null in both cases.
      return elements[tmpElementID.ToLowerInvariant ()] as ZalveLiaDaAddressSpaceElement;
    }

    /// <summary>
    /// Queries the element for identifier.
    /// </summary>
    /// <param name="anElementID">A element ID.</param>
    /// <param name="anAddressSpaceElement">The address space element.</param>
    public override int QueryAddressSpaceElementData (string anElementID,
      out AddressSpaceElement anAddressSpaceElement)
    {
      // init output
      anAddressSpaceElement = null;

      // Set when the ID names a derived child of an existing element (a __LS, __PV or __LV suffix,
      // or a bit index) rather than a stored element; the parent checks below may clear it again.
      bool validChildAskedFor = false;
      bool IsLSVariable = false;
      bool bitAccessSyntax = false;

      // byte.TryParse leaves this at 0 and fails for non-numeric text or values over 255, so
      // "A.B.300" is not treated as bit access.
      byte bitFieldIndex = 0;

      // name composition test

      if ( anElementID.LastIndexOf (".") != -1 ) {
        // Only all-upper or all-lower suffixes match; a mixed form such as "__Ls" falls through to
        // the later checks.
        if ( anElementID.EndsWith ("__LS") || anElementID.EndsWith ("__ls") ) {

          validChildAskedFor = true;
          IsLSVariable = true;
        }
        else if ( anElementID.EndsWith ("__PV") || anElementID.EndsWith ("__pv") ) {

          validChildAskedFor = true;
        }
        else if ( anElementID.EndsWith ("__LV") || anElementID.EndsWith ("__lv") ) {

          validChildAskedFor = true;
        }
        else if ( anElementID.Contains ("__pv_") || anElementID.Contains ("__PV_") ) {

          // Takes the text after the last underscore as the bit index: "A.B__pv_3" gives 3.
          string StringBitFieldIndex = anElementID.Substring (anElementID.LastIndexOf ("_") + 1);
          bool success = byte.TryParse (StringBitFieldIndex, out bitFieldIndex);
          if ( success == true ) {
            validChildAskedFor = true;
            bitAccessSyntax = true;
          }
        }
        else if ( anElementID.Length > anElementID.LastIndexOf (".") + 1 ) {

          // Plain dotted bit syntax: "A.B.7" gives index 7 on parent "A.B". A non-numeric last
          // segment such as "A.B.Name" leaves the ID to be handled as an ordinary lookup.
          String StringBitFieldIndex = anElementID.Substring (anElementID.LastIndexOf (".") + 1);
          bool success = byte.TryParse (StringBitFieldIndex, out bitFieldIndex);
          if ( success == true ) {
            validChildAskedFor = true;
            bitAccessSyntax = true;
          }
        }
      }

      if ( validChildAskedFor ) {
        // The parent is the ID up to its last dot; the dot test above guarantees LastIndexOf is
        // not -1 here.
        ZalveLiaDaAddressSpaceElement parentelement =
              FindDaAddressSpaceElementData (anElementID.Substring (0, anElementID.LastIndexOf (".")),
                Softing.OPCToolbox.Server.Application.Instance.DaAddressSpaceRoot.GetChildren ()) as ZalveLiaDaAddressSpaceElement;

        // The prefixed whole ID is built first and then cut at its last dot, so "Var.7" with
        // project "P" looks for parent "P.Var".
        if ( defaultProjectName != null && parentelement == null ) {

          // try to find parent with default project name instead
          string defaultProjectParent = defaultProjectName + "." + anElementID;

          parentelement =
              FindDaAddressSpaceElementData (defaultProjectParent.Substring (0, defaultProjectParent.LastIndexOf (".")),
                Softing.OPCToolbox.Server.Application.Instance.DaAddressSpaceRoot.GetChildren ()) as ZalveLiaDaAddressSpaceElement;

        }


        if ( parentelement != null ) {
          // Block-typed parents never get synthesized children, and a substituted parent accepts
          // only bit access, not the __LS, __PV or __LV suffixes.
          if ( parentelement.IsaVarObjectType.PlcType == IsaVariableIXLSimpleType.IsaBlock ) {
            validChildAskedFor = false;
          }
          if ( parentelement.isSubstituted && bitAccessSyntax == false ) {
            validChildAskedFor = false;
          }
        }

        else {
          // Without a parent the ID cannot be a derived child, so it can only match a stored
          // element.
          validChildAskedFor = false;
        }
      }

      if ( validChildAskedFor ) {
        if ( bitAccessSyntax ) {

          // The parent is looked up again, with the same default-project retry, to read its PLC
          // type for the range check.
          ZalveLiaDaAddressSpaceElement parentelement =
            FindDaAddressSpaceElementData (anElementID.Substring (0, anElementID.LastIndexOf (".")),
            Softing.OPCToolbox.Server.Application.Instance.DaAddressSpaceRoot.GetChildren ()) as ZalveLiaDaAddressSpaceElement;

          if ( defaultProjectName != null && parentelement == null ) {

            // try to find parent with default project name instead
            string defaultProjectParent = defaultProjectName + "." + anElementID;

            parentelement =
                FindDaAddressSpaceElementData (defaultProjectParent.Substring (0, defaultProjectParent.LastIndexOf (".")),
                Softing.OPCToolbox.Server.Application.Instance.DaAddressSpaceRoot.GetChildren ()) as ZalveLiaDaAddressSpaceElement;

          }

          if ( parentelement != null ) {
            // A bit index beyond the parent type's width, or any bit on a non-integer type, clears
            // the child flag; for example, bit 16 on an INT parent.
            if ( ValidateBitFieldRange (bitFieldIndex, parentelement.IsaVarObjectType.PlcType) == false ) {
              validChildAskedFor = false;
            }

          }
          else {
            validChildAskedFor = false;
          }
        }
      }

      // Lookup and element creation are serialized across all instances through the static
      // SyncRoot.
      lock ( SyncRoot ) {
        // call base method
        anAddressSpaceElement = FindDaAddressSpaceElementData (anElementID, Softing.OPCToolbox.Server.Application.Instance.DaAddressSpaceRoot.GetChildren ());
        if ( defaultProjectName != null && anAddressSpaceElement == null ) {

          // try to find parent with default project name instead
          string defaultProjectParent = defaultProjectName + "." + anElementID;

          // Here the full ID is prefixed, not its parent: "Var" becomes "P.Var".
          anAddressSpaceElement = FindDaAddressSpaceElementData (defaultProjectParent, Softing.OPCToolbox.Server.Application.Instance.DaAddressSpaceRoot.GetChildren ());
        }

        if ( anAddressSpaceElement != null ) {

          // A stored element requested with valid child syntax is returned unchanged; otherwise a
          // fresh element is built for the reply.
          if ( validChildAskedFor == false ) {

            ZalveLiaDaAddressSpaceElement newElement = ((MyCreator)Softing.OPCToolbox.Server.Application.Instance.Creator).CreateMyDaAddressSpaceElement ();

            bool isCompleteResearchNeeded = false;
            String elementID = ((DaAddressSpaceElement)anAddressSpaceElement).ItemId;
            // IDs with an array index always take the copy branch below, and have their spaces
            // removed before the comparison.
            if ( elementID.Contains ("[") ) {
              isCompleteResearchNeeded = true;

              // has been added to dictionay later with no space
              // without doing this, will add the item twice
              elementID = elementID.Replace (" ", "");
            }
            //doing at every time degrade performance
            if ( (String.Equals (anElementID, elementID) == false && String.Equals (anElementID, elementID, StringComparison.InvariantCultureIgnoreCase)) || isCompleteResearchNeeded ) {
              // Reached when the stored ID differs from the request only in letter case, or holds
              // an array index. The new element takes all properties of the stored one but uses
              // the request's own ID, and its last segment as name: stored "Proj.Var" requested as
              // "proj.var" gives name "var" and ItemId "proj.var".
              ZalveLiaDaAddressSpaceElement element = (ZalveLiaDaAddressSpaceElement)anAddressSpaceElement;
              newElement.AccessRights = element.AccessRights;
              newElement.BitFieldPosition = element.BitFieldPosition;
              newElement.CommElement = element.CommElement;
              newElement.Datatype = element.Datatype;
              newElement.ElementOriginalType = element.ElementOriginalType;
              newElement.HasChildren = element.HasChildren;
              newElement.IoMode = element.IoMode;
              newElement.IsaNetwork = element.IsaNetwork;
              newElement.IsaProjectElement = element.IsaProjectElement;
              newElement.IsaRSIParameter = element.IsaRSIParameter;
              newElement.IsaTargetIp = element.IsaTargetIp;
              newElement.IsaTargetResNb = element.IsaTargetResNb;
              newElement.IsaVarIXLSimpleType = element.IsaVarIXLSimpleType;
              newElement.IsaVarMemory = element.IsaVarMemory;
              newElement.IsaVarObjectType = element.IsaVarObjectType;
              newElement.IsaVarPhysicalVa = element.IsaVarPhysicalVa;
              newElement.IsaVarSize = element.IsaVarSize;
              newElement.IsaVarVa = element.IsaVarVa;
              newElement.IsaVarVaIndirect = element.IsaVarVaIndirect;
              newElement.IsaVarVaOffsetIndirect = element.IsaVarVaOffsetIndirect;
              newElement.IsaBlockVa = element.IsaBlockVa;

              newElement.Name = anElementID.Substring (anElementID.LastIndexOf (".") + 1);

              newElement.ItemId = anElementID;
              m_elements.Add (newElement.UserData, newElement);
            }
            else
            {
              // Otherwise, including an exact match, the reply is a bare node with no I/O that
              // reports children, named by the whole requested ID; none of the stored element's
              // properties are carried over.
              newElement.Name = anElementID;
              newElement.IoMode = EnumIoMode.NONE;
              newElement.HasChildren = true;
            }

            anAddressSpaceElement = newElement;
          }

          // Success is reported for any found element, whether it is returned as stored or
          // rebuilt.
          return 0;
        }

        if ( validChildAskedFor ) {
          // The ID is not stored but is a valid derived child: the parent is found again, with the
          // same prefix retry, to seed the new element.
          ZalveLiaDaAddressSpaceElement parentElement =
            FindDaAddressSpaceElementData (anElementID.Substring (0, anElementID.LastIndexOf (".")),
            Softing.OPCToolbox.Server.Application.Instance.DaAddressSpaceRoot.GetChildren ()) as ZalveLiaDaAddressSpaceElement;

          if ( defaultProjectName != null && parentElement == null ) {

            // try to find parent with default project name instead
            string defaultProjectParent = defaultProjectName + "." + anElementID;

            parentElement =
                FindDaAddressSpaceElementData (defaultProjectParent.Substring (0, defaultProjectParent.LastIndexOf (".")),
                Softing.OPCToolbox.Server.Application.Instance.DaAddressSpaceRoot.GetChildren ()) as ZalveLiaDaAddressSpaceElement;
          }

          // The child is built anew on each query, is polled, and has no children of its own.
          ZalveLiaDaAddressSpaceElement newElement = ((MyCreator)Softing.OPCToolbox.Server.Application.Instance.Creator).CreateMyDaAddressSpaceElement ();

          //creating child for an element
          newElement.HasChildren = false;
          newElement.IoMode = EnumIoMode.POLL;


          // Datatype, size and access rights are inherited from the parent, and the parent is
          // flagged as having children; without a parent these stay at the creator's defaults.
          if ( parentElement != null ) {
            newElement.Datatype = parentElement.Datatype;
            newElement.IsaVarSize = parentElement.IsaVarSize;
          
            newElement.AccessRights = parentElement.AccessRights;
            parentElement.HasChildren = true;
          }

          if ( anElementID.LastIndexOf (".") != -1 )
            newElement.Name = anElementID.Substring (anElementID.LastIndexOf ("."));
          else
            newElement.Name = anElementID;
          newElement.ItemId = anElementID;

          // Bit-access and __LS children always read as bool, overriding the inherited datatype.
          if ( bitAccessSyntax || IsLSVariable )
            newElement.Datatype = typeof (bool);

          anAddressSpaceElement = newElement;
          return 0;
        }
      }
      // validate element IDs
      if ( elements.Count > 0 ) {
        // Rejections are logged only once the table has entries.
        OpcForm.OPCLog.Error ("QueryAddressSpaceElementData : Rejected Item : " + anElementID);
      }

      // Even on rejection the caller gets a polled, read-writable element carrying the requested
      // ID, alongside the error code returned below.
      ZalveLiaDaAddressSpaceElement rejectedElement = ((MyCreator)Softing.OPCToolbox.Server.Application.Instance.Creator).CreateMyDaAddressSpaceElement ();
      rejectedElement.HasChildren = false;
      rejectedElement.AccessRights = EnumAccessRights.READWRITEABLE;
      rejectedElement.IoMode = EnumIoMode.POLL;
      rejectedElement.Name = anElementID;
      rejectedElement.ItemId = anElementID;
      anAddressSpaceElement = rejectedElement;

      return unchecked ((int)0xC0040008);

    }





    #region diverse functions
    /// <summary>
    /// Checks a bit index against the width of the parent's integer PLC type: 0–7 for SINT/USINT,
    /// 0–15 for INT/UINT, 0–31 for DINT/UDINT, 0–63 for LINT/ULINT/LWORD. BOOL, TIME, REAL, LREAL,
    /// STRING, DATE and unknown types accept no bit index, and a type not listed in the switch
    /// keeps the initial true.
    /// </summary>
    private bool ValidateBitFieldRange (byte theBitFieldIndex, IsaVariableIXLSimpleType theVariableType)
    {
      bool isrange = true;

      if ( theBitFieldIndex < 0 ) {
        return false;

      }

      switch ( theVariableType ) {
        case IsaVariableIXLSimpleType.IsaSint:
        case IsaVariableIXLSimpleType.IsaUsint:
          if ( theBitFieldIndex > 7 ) {
            isrange = false;
          }
          break;
        case IsaVariableIXLSimpleType.IsaInt:
        case IsaVariableIXLSimpleType.IsaUint:
          if ( theBitFieldIndex > 15 ) {
            isrange = false;
          }
          break;
        case IsaVariableIXLSimpleType.IsaDint:
        case IsaVariableIXLSimpleType.IsaUdint:
          if ( theBitFieldIndex > 31 ) {
            isrange = false;
          }
          break;
        case IsaVariableIXLSimpleType.IsaLint:
        case IsaVariableIXLSimpleType.IsaUlint:
        case IsaVariableIXLSimpleType.IsaLword:
          if ( theBitFieldIndex > 63 ) {
            isrange = false;
          }
          break;
        case IsaVariableIXLSimpleType.IsaUnknown:
        case IsaVariableIXLSimpleType.IsaBool:
        case IsaVariableIXLSimpleType.IsaTime:
        case IsaVariableIXLSimpleType.IsaReal:
        case IsaVariableIXLSimpleType.IsaString:
        case IsaVariableIXLSimpleType.IsaDate:
        case IsaVariableIXLSimpleType.IsaLreal:
          isrange = false;
          break;
      }

      return isrange;
    }
    #endregion
  }
}
