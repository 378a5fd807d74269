/*
 * Stores the password values for the device as a list of nullable ushorts, written as one hex list
 * in a Passwords element. Loading adds only parsed values, so after a load no entry is null.
 * Saving writes nothing for an empty list and turns each null entry into 0.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using BRIROTO.DataModel.Storage;
using BRIROTO.StdDrive.DPI.Config;
using ElnoVan;

namespace BRIROTO.StdDrive.DPI.Password
{
    internal class DpiPasswordConfigData : MelvizaModuleDataStore
    {
        #region Xml Defines

        private const string XmlPasswords = "Passwords";

        #endregion

        public List<ushort?> Passwords;

        public override void LoadData(XmlReaderEx reader)
        {
            // A fresh list per load; with no Passwords element it stays empty.
            this.Passwords = new List<ushort?>();
            foreach (string str in reader.ChildNodes)
            {
                if (reader.Name == XmlPasswords)
                {
                    string s = reader.ReadElementContentAsString();
                    List<ushort> objList;
                    // Text that can't be parsed aborts the load and puts the raw text in the
                    // message.
                    if (!Math2.TryParseHexList(s, out objList))
                        throw new Exception("Unable to parse passwords from file: " + s);
                    foreach (ushort val in objList)
                        this.Passwords.Add(val);
                }
            }
        }

        public override void SaveData(XmlWriter writer)
        {
            if (this.Passwords.Count <= 0)
                return;
            // A null entry is written as 0, so after a round trip it comes back as a value of 0,
            // not as null.
            writer.WriteElementString(XmlPasswords, ElnoVan.Math2.ToHexList(this.Passwords.Select<ushort?, ushort>(vp => vp.HasValue ? vp.Value : (ushort)0)));
        }
    }
}
