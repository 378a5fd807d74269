using System;
using TorvaZa.ConnectedComponentsWorkbench.DeviceConfigurationServiceInterface;
using TorvaZa.ConnectedComponentsWorkbench.Micro800Controller;

namespace TorvaZa.ConnectedComponentsWorkbench.InfoModelBase
{

  /// <summary>
  /// In order to perform an action, more information is needed in addition to the GUID. If more information is needed
  /// - that at the time is unavailable, a ConfigAction (subclass) can be created that stashes the properties
  /// and values, which can be retrieved during perform invokation.
  /// 
  /// 
  /// 
  /// CIP EXCEPTION
  /// -------------
  /// A controller needs to be passed to to the Action, however, it would be a violation of the pattern to modify
  /// the interace to provide support for a "fat" interface, or to have type casting that occured in this module.
  /// To provide an interface that support automatically getting the controller, however without disregarding existing
  /// infrastructure.
  /// </summary>
  public interface IConfigAction
  {
    /// <summary>
    /// Carries the proxy that PerformAction receives along with the action.
    /// </summary>
    CCWProxy CCWProxy { get; }

    /// <summary>
    /// This property is settable, so the CIP object can be attached after the action has been
    /// created.
    /// </summary>
    ICIPObject CIPObject { get; set; }

    /// <summary>
    /// Provides the controller to the action directly, so callers need not cast the proxy to reach
    /// it.
    /// </summary>
    IMicro800ConnectedController GetController();

    /// <summary>
    /// The Guid that selects the operation; it matches a key in GetActionList.
    /// </summary>
    Guid Verb { get; }

    string Name { get; }
    
  }
}
