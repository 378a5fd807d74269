// Plays a shell COM object that the host hands in (a command bar, the proffered command bars): a property set is
// kept, a property or method read gives what is kept under its name. Linked into the activation test and example.
using System;
using System.Collections.Generic;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Messaging;
using System.Runtime.Remoting.Proxies;

internal sealed class ShellObject : RealProxy, IRemotingTypeInfo
{
    public readonly Dictionary<string, object> Values = new Dictionary<string, object>();

    public ShellObject() : base(typeof(MarshalByRefObject))
    {
    }

    public string TypeName { get; set; }

    public bool CanCastTo(Type fromType, object o)
    {
        return true;
    }

    public override IMessage Invoke(IMessage msg)
    {
        var call = (IMethodCallMessage)msg;
        string name = call.MethodName.StartsWith("get_") || call.MethodName.StartsWith("set_") ? call.MethodName.Substring(4) : call.MethodName;
        object value = null;
        if (call.MethodName.StartsWith("set_"))
            Values[name] = call.Args[0];
        else
            Values.TryGetValue(name, out value);
        return new ReturnMessage(value, call.Args, call.ArgCount, call.LogicalCallContext, call);
    }
}
