/*
 * Minimal Node whose overrides do nothing and report success: it has empty names and descriptions,
 * no images, no new nodes, zero load ratios and no saved config data. Its only real operation is
 * SetModule, which places a module at an index through the base Element_SetAt, so the node works
 * as a plain container of modules.
 */
using System;
using BRIROTO.BasicObjects;
using BRIROTO.GUI.Utilities.Media;
using BRIROTO.DataModel.Storage;
using ElnoVan;
using System.Xml;
using System.Collections.Generic;

namespace BRIROTO.DataModel
{
    public class TempNode : Node
    {
        public override ModuleInfo GetModuleInfo(Module module)
        {
            return new ModuleInfo()
            {
                LargeImage = null,
                Name = string.Empty,
                Description = string.Empty,
            };
        }

        public override string Name
        {
            get { return string.Empty; }
        }

        public override string Description
        {
            get { return string.Empty; }
        }

        public override System.Drawing.Image LargeImage
        {
            get { return null; }
        }

        protected override InitResult Initialize(XmlNode xmlNode)
        {
            return new InitResult(Math2.Version0, InitializeFrom.None);
        }

        /// <summary>
        /// Every other node is reported as an exact match, whereas AreModulesCompatible below
        /// rejects every module pair.
        /// </summary>
        protected override ReconnectType GetCompatibility(INode other)
        {
            return ReconnectType.ExactMatch;
        }

        protected internal override uint GetConfigLoadRatio(Module module)
        {
            return 0;
        }

        protected internal override uint GetDefinitionLoadRatio(Module module)
        {
            return 0;
        }

        public override bool AreModulesCompatible(Module module1, Module module2)
        {
            return false;
        }


        public override IList<INewDeviceData> GetNewNodes()
        {
            return new List<INewDeviceData>();
        }

        /// <summary>
        /// Unlike SaveConfigData, this returns a real MelvizaBasicNodeStore rather than null.
        /// </summary>
        public override MelvizaNodeStore GetNewConfigObj()
        {
            return new Package.MelvizaBasicNodeStore();
        }

        /// <summary>
        /// Both outputs are null, so saving a TempNode yields no store and no module list.
        /// </summary>
        protected internal override void SaveConfigData(out MelvizaNodeStore data, out List<Module> modules)
        {
            data = null;
            modules = null;
        }

        protected override ResultInfo LoadConfigurationData(MelvizaNodeStore loadObject, List<Module> modules, LoadConfigOptions options)
        {
            return ResultInfo.GetSuccessResult();
        }

        protected override ResultInfo LoadConfigurationData(ModuleId id)
        {
            return ResultInfo.GetSuccessResult();
        }

        /// <summary>
        /// Upload methods return an empty successful response stamped with DateTime.MinValue.
        /// </summary>
        protected override ResponseMessage UploadConfigData(LongTaskData taskData)
        {
            return new ResponseMessage(null, ResultInfo.GetSuccessResult(), DateTime.MinValue);
        }

        /// <summary>
        /// Returns a new, empty TempNode.
        /// </summary>
        protected internal override CacheableObject CloneWithoutData()
        {
            return new TempNode();
        }

        public override ResponseMessage UploadModuleData(LongTaskData taskData)
        {
            return new ResponseMessage(null, ResultInfo.GetSuccessResult(), DateTime.MinValue);
        }

        /// <summary>
        /// The requested id is ignored; every call yields a new NativeTypeId.
        /// </summary>
        public override ModuleId GetProperId(ModuleId id)
        {
            return new NativeTypeId();
        }

        public TempNode() { }

        /// <summary>
        /// The index and module are passed straight to Element_SetAt, with no checks here.
        /// </summary>
        public void SetModule(int index, Module module)
        {
            Element_SetAt(this, index, module);
        }

        /// <summary>
        /// Creating language databases is a no-op that succeeds regardless of the flags.
        /// </summary>
        public override ResultInfo CreateLanguageDbs(LongTaskData taskData, DbLanguagesToCreate langs, bool forceRecreate, bool recreateCurrentLang)
        {
            return ResultInfo.GetSuccessResult();
        }

    }
}
