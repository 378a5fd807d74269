/*
 * Wraps a 16-bit plug-in revision for a revision list, displaying only its major number and
 * sorting highest first.
 */
using System;

namespace TorvaZa.ConnectedComponentsWorkbench.DeviceConfigurationPresenterInterface.UPGeneral
{
    public class UPRevisonDisplayObject : IComparable<UPRevisonDisplayObject>
    {
        public UPRevisonDisplayObject(UInt16 revision)
        {
            RevisionValue = revision;
            DisplayRevisionValue = GetDisplayString(revision);
        }

        private string GetDisplayString(UInt16 revsion)
        {
            // High byte only, e.g. 0x0302 displays "3", so 0x0301 and 0x0302 show the same text.
            return (revsion >> 8).ToString();
        }

        public UInt16 RevisionValue { get; private set; }

        public string DisplayRevisionValue { get; private set; }

        public override string ToString()
        {
            return DisplayRevisionValue;
        }

        #region IComparable<UPRevisonDisplayObject> Members

        /// <summary>
        /// Reversed ordering so List.Sort puts higher revisions first; the full value, minor byte
        /// included, is compared.
        /// </summary>
        public int CompareTo(UPRevisonDisplayObject other)
        {
            if (RevisionValue > other.RevisionValue)
            {
                return -1;
            }
            else if (RevisionValue < other.RevisionValue)
            {
                return 1;
            }
            else
            {
                return 0;
            }

        }

        #endregion
    }
}
