/*
 * Moves a node's module sections to and from AopDsiConfigData: LoadModules hands the sections back
 * through an out list, and SaveModules builds the config data from such a list.
 */
using System.Collections.Generic;
using BRIROTO.DataModel.Storage;
using BRIROTO.DataModel.AddIns;


namespace BRIROTO.StdDrive.DSI.AopSaveLoad
{

    public interface INodeStoreDpiMessages
    {
        void LoadModules(AopDsiConfigData data,
                         out IList<MelvizaModuleStoreSection> modules);


        AopDsiConfigData SaveModules(IList<MelvizaModuleStoreSection> modules);
    }
}
