/*
 * Represents the configuration tree as a lazily built hierarchy of levels, one per id part, under
 * a single Root. The static constructor creates Root and then parses the common settings file
 * through CommonDataFileData.GetRoot, which can add child levels for folders named in that file.
 * Each level loads its GUI, module data and node file data on first access and keeps the result.
 * It also finds its children on first access from the catalog's child paths, and every lazy load
 * locks on the level itself.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ElnoVan;
using BRIROTO.GUI.Utilities;


namespace BRIROTO.DataModel.ConfigXml
{
    internal class ConfigDbLevelInfo
    {
        static internal readonly ConfigDbLevelInfo Root;
        #region Constructor
        /// <summary>
        /// Root must be assigned before GetRoot runs, since parsing the common file links
        /// CommonData to Root and creates its children.
        /// </summary>
        static ConfigDbLevelInfo()
        {
            Root = new ConfigDbLevelInfo(null, new CatalogPathInfo());
            Root.CommonData = CommonDataFileData.GetRoot(Root);
        }

        private ConfigDbLevelInfo(ConfigDbLevelInfo parent, CatalogPathInfo path)
        {
            Parent = parent;
            DirectoryPath = path;
        }
        #endregion

        #region ValueData
        internal CatalogPathInfo DirectoryPath { get; private set; }

        /// <summary>
        /// One bit per lazily loaded file. A set bit means the load has happened, even if it
        /// returned null, so it is not retried.
        /// </summary>
        [Flags]
        private enum FileDataUpdated : uint
        {
            None = 0,
            ModuleData = 1 << 0,
            Node = 1 << 1,
            Common = 1 << 2,
            Gui = 1 << 3,
        }

        FileDataUpdated m_updated;
        GuiFileData m_guiData;
        ModuleDataFileData m_moduleDataData;
        NodeFileData m_nodeData;
        Dictionary<ModuleCatalogIdPart, ConfigDbLevelInfo> m_children;

        internal CommonDataFolderLevel CommonData { get; set; }

        internal GuiFileData GuiData
        {
            get
            {
                lock (this)
                {
                    if (!EnumHelper.IsBitSetUInt32(m_updated, FileDataUpdated.Gui))
                    {
                        m_guiData = GuiFileData.GetGuiFileData(this);
                        m_updated |= FileDataUpdated.Gui;
                    }
                    return m_guiData;
                }
            }
        }

        internal ModuleDataFileData ModuleDataData
        {
            get
            {
                lock (this)
                {
                    if (!EnumHelper.IsBitSetUInt32(m_updated, FileDataUpdated.ModuleData))
                    {
                        m_moduleDataData = ModuleDataFileData.GetModuleDataFileData(this);
                        m_updated |= FileDataUpdated.ModuleData;
                    }
                    return m_moduleDataData;
                }
            }
        }

        internal NodeFileData NodeData
        {
            get
            {
                lock (this)
                {
                    if (!EnumHelper.IsBitSetUInt32(m_updated, FileDataUpdated.Node))
                    {
                        m_nodeData = NodeFileData.GetNodeFileData(this);
                        m_updated |= FileDataUpdated.Node;
                    }
                    return m_nodeData;
                }
            }
        }

        internal Dictionary<ModuleCatalogIdPart, ConfigDbLevelInfo> Children
        {
            get
            {
                lock (this)
                {
                    if (m_children == null)
                    {
                        m_children = new Dictionary<ModuleCatalogIdPart, ConfigDbLevelInfo>();
                        // Each path is keyed by its id part; Add throws if two child paths share
                        // one.
                        var paths = ObjectCatalog.GetAllChildPaths(DirectoryPath, true);
                        foreach (CatalogPathInfo path in paths)
                        {
                            m_children.Add(path.IdPart, new ConfigDbLevelInfo(this, path));
                        }
                    }
                    return m_children;
                }
            }
        }

        /// <summary>
        /// Returns the existing child when the catalog already lists one. Otherwise it adds a level
        /// whose path and hash derive from this level, even when no such folder exists. Reading
        /// Children first ensures m_children is filled before the direct write.
        /// </summary>
        internal ConfigDbLevelInfo GetInitChildForCommonData(ModuleCatalogIdPart idPart)
        {
            lock (this)
            {
                ConfigDbLevelInfo child;
                if(Children.TryGetValue(idPart, out child))
                {
                    return child;
                }
                child = new ConfigDbLevelInfo(this, new CatalogPathInfo(DirectoryPath, idPart));
                m_children[idPart] = child;
                return child;
            }
        }

        internal ConfigDbLevelInfo Parent { get; private set; }
        #endregion

        /// <summary>
        /// Collects id parts while walking up to Root, then reverses them. A level reached by A
        /// then B gives [A, B], and Root gives an empty list.
        /// </summary>
        public UnknownId GetIdForLevel()
        {
            List<ModuleCatalogIdPart> idPartList = new List<ModuleCatalogIdPart>();
            ConfigDbLevelInfo level = this;
            while (!level.Parent.IsNull())
            {
                idPartList.Add(level.DirectoryPath.IdPart);
                level = level.Parent;
            }
            idPartList.Reverse();
            return new UnknownId(idPartList);
        }
    }
}
