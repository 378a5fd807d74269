using System;
using System.Collections.Generic;
using System.Windows.Forms;
using TorvaZa.ConnectedComponentsWorkbench.InfoModelBase;
using TorvaZa.ConnectedComponentsWorkbench.DeviceConfigurationServiceInterface;

namespace TorvaZa.ConnectedComponentsWorkbench.InfoModelBase
{
  public interface IConfigObject
  {
    /// <summary>
    /// Connects the object to its CIP editor control before any other call is made.
    /// </summary>
    void Initialize(ICIPGui cipGUI);

    /// <summary>
    /// Retrieve the atribut GUID for this object. If the object is a CIP Object the Class GUID is returned
    /// </summary>
    /// <returns></returns>
    Guid GetGuid();

    /// <summary>
    /// Retrieve the category the object belongs too.
    /// </summary>
    /// <returns></returns>
    Guid GetCategory();

    /// <summary>
    /// Retrieve the CIP type if the object is a CIP object, otherwise null is returned.
    /// </summary>
    /// <returns></returns>
    CIPTypeInfo GetTypeInfo();

    /// <summary>
    /// Retrieve a description of the object to display in the service browser
    /// </summary>
    /// <returns></returns>
    string GetDescription();

    void OnPropertyValueChanged(object o, PropertyValueChangedEventArgs e);
    /// <summary>
    /// Creates an action for a verb taken from GetActionList; the action is then passed to
    /// PerformAction.
    /// </summary>
    IConfigAction CreateAction(Guid verb, CCWProxy ccwProxy);

    void PerformAction(IConfigAction action);

    /// <summary>
    /// Retrieve the actions supported by the object.
    /// </summary>
    /// <returns>
    /// A dictionary containing the GUID of the Verb as the Key, and its Value
    /// is the Name of the verb.
    /// </returns>
    Dictionary<Guid, string> GetActionList();
  }
}
