/*
 * Converts one module's data both ways: Save builds a list of online messages from it, and Load
 * takes parsed configuration data together with CIP messages.
 */
using System.Collections.Generic;
using BRIROTO.DataModel;
using BRIROTO.Comm.Message;
using BRIROTO.StdDrive.DPI.Config;
using BRIROTO.BasicObjects;

namespace BRIROTO.StdDrive.DSI.AopSaveLoad
{
    public interface IModuleDataStoreDpiMessages
    {

        List<OnlineMessage> Save(IModuleData moduleData, bool writeDefaultData);

        void Load(DpiConfigParsedData data, List<CipMessage> cipMessages);

    } 
} 
