namespace SELDALOR.IOFramework
{
    using System.Collections.Generic;
    using System;
    using System.Drawing;
    using SELDALOR.DataAccessor;

    /// <summary>
    /// Enhances the functionalities of IIOModule.
    /// </summary>
    public interface IIOModuleEx : IIOModule
    {
        /// <summary>
        /// Gets the configuration page info list.
        /// </summary>
        /// <param name="lcid">The language code id.</param>
        /// <returns>Config page info list.</returns>
        SortedList<int, ModulePageInfo> GetConfigPageInfoSet(int lcid);

        /// <summary>
        /// Gets the description of this module.
        /// </summary>
        /// <param name="lcid">The language code id.</param>
        /// <returns>Module description</returns>
        string GetModuleDescription(int lcid);

        /// <summary>
        /// Gets the page class name with the specified pageID.
        /// </summary>
        /// <param name="pageID">Identification of page view.</param>
        /// <returns>The name of class implements the specified page view.</returns>
        string GetPageClassNameWithPageID(Guid pageID);

        /// <summary>
        /// Gets the default page guid.
        /// </summary>
        /// <returns>Identification of default page.</returns>
        Guid GetDefaultPageGuid();

        /// <summary>
        /// Gets the default configuration data.
        /// </summary>
        /// <returns>All bytes of configuration data.</returns>
        byte[] GetDefaultConfigData();

        /// <summary>
        /// Determines whether this module supported in current system.
        /// </summary>
        /// <param name="slot">The slot number of this module.</param>
        /// <returns>True for supporte, false otherwise.</returns>
        bool IsSupportedSlot(int slot);

        /// <summary>
        /// Determines whether this module is supported by specified controller.
        /// </summary>
        /// <param name="controllerType">The type of controller.</param>
        /// <returns>True for supporte, false otherwise.</returns>
        bool IsSupportedController(string controllerType);

        /// <summary>
        /// Determines whether this module configuration is equal to specified one.
        /// </summary>
        /// <param name="module">Module to be compared.</param>
        /// <returns>True for equal, false otherwise.</returns>
        bool ModuleTypeEquals(IIOModule module);

        /// <summary>
        /// Updates module configuration data using the one from specified module.
        /// </summary>
        /// <param name="module">Module with latest configuration data.</param>
        void UpdateModuleConfigurationData(IIOModule module);

        /// <summary>
        /// Updates module configuration data using the one from specified.
        /// </summary>
        /// <param name="dataAccessor">Configuration data accessor.</param>
        void UpdateModuleConfigurationData(IConfigDataAccessor dataAccessor);

        /// <summary>
        /// Updates the vendor ID.
        /// </summary>
        /// <param name="vendorID">The Vendor ID to be updated with.</param>
        void UpdateVendorID(ushort vendorID);

        /// <summary>
        /// Updates the product type.
        /// </summary>
        /// <param name="prodType">The Product Type to be updated with.</param>
        void UpdateProductType(ushort prodType);

        /// <summary>
        /// Updates the product code.
        /// </summary>
        /// <param name="prodCode">The Product code to be updated with.</param>
        void UpdateProductCode(ushort prodCode);

        /// <summary>
        /// Updates the revision.
        /// </summary>
        /// <param name="revision">The Revision to be updated with.</param>
        void UpdateRevision(ushort revision);

        /// <summary>
        /// Updates the type id of upstream module.
        /// </summary>
        /// <param name="upModuleID">The type ID of upstream module.</param>
        void UpdateUpModuleID(ushort? upModuleID);

        /// <summary>
        /// Updates the default configuration data in module profile.
        /// </summary>
        /// <param name="configData">The default configuraation data to be updated with.</param>
        void UpdateDefConfigData(IConfigDataAccessor configData);

        /// <summary>
        /// Updates the module image.
        /// </summary>
        /// <param name="image">The image to be updated with.</param>
        void UpdateImage(Image image);

        /// <summary>
        /// Updates the catalog name.
        /// </summary>
        /// <param name="catalogName">The catalog number to be updated with.</param>
        void UpdateCatalogName(string catalogName);

        /// <summary>
        /// Updates the type ID.
        /// </summary>
        /// <param name="moduleID">The ID to be updated with.</param>
        void UpdateModuleID(byte moduleID);

        /// <summary>
        /// Updates the number of inputs supported by this module.
        /// </summary>
        /// <param name="numOfInputs">The one to be updated with.</param>
        void UpdateNumOfInputs(byte numOfInputs);

        /// <summary>
        /// Updates the number of outputs supported by this module.
        /// </summary>
        /// <param name="numOfOutputs">The one to be updated with</param>
        void UpdateNumOfOutputs(byte numOfOutputs);

        /// <summary>
        /// Updates the number of configurtion words supported by this module.
        /// </summary>
        /// <param name="numOfConfigWords">The one to be updated with.</param>
        void UpdateNumOfConfigWords(byte numOfConfigWords);

        /// <summary>
        /// Updates the number of physical status supported in a slot.
        /// </summary>
        /// <param name="numOfStatus">The one to be updated with.</param>
        void UpdateNumOfStatus(byte numOfStatus);

        /// <summary>
        /// Updates the number of physical controls supported in a sloot.
        /// </summary>
        /// <param name="numOfControls">The one to be updated with.</param>
        void UpdateNumOfControls(byte numOfControls);

        /// <summary>
        /// Updates the offset of status.
        /// </summary>
        /// <param name="offset">The one to be updated with.</param>
        void UpdateStatusOffset(byte offset);

        /// <summary>
        /// Updates the offset of control.
        /// </summary>
        /// <param name="offset">The one to be updated with.</param>
        void UpdateControlOffset(byte offset);

        /// <summary>
        /// Updates the additional information based on specified source.
        /// </summary>
        /// <param name="src">The module information with latest data.</param>
        void UpdateModuleInfo(IIOModule src);
    }
}
