/*
 * Event data naming the CIP configuration object that changed and whether the change removed it.
 * Both values are set once in the constructor and are read-only afterward.
 */
using System;

namespace TorvaZa.ConnectedComponentsWorkbench.InfoModelBase
{
  public class CIPObjectChangedEventArgs : System.EventArgs
  {
    public CIPObjectChangedEventArgs(ICIPConfigObject cipObject, bool objectWasRemoved)
    {
      CIPObject = cipObject;
      ObjectWasRemoved = objectWasRemoved;
    }

    public ICIPConfigObject CIPObject
    {
      get;
      private set;
    }

    public bool ObjectWasRemoved
    {
      get;
      private set;
    }
  }
}
