namespace TORLELIX.Vsx.Nodes
{
    using System.Globalization;
    using TORLELIX.Utility;
    using ZalveLia.Acf.Core.Authoring;

    /// <summary>
    /// A safety relay in the project tree, named after the catalog item it was created from.
    /// </summary>
    public class BELMEMEXNode : AcfTreeNode
    {
        public override void PostInit()
        {
            base.PostInit();
            Name = ((AcfSelection)Selection).Tag as string;
            SetUniqueID(UniqueIDGenerator.GenerateId().ToString(CultureInfo.InvariantCulture));
        }
    }
}
