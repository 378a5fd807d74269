/*
 * Holds a set of variables, each with a name, data type, array length, virtual address and value,
 * along with the set's identity, separator choice, file path and validity and error state.
 */
using System;
using System.Collections.ObjectModel;

namespace TorvaZa.ConnectedComponentsWorkbench.Micro800DeviceDetailsDataModel.DLGRCP
{
    [Serializable]
    public class DLGRCP_Set
    {
        #region Properties

        public string Name { get; set; }

        public string Description { get; set; }

        public ushort ID;

        public DLGRCP_SEPARATOR Separator { get; set; }

        public ObservableCollection<DLGRCP_VarVA> DLGRCP_VarVA;
        public bool Valid { get; set; }

        public string FilePath { get; set; }

        public string ErrorMsg { get; set; }

        #endregion Properties

        #region Constructors

        /// <summary>
        /// Starts with an empty variable list, a comma separator and empty description and error
        /// text, while Name and FilePath stay null and Valid stays false until set.
        /// </summary>
        public DLGRCP_Set()
        {
            DLGRCP_VarVA = new ObservableCollection<DLGRCP_VarVA>();
            Separator = DLGRCP_SEPARATOR.COMMA;
            ErrorMsg = string.Empty;
            Description = string.Empty;
        }

        #endregion Constructors
    }


    [Serializable]
    public class DLGRCP_VarVA
    {
        /// <summary>
        /// This field is left out of Serializable serialization, so after deserialization
        /// VarDataType returns the enum's default value until it is set again.
        /// </summary>
        [NonSerialized]
        private DLGRCP_VAR_DATATYPE _varDataType;
        public string Name { get; set; }

        public int Index { get; set; }

        public string ISaDataType { get; set; }

        public ushort ArrayLength;

        public bool Valid { get; set; }
        public string Value { get; set; }

        public string ErrorMsg { get; set; }

        public ushort VirtualAddress;

        public DLGRCP_VAR_DATATYPE VarDataType
        {
            get
            {
                return _varDataType;
            }

            set
            {
                _varDataType = value;
            }
        }
    }
}
