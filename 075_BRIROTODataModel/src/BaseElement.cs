/*
 * Defines element base classes whose owner is whatever IModuleSet sits behind InternalOwner. A
 * sub-element's Index is its collection key. On its first initialization, a sub-element takes its
 * owner's node before the base initialization runs.
 */
using System;
namespace BRIROTO.DataModel {
  [System.Diagnostics.DebuggerStepThrough]
  public abstract class BaseElement : NodeCacheable {
    public IModuleSet Owner { get { return InternalOwner as IModuleSet; } }
    internal BaseElement() { }
  }

  [System.Diagnostics.DebuggerStepThrough]
  public abstract class SubElement : BaseElement {
    private IModuleSet Owner { get { return InternalOwner as IModuleSet; } }

    public int Index {
      [System.Diagnostics.DebuggerStepThrough]
      get { return (int)CollectionKey; }
      // With an owner, the new index goes to the owner's SubElements.Rearrange as a single (index,
      // this) pair; without one, the key is set directly.
      set {
        if (Owner != null)
          Owner.SubElements.Rearrange(new System.Collections.Generic.List<System.Collections.Generic.KeyValuePair<int, SubElement>>() {
            new System.Collections.Generic.KeyValuePair<int,SubElement>(value, this) });
        else
          CollectionKey = value;
      }
    }
    internal SubElement() { }
    internal override InitResult BaseInitialize() {
      lock (this) {
        // The owner's node is copied in only while InitAmount is zero; later calls keep the node
        // already set.
        if (InitResult.InitAmount == 0) {
          InternalNode = (Node)Owner.Node;
        }
      }
      return base.BaseInitialize();
    }
  }
}
