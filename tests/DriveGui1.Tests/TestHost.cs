using System;
using System.Collections.Generic;
using BRIROTO.GUI.IBaseUserControl;

namespace DriveGui1.Tests
{
    // Plays the device window's part (examples/Shared/UdcHost.cs): support bits as set, records the views asked for.
    class TestHost : UdcHost
    {
        public List<Tuple<Type, ModulePort, string, bool>> Views = new List<Tuple<Type, ModulePort, string, bool>>();

        public override int CreateActionView(int nViewID, int nViewGroupID, Type typeOfUserControl, ModulePort currentModulePort, string strDeviceName, bool modal)
        {
            Views.Add(Tuple.Create(typeOfUserControl, currentModulePort, strDeviceName, modal));
            return Views.Count;
        }
    }
}
