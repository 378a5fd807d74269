/*
 * Base translator that, once initialized, also exposes its connection as an ICsfFileConnection.
 */
using System;
using System.Diagnostics;
using BRIROTO.DataModel;

namespace BRIROTO.StdDrive.DPI
{
    #region Classes
    [DebuggerStepThrough]
    public abstract class CsfTranslator : Translator
    {
        #region Override Methods

        #region Initialize
        protected override void Initialize()
        {
            base.Initialize();
            // The as-cast yields null when the connection does not implement ICsfFileConnection,
            // so derived classes must check before using it.
            CsfFileConnection = Connection as ICsfFileConnection;
        }
        #endregion
        #endregion

        #region Properties
        protected ICsfFileConnection CsfFileConnection { get; private set; }
        public override Version DataSourceVersion
        {
            get { return ElnoVan.Math2.Version0; }
        }
        #endregion
    }
    #endregion
}
