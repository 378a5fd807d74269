/*
 * Holds interrupt configuration as three plain lists: interrupt entries, interrupt type
 * definitions with their typed fields, and POU entries. The constructors create every list empty,
 * so new instances can be filled without null checks. Interrupt entries and POU entries share a
 * 64-bit PouNumber. InterruptEntry uses value equality over its instance, POU number and value, so
 * matching entries compare equal in sets and dictionaries.
 */
using System;
using System.Collections.Generic;

namespace SELDALOR.BridgedObjects
{
    public class BridgedInterruptData
    {
        /// <summary>
        /// Numbering starts at 1 and no member has the value 0, so an unset FieldType is not a
        /// named member.
        /// </summary>
        public enum Micro800InterruptDataTypes
        {
            BOOL = 1,
            SINT = 2,
            DINT = 3,
            REAL = 4,
            TIME = 5,
            STRING = 6,
            LREAL = 7,
            INT = 8,
            LINT = 9,
            USINT = 10,
            UINT = 11,
            UDINT = 12,
            ULINT = 13,
            DATE = 14,
            BYTE = 15,
            WORD = 16,
            DWORD = 17,
            LWORD = 18,
            SAFEBOOL = 19,
        }

        public BridgedInterruptData()
        {
            this.InterruptList = new List<InterruptEntry>();
            this.InterruptTypes = new List<InterruptType>();
            this.PouList = new List<PouEntry>();
        }

        public List<InterruptEntry> InterruptList { get; set; }
        public List<InterruptType> InterruptTypes { get; set; }
        public List<PouEntry> PouList { get; set; }

        public class InterruptType
        {
            public InterruptType()
            {
                this.Fields = new List<Fields>();
            }

            public Int32 Number { get; set; }
            public String Name { get; set; }
            public Int32 MaxInstance { get; set; }
            public Int32 RefDefType { get; set; }
            public List<Fields> Fields { get; set; }

            public override string ToString()
            {
                return this.Name;
            }
        }

        public class Fields
        {
            public Fields() { }

            public Micro800InterruptDataTypes FieldType { get; set; }
            public String Name { get; set; }
            public String Comment { get; set; }

            /// <summary>
            /// Unlike the other members this is a public field rather than a property; null means
            /// no value is set.
            /// </summary>
            public Int32? Value;
        }

        public class InterruptEntry
        {
            public InterruptEntry() { }

            public String Value { get; set; }
            public Int32 InterruptInstance { get; set; }
            public Int64 PouNumber { get; set; }
            public String InterruptType { get; set; }
            public String AssignedPou { get; set; }

            public override string ToString()
            {
                return String.Format("InterruptEntry: {0},{1},{2}", InterruptInstance, PouNumber, Value);
            }

            /// <summary>
            /// Only InterruptInstance, PouNumber and Value take part, so entries differing only in
            /// InterruptType or AssignedPou are equal; Value is compared ordinally and is
            /// case-sensitive.
            /// </summary>
            public override bool Equals(Object obj)
            {
                if (Object.ReferenceEquals(obj, this))
                {
                    return true;
                }

                // The cast yields null both for a null argument and for any other type, and both
                // cases return false.
                InterruptEntry ie = obj as InterruptEntry;
                if (ie == null)
                {
                    return false;
                }

                bool result = (ie.InterruptInstance == InterruptInstance)
                       && (ie.PouNumber == PouNumber)
                       && (ie.Value == Value);

                return result;
            }

            /// <summary>
            /// Hashes the same three members that Equals compares, so equal entries hash alike;
            /// unchecked lets the multiplications wrap instead of throwing, and a null Value adds
            /// 0.
            /// </summary>
            public override int GetHashCode()
            {
                unchecked
                {
                    int hash = 17;
                    hash = (hash * 31) + InterruptInstance.GetHashCode();
                    hash = (hash * 31) + PouNumber.GetHashCode();
                    hash = (hash * 31) + (Value == null ? 0 : Value.GetHashCode());
                    return hash;
                }
            }
        }

        public class PouEntry
        {

            public PouEntry() { }

            public String Name { get; set; }
            public Int64 PouNumber { get; set; }

            public override string ToString()
            {
                return this.Name;
            }
        }
    }
}
