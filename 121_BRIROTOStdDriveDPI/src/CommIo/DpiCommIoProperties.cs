/*
 * Defines two small value types for communication I/O. One is a tag description with a name, a pad
 * flag, a CIP data type and optional bit names. The other is a selectable peer I/O choice that
 * pairs a peer configuration value with its display texts and compares by that value alone.
 */
using System;
using System.Collections.Generic;
using ElnoVan;
using BRIROTO.Cip.Basic;
using BRIROTO.BasicObjects;
using BRIROTO.Comm.Message;
using System.Windows.Forms;
using BRIROTO.DataModel;
using BRIROTO.DataModel.AddIns;
using BRIROTO.StdDrive.DPI.BasicParameters;
using BRIROTO.StdDrive.DPI.Properties;
using BRIROTO.GUI.Utilities;
using System.Collections;
using BRIROTO.ConfigDataModel.CommIo;
using BRIROTO.ConfigDataModel.Parameters.Enms;
using BRIROTO.ConfigDataModel.Q_and_A;
using BRIROTO.ConfigDataModel.CommIo.Cip;
using BRIROTO.ConfigDataModel.DeviceLogix.Cip;
using BRIROTO.DeviceLogix.Programming;
using BRIROTO.DeviceLogix.ConfigDataModel;
using BRIROTO.DeviceLogix.Cip.Scripting;
using BRIROTO.ConfigDataModel.CommIo.Common;
using System.Security.Cryptography;

namespace BRIROTO.StdDrive.DPI.CommIo
{
    public class DpiCommIoTag
    {
        public string Name { get; private set; }
        public bool IsPad { get; private set; }
        public CipDataType TagType { get; private set; }
        /// <summary>
        /// A null value means there are no bit names
        /// </summary>
        public IList<string> BitNames { get; private set; }

        public DpiCommIoTag(string name, bool isPad, CipDataType tagType,
            IEnumerable<string> bitNames)
        {
            Name = name;
            IsPad = isPad;
            TagType = tagType;
            // Only the bit-string types BYTE, WORD, DWORD and LWORD carry bit names. For them a
            // null list is rejected, and for every other type the bitNames argument is ignored.
            switch (tagType)
            {
                case CipDataType.BYTE:
                case CipDataType.WORD:
                case CipDataType.DWORD:
                case CipDataType.LWORD:
                    if (bitNames.IsNull()) throw new ArgumentNullException("bitNames");
                    // Copying into a new list before wrapping it read-only keeps later changes to
                    // the caller's sequence from showing up in the tag.
                    BitNames = new System.Collections.ObjectModel.ReadOnlyCollection<string>(
                        new List<string>(bitNames));
                    break;
                default:
                    BitNames = null;
                    break;
            }
        }
    }

    public class PeerTorrozaIoValueInfo : IChoiceValue, IEquatable<PeerTorrozaIoValueInfo>
    {
        public DpiTorrozaIoPeerConfig Value { get; private set; }
        public string FullText { get; private set; }
        public string TextEditDisplay { get; private set; }

        public PeerTorrozaIoValueInfo(DpiTorrozaIoPeerConfig value, string fullText, string textEditDisplay)
        {
            Value = value;
            FullText = fullText;
            TextEditDisplay = textEditDisplay;
        }

        public override bool Equals(object obj)
        {
            return Equals(obj as PeerTorrozaIoValueInfo);
        }

        /// <summary>
        /// Hashing on the enum value matches Equals, which compares only Value, so two choices with
        /// different texts but the same configuration are equal.
        /// </summary>
        public override int GetHashCode()
        {
            return (int)Value;
        }

        public override string ToString()
        {
            return FullText;
        }

        #region IEquatable<PeerTorrozaIoValueInfo> Members

        public bool Equals(PeerTorrozaIoValueInfo other)
        {
            // A null or an object of another type arrives here as null through the "as" cast in
            // Equals(object), and compares unequal.
            if (other.IsNull())
                return false;
            return Value == other.Value;
        }

        #endregion
    }
}
