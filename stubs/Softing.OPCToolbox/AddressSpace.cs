// Stand-in for Softing's OPC toolbox (.NET layer over the native OTB and DCOM): the DA address space tree.
using System;
using System.Collections;
using System.Threading;

namespace Softing.OPCToolbox.Server
{
  public enum EnumIoMode { NONE, POLL, REPORT }

  public enum EnumAddressSpaceType { OBJECT_STRING_BASED }

  public delegate void AddedToAddressSpace();

  public abstract class AddressSpaceElement
  {
    static int s_userData;
    readonly ArrayList m_children = new ArrayList();
    AddressSpaceElement m_parent;
    uint m_userData = (uint)Interlocked.Increment(ref s_userData);

    public event AddedToAddressSpace AddedToAddressSpace;

    public string Name { get; set; }
    public bool HasChildren { get; set; }
    public virtual uint UserData { get { return m_userData; } set { m_userData = value; } }

    /// <summary>Links the child, sets its ItemId (parent's ItemId + '.' + name), raises its AddedToAddressSpace.</summary>
    public virtual bool AddChild(AddressSpaceElement child)
    {
      lock (m_children)
      {
        foreach (AddressSpaceElement c in m_children)
          if (c.Name == child.Name) return false;
        m_children.Add(child);
      }
      child.m_parent = this;
      HasChildren = true;
      DaAddressSpaceElement da = child as DaAddressSpaceElement;
      if (da != null)
      {
        DaAddressSpaceElement self = this as DaAddressSpaceElement;
        da.ItemId = (self == null || self.IsRoot) ? child.Name : self.ItemId + "." + child.Name;
        Application.Instance.Index(da);
      }
      child.RaiseAddedToAddressSpace();
      return true;
    }

    public ArrayList GetChildren()
    {
      lock (m_children) return new ArrayList(m_children);
    }

    public AddressSpaceElement GetParent() { return m_parent; }

    internal void RaiseAddedToAddressSpace()
    {
      AddedToAddressSpace handler = AddedToAddressSpace;
      if (handler != null) handler();
    }
  }

  public class DaProperty
  {
    public int Id { get; set; }
  }

  public class DaAddressSpaceElement : AddressSpaceElement
  {
    internal bool IsRoot;
    internal event Action<DaAddressSpaceElement, ValueQT> Reported;

    public DaAddressSpaceElement() { }

    public DaAddressSpaceElement(string itemId, string name, uint userData, IntPtr objectHandle, IntPtr parentHandle)
    {
      ItemId = itemId;
      Name = name;
      UserData = userData;
    }

    public string ItemId { get; set; }
    public EnumIoMode IoMode { get; set; }
    public EnumAccessRights AccessRights { get; set; }
    public Type Datatype { get; set; }
    public virtual int UpdateRate { get; set; }

    /// <summary>Called when a client activates or deactivates the item.</summary>
    public virtual void Change(bool isActive, int updateRate)
    {
      UpdateRate = updateRate;
    }

    public virtual int QueryProperties(out ArrayList propertyList)
    {
      propertyList = null;
      return 0;
    }

    /// <summary>Reports a value the server pushes to the subscribers of the item.</summary>
    public virtual int ValueChanged(ValueQT value)
    {
      Action<DaAddressSpaceElement, ValueQT> handler = Reported;
      if (handler != null) handler(this, value);
      return 0;
    }
  }

  public class DaAddressSpaceRoot
  {
    protected Hashtable m_elements = new Hashtable();
    readonly DaAddressSpaceElement m_root = new DaAddressSpaceElement();

    public DaAddressSpaceRoot(EnumAddressSpaceType type)
    {
      m_root.Name = "DaRoot";
      m_root.ItemId = "";
      m_root.IsRoot = true;
      m_root.IoMode = EnumIoMode.NONE;
    }

    public bool AddChild(AddressSpaceElement child) { return m_root.AddChild(child); }

    internal DaAddressSpaceElement Cached(uint userData)
    {
      lock (m_elements) return m_elements[userData] as DaAddressSpaceElement;
    }

    public ArrayList GetChildren() { return m_root.GetChildren(); }

    /// <summary>Called for an ItemId that is not in the tree; 0 with an element accepts it.</summary>
    public virtual int QueryAddressSpaceElementData(string elementId, out AddressSpaceElement element)
    {
      element = null;
      return (int)EnumResultCode.E_INVALIDITEMID;
    }
  }
}
