/*
 * Takes and releases control of a node, either synchronously or through callbacks. Controlling
 * gives the state, ControllingChanged reports changes, and LostControl is an event of its own.
 */
using System;

using BRIROTO.DataModel;
using BRIROTO.BasicObjects;
using ElnoVan;

namespace BRIROTO.StdDrive.DSI
{
  public interface IDsiControl
  {
    IDsiNode Owner { get; }

    ResponseMessage StartControl();
    ResponseMessage StartControl(TimeSpan timeout);
    void BeginStartControl(object userToken, Response callback);
    void BeginStartControl(TimeSpan timeout, object userToken, Response callback);

    ResponseMessage StopControl();
    void BeginStopControl(object userToken, Response callback);

    event EventHandler<ResponseMessage<Node>> LostControl;
    bool Controlling { get; }
    event EventHandler<EventArgs<bool>> ControllingChanged;
  }
}
