/*
 * Builds the peer I/O view of a comm I/O owner from an XML node. Each attribute holds a parameter
 * number or number list, which is looked up in the owner's parameter table and wrapped as a typed
 * value that points back at this object. A null node marks peer I/O as unsupported and leaves
 * every member null. Otherwise an unparseable number, an unknown parameter or a parameter of the
 * wrong kind throws during construction. All members have private setters and are assigned only in
 * the constructor.
 */
using System;
using System.Windows.Forms;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Xml;
using System.Xml.XPath;

using Microsoft.Win32;
using log4net.Config;

using BRIROTO.BasicObjects;
using BRIROTO.DataModel;
using BRIROTO.StdDrive;
using BRIROTO.StdDrive.DPI.BasicParameters;
using BRIROTO.StdDrive.DPI.Parameters;
using BRIROTO.GUI.Utilities;
using BRIROTO.DataModel.AddIns;
using BRIROTO.Cip.Basic;
using ElnoVan;

namespace BRIROTO.StdDrive.DPI.CommIo
   {
   internal class DpiTorrozaPeerIo : IDpiTorrozaPeerIo
      {
      DpiCommIoTorrozaClass m_owner;

      public DpiTorrozaPeerIo(DpiCommIoTorrozaClass owner, XmlNode node)
         {
         // m_owner is set first because every Create helper looks parameters up through it. The
         // enable wrappers built here also reach the owner through this object while they are
         // being constructed.
         m_owner = owner;
         if (node.IsNull())
            {
            IsSupported = false;
            }
         else
            {
            // Each of these attributes is required. A missing one makes the indexer return null,
            // and reading .Value then throws. IsSupported is set to true once every member is
            // built.
            ToDriveA = CreatePeerIoValue(node.Attributes["ToDriveA"].Value, true);
            ToDriveB = CreatePeerIoValue(node.Attributes["ToDriveB"].Value, true);
            ToNetworkA = CreatePeerIoValue(node.Attributes["ToNetworkA"].Value, false);
            ToNetworkB = CreatePeerIoValue(node.Attributes["ToNetworkB"].Value, false);
            ToDriveTimeout = CreateParInst(node.Attributes["ToDriveTimeout"].Value);
            ToDriveStatus = CreateIoStatus(node.Attributes["ToDriveStatus"].Value);
            ToDriveEnable = CreateIoEnable(node.Attributes["ToDriveEnable"].Value);
            ToNetworkEnable = CreateIoEnable(node.Attributes["ToNetworkEnable"].Value);
            ToNetworkTime = CreateParInst(node.Attributes["ToNetworkTime"].Value);
            ToNetworkSkip = CreateParInst(node.Attributes["ToNetworkSkip"].Value);
            // The instance must also be a bit parameter or the cast throws InvalidCastException.
            ToDriveCommandMask = (IDpiParameterInstanceBit)CreateParInst(node.Attributes["ToDriveCommandMask"].Value);
            ToDrivePeerAddress = CreatePeerAddr(node.Attributes["ToDrivePeerAddress"].Value); 
            // ReferenceAdjust is the one optional attribute; when it is absent
            // ToDriveReferenceAdjust stays null.
            XmlAttribute attr = node.Attributes["ReferenceAdjust"];
            if (attr.IsNotNull())
               {
               ToDriveReferenceAdjust = CreateParInst(attr.Value);
               }
            IsSupported = true;
            }
         }

      /// <summary>
      /// Turns a list of parameter numbers into their instances in the same order. For example,
      /// numbers 10 then 11 give a two-item list of those two parameters. A list that won't parse,
      /// or any unknown number, throws.
      /// </summary>
      private System.Collections.ObjectModel.ReadOnlyCollection<IDpiParameterInstance> CreatePeerAddr(string strAddr)
         {
         List<IDpiParameterInstance> templist = new List<IDpiParameterInstance>();
         List<ushort> parlist;
         if (!Math2.TryParseIntList(strAddr, out parlist))
            throw new Exception("unable to parse numeric list from XML");
         IDpiParameterInstance paraminst;
         foreach (ushort parnum in parlist)
            {
            if (!m_owner.Parameters.Parameters.TryGetValue(parnum, out paraminst))
               throw new Exception("parameter doesn't exist - bad XML");
            templist.Add(paraminst);
            }
         //return immutable copy
         return new System.Collections.ObjectModel.ReadOnlyCollection<IDpiParameterInstance>(templist);
         }



      /// <summary>
      /// The parameter must be an enum instance or the cast throws. The new wrapper reads the
      /// parameter's last value and raises a data-read event while it is being built.
      /// </summary>
      IDpiTorrozaPeerIoEnableValue CreateIoEnable(string strPar)
         {
     
         return new DpiTorrozaPeerIoEnableValue(this, (IDpiParameterInstanceEnum)CreateParInst(strPar));
         }
         

      /// <summary>
      /// Same enum-instance requirement as CreateIoEnable, wrapped as a status value.
      /// </summary>
      IDpiPeerIoStatusValue CreateIoStatus(string strPar)
         {
         return new DpiPeerIoStatusValue(this, (IDpiParameterInstanceEnum)CreateParInst(strPar));
         }



      /// <summary>
      /// Both failures, text that isn't a ushort number and a number missing from the owner's
      /// parameter table, raise the same exception.
      /// </summary>
      private IDpiParameterInstance CreateParInst(string strPar)
         {
         ushort parnum;
         IDpiParameterInstance inst;
         if ((!Math2.TryParseInteger(strPar, out parnum)) || 
             (!m_owner.Parameters.Parameters.TryGetValue(parnum, out inst)))
            throw new Exception("Bad # in XML");
         return inst;
         }

      /// <summary>
      /// isToDrive is true for the ToDrive pair and false for the ToNetwork pair; the parameter
      /// must be an enum instance.
      /// </summary>
      IDpiTorrozaPeerIoValue CreatePeerIoValue(string strVal, bool isToDrive)
         {
         return new DpiTorrozaPeerIoValue(this, (IDpiParameterInstanceEnum)CreateParInst(strVal), isToDrive);
         }



      public IDpiCommIoTorrozaClass Owner { get { return m_owner; } }
      public IDpiParameterInstance ToDriveReferenceAdjust { get; private set; }
      public IDpiTorrozaPeerIoEnableValue ToDriveEnable { get; private set; }
      public IDpiTorrozaPeerIoValue ToDriveA { get; private set; }
      public IDpiTorrozaPeerIoValue ToDriveB { get; private set; }
      public IDpiParameterInstanceBit ToDriveCommandMask { get; private set; }

      public IDpiTorrozaPeerIoEnableValue ToNetworkEnable { get; private set; }
      public IDpiTorrozaPeerIoValue ToNetworkA { get; private set; }
      public IDpiTorrozaPeerIoValue ToNetworkB { get; private set; }

      /// <summary>
      /// Explicit interface member that returns the same owner under the base comm I/O type.
      /// </summary>
      IDpiCommIoClass IDpiPeerIo.Owner { get { return m_owner; } }

      public bool IsSupported { get; private set; }



      public System.Collections.ObjectModel.ReadOnlyCollection<IDpiParameterInstance> ToDrivePeerAddress { get; private set; }
      public IDpiParameterInstance ToDriveTimeout { get; private set; }
      public IDpiPeerIoStatusValue ToDriveStatus { get; private set; }

      public IDpiParameterInstance ToNetworkTime{ get; private set; }
      public IDpiParameterInstance ToNetworkSkip { get; private set; }
      }
   }
