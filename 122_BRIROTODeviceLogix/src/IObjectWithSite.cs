namespace BRIROTO.DeviceLogix
{
    using System;
    using System.Runtime.InteropServices;
    using ElnoVan;

    /// <summary>
    /// This interface provides any COM component with methods that provide access to a site object.
    /// Sites are typically used to give the COM component an extendable framework.
    /// </summary>
    [ComVisibleAttribute(true)]
    [ComConversionLossAttribute]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    [Guid("FC4801A3-2BA9-11CF-A229-00AA003D7352")]
    public interface IObjectWithSite
    {
        #region Public Methods

        /// <summary>
        /// This method implements SetSite that is called to provide a pointer to the site object.
        /// </summary>
        /// <param name="pUnkSite">The site.</param>
        void SetSite([In, MarshalAs(UnmanagedType.IUnknown)] object pUnkSite);

        /// <summary>
        /// Retrieve the last site set through SetSite.
        /// </summary>
        /// <param name="riid">A reference to the interface that the site must support.</param>
        /// <param name="ppvSite">Returns a pointer to the interface being requested.</param>
        void GetSite(ref Guid riid, out IntPtr ppvSite);

        #endregion Public Methods
    }
}
