/*
 * Stores a fault buffer's size in a definition file, and converts it to and from an older
 * serializable form. LoadData and SaveData read and write the size as a hex string in one XML
 * element. The V1 conversion methods copy that same single field.
 */
using System;
using System.Xml;

using ElnoVan;
using BRIROTO.DataModel;
using BRIROTO.DataModel.Storage;
using BRIROTO.DataModel.V1Files;

namespace BRIROTO.StdDrive.DSI
{
    /// <summary>
    /// The saved definition for DsiFaults. The buffer size is its only data.
    /// </summary>
    internal class DsiFaultsDefinitionDataV2 : MelvizaModuleDataStore, IStoredDataNativeV1
    {
        #region XML Members
        const string XmlSizeOfFaultBuffer = "SizeOfFaultBuffer";
        #endregion

        public ushort SizeOfFaultBuffer;

        /// <summary>
        /// The size is reset to 0 first, so a file without the element loads as an empty buffer.
        /// Elements with any other name are skipped.
        /// </summary>
        public override void LoadData(XmlReaderEx reader)
        {
            this.SizeOfFaultBuffer = 0;

            string tempString;

            foreach (string nodeName in reader.ChildNodes)
            {
                switch (reader.Name)
                {
                    case XmlSizeOfFaultBuffer:
                        tempString = reader.ReadElementContentAsString();
                        // The text is parsed as hex, matching what SaveData writes. Text that does
                        // not parse throws instead of loading a wrong size.
                        if (Math2.TryParseHex(tempString, out SizeOfFaultBuffer) == false)
                        {
                            throw new Exception("Unable to parse size of fault buffer from DB: " + tempString);
                        }
                        break;
                }
            }
        }

        public override void SaveData(XmlWriter writer)
        {
            // Written as a hex string so that LoadData's hex parse can read it back.
            writer.WriteElementString(XmlSizeOfFaultBuffer, Math2.ToHexString(SizeOfFaultBuffer));
        }
        
        #region V1 Conversion Support
        /// <summary>
        /// Copies the size from the older serializable type. A v1data of any other type makes the
        /// cast throw.
        /// </summary>
        public void LoadData(object v1data, Version savedVersion)
        {
            var loadFrom = (DsiFaultsDefinitionData)v1data;
            this.SizeOfFaultBuffer = loadFrom.SizeOfFaultBuffer;
        }
        public void SaveData(out object v1data, out Version savedVersion)
        {
            v1data = new DsiFaultsDefinitionData() 
            {
                SizeOfFaultBuffer = this.SizeOfFaultBuffer,
            };
            // Math2.Min caps the reported version at Version1, so the older form is never labelled
            // with a newer version.
            savedVersion = Math2.Min(SavedVersion, DsiDeviceInfo.Version1);
        } 
        #endregion
    }

    [Serializable]
    class DsiFaultsDefinitionData
    {
        public ushort SizeOfFaultBuffer;
    }
}
