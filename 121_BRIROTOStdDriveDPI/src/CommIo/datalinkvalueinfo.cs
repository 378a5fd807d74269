using System;
using System.Diagnostics.CodeAnalysis;
using BRIROTO.GUI.Utilities;
using BRIROTO.StdDrive.DPI.Logic;
using ElnoVan;

namespace BRIROTO.StdDrive.DPI.CommIo
{
    /// <summary>
    /// Enumeration value/text class for datalink values
    /// </summary>
    public class DatalinkValueInfo : IChoiceValue, IEquatable<DatalinkValueInfo>
    {
        /// <summary>
        /// Raw value
        /// </summary>
        public uint Value { get; private set; }
        /// <summary>
        /// Full descriptor
        /// </summary>
        public string FullText { get; private set; }
        /// <summary>
        /// Text appearing in an edit ctrl
        /// </summary>
        public string TextEditDisplay { get; private set; }

        /// <summary>
        /// Normal constructor
        /// </summary>
        /// <param name="value"></param>
        /// <param name="fullText"></param>
        /// <param name="textEditDisplay"></param>
        public DatalinkValueInfo(uint value, string fullText, string textEditDisplay)
        {
            this.Value = value;
            this.FullText = fullText;
            this.TextEditDisplay = textEditDisplay;
        }

        /// <summary>
        /// Equality override
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        public override bool Equals(object obj)
        {
            return Equals(obj as DatalinkValueInfo);
        }

        /// <summary>
        /// Hash code override
        /// </summary>
        /// <returns></returns>
        public override int GetHashCode()
        {
            // The cast wraps values above int.MaxValue to negative numbers; this is harmless
            // because the hash only needs to be consistent with Equals.
            return (int)Value;
        }

        /// <summary>
        /// toString override
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            return FullText;
        }

        /// <summary>
        /// A null argument returns false rather than throwing; the texts are ignored.
        /// </summary>
        public bool Equals(DatalinkValueInfo other)
        {
            if (other.IsNull())
                return false;
            return Value == other.Value;
        }

    }
}
