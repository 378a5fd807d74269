using System;
using System.Collections.Generic;
using ZalveLia.Acf;
using ZalveLia.Acf.Core.Authoring;
using System.IO;
using ZalveLia.Acf.Control.Network;
using BRIROTO.BasicObjects;
using ZalveLia.Acf.DeviceManagement;
using ZalveLia.Acf.Control.Iec61131;
using BRIROTO.GUI.Utilities;
using BRIROTO.GUI.Correlation.MelvizaCorrelation;
using Microsoft.VisualStudio.Shell;
using System.Runtime.InteropServices;
using Microsoft.VisualStudio.OLE.Interop;
using ZalveLia.Acf.Core.DistributedComponents;
using System.Windows.Forms;
using BRIROTO.DataModel;

namespace SELDALOR.DeviceManager
{
    /// <summary>
    /// The fixed Guid identifies this service to the host, so changing it breaks registration.
    /// </summary>
    [Guid("3A48EB7E-78F5-42f9-AB48-12BBC585AA7B")]
    public class MelvizaCamDocumentManager
        : AcfService, IAcfDocumentManager
    {
        Dictionary<string, MelvizaCamLibrary> m_libraries;
        System.IServiceProvider m_hostServiceProvider;

        public MelvizaCamDocumentManager(System.IServiceProvider host)
            : base(host)
        {
            m_hostServiceProvider = host;
            // Libraries are cached by full path, so each file maps to one document instance while
            // it stays open.
            m_libraries = new Dictionary<string, MelvizaCamLibrary>(500, StringComparer.OrdinalIgnoreCase);
        }

        /// <summary>
        /// The cache key is the full path compared without regard to case, so the same file under a
        /// different casing reuses its document. The lowered string is not used.
        /// </summary>
        private MelvizaCamLibrary GetProject(FileInfo file)
        {
            String lowerFile = file.FullName.ToLower();
            MelvizaCamLibrary doc = null;
            this.m_libraries.TryGetValue(file.FullName, out doc);
            // MelvizaCamLibrary.IsClosed is always false, so only a missing entry triggers a reload.
            if (doc == null || doc.IsClosed)
            {
                doc = new MelvizaCamLibrary(m_hostServiceProvider);
                doc.Load(file);
                this.m_libraries[file.FullName] = doc;
            }
            else
            {
                return doc;
            }
            return doc;
        }

        #region IAcfDocumentManager Members

        /// <summary>
        /// Only the .melviza extension, matched case-insensitively, is bound; any other file returns
        /// null.
        /// </summary>
        public IAcfDocument Bind(FileInfo file)
        {
            String ext = file.Extension.ToLower();
            switch (ext)
            {
                case ".melviza":
                    return GetProject(file);
            }
            return null;
        }

        public bool Synchronize(IAcfDocument document)
        {
            return true;
        }

        public IAcfDocument Bind(string moniker)
        {
            FileInfo file = new FileInfo(moniker);
            String ext = file.Extension.ToLower();
            switch (ext)
            {
                case ".melviza":
                    return GetProject(file);
            }
            return null;
        }
        #endregion
    }
}
