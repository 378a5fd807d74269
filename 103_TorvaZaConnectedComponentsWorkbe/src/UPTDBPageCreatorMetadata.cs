/*
 * Builds, once on first use, a public table from plug-in module physical IDs to the page type used
 * for their tree nodes. Each listed module gets either the general page or the digital I/O page.
 */
using System.Collections.Generic;
using TorvaZa.ConnectedComponentsWorkbench.Utilities;

namespace TorvaZa.ConnectedComponentsWorkbench.Micro800DeviceDetailsMetadata
{
    public static class UPTDBPageCreatorMetadata
{
    /// <summary>
    /// Static dictionary for UP TreeView node physical ID vs page type
    /// </summary>
    public static Dictionary<UPModulePhysicalIds, UPModulePageType> UPTDBSubTreeNodeDefineDict;
    /// <summary>
    /// Static constructor to build UPTDBSubTreeNodeDefineDict dictionary
    /// </summary>
    static UPTDBPageCreatorMetadata()
    {
        // Built in the static constructor, so a repeated key would make Add throw and leave the
        // class unusable through a TypeInitializationException.
        UPTDBSubTreeNodeDefineDict = new Dictionary<UPModulePhysicalIds, UPModulePageType>();

        // IDs not listed here have no entry, and reading one through the indexer throws
        // KeyNotFoundException, while TryGetValue reports false.
        UPTDBSubTreeNodeDefineDict.Add(UPModulePhysicalIds.MOD_1762_IF4XOW2,    UPModulePageType.GeneralTDBUPB);
        UPTDBSubTreeNodeDefineDict.Add(UPModulePhysicalIds.MOD_1762_IF2OW2,     UPModulePageType.GeneralTDBUPB);
        UPTDBSubTreeNodeDefineDict.Add(UPModulePhysicalIds.MOD_1762_OW4,        UPModulePageType.GeneralTDBUPB);
        UPTDBSubTreeNodeDefineDict.Add(UPModulePhysicalIds.MOD_1762_OF4,        UPModulePageType.GeneralTDBUPB);
        UPTDBSubTreeNodeDefineDict.Add(UPModulePhysicalIds.MOD_1762_IF2OF2,     UPModulePageType.GeneralTDBUPB);
        // MOD_1762_OB16 is the only 1762 entry mapped to the digital I/O page; the other 1762
        // entries use the general page.
        UPTDBSubTreeNodeDefineDict.Add(UPModulePhysicalIds.MOD_1762_OB16,       UPModulePageType.DigitalIOUPB);
        UPTDBSubTreeNodeDefineDict.Add(UPModulePhysicalIds.MOD_1762_OA8,        UPModulePageType.GeneralTDBUPB);

        // All MOD_1764_IQ entries use the digital I/O page.
        UPTDBSubTreeNodeDefineDict.Add(UPModulePhysicalIds.MOD_1764_IQ16OW4,    UPModulePageType.DigitalIOUPB);
        UPTDBSubTreeNodeDefineDict.Add(UPModulePhysicalIds.MOD_1764_IQ24OW4,    UPModulePageType.DigitalIOUPB);
        UPTDBSubTreeNodeDefineDict.Add(UPModulePhysicalIds.MOD_1764_IQ28OW8,    UPModulePageType.DigitalIOUPB);
        UPTDBSubTreeNodeDefineDict.Add(UPModulePhysicalIds.MOD_1764_IQ32,       UPModulePageType.DigitalIOUPB);
        UPTDBSubTreeNodeDefineDict.Add(UPModulePhysicalIds.MOD_1764_IQ24,       UPModulePageType.DigitalIOUPB);
        UPTDBSubTreeNodeDefineDict.Add(UPModulePhysicalIds.MOD_1764_IQ24QW2,    UPModulePageType.DigitalIOUPB);
        // The MOD_1764_OW entries all use the general page.
        UPTDBSubTreeNodeDefineDict.Add(UPModulePhysicalIds.MOD_1764_OW4,        UPModulePageType.GeneralTDBUPB);
        UPTDBSubTreeNodeDefineDict.Add(UPModulePhysicalIds.MOD_1764_OW16,       UPModulePageType.GeneralTDBUPB);
        UPTDBSubTreeNodeDefineDict.Add(UPModulePhysicalIds.MOD_1764_OW8I,       UPModulePageType.GeneralTDBUPB);
    }
}
}
