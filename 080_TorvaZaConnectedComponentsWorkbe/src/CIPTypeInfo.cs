/*
 * Identifies a CIP object by class code and instance and compares by value, so two separate
 * objects with the same pair are equal.
 */
using System;

namespace TorvaZa.ConnectedComponentsWorkbench.InfoModelBase
{
  public class CIPTypeInfo{
    public CIPTypeInfo(UInt16 classCode, UInt16 instance) {
      ClassCode = classCode;
      Instance = instance;
    }

    public UInt16 ClassCode { get; set; }

    public UInt16 Instance { get; set; }

    public override bool Equals(object obj) {
      bool retVal = false;
      CIPTypeInfo cipTypeInfoObj = obj as CIPTypeInfo;
      if (cipTypeInfoObj != null) {
        retVal = (ClassCode == cipTypeInfoObj.ClassCode && Instance == cipTypeInfoObj.Instance);
      }
      return retVal;
    }

    public override int GetHashCode() {
      int retVal = Instance;

      // The class code fills the upper 16 bits and the instance fills the lower 16, so distinct
      // pairs never share a hash. For example, class 0x0004 with instance 0x0065 gives 0x00040065.
      // Both properties are settable, and changing one after the object is used as a key changes
      // its hash.
      retVal ^= ClassCode << 16;

      return retVal;
    }
  }
}
