using System.Collections.Generic;
using BRIROTO.DataModel;
using ElnoVan;

namespace BRIROTO.StdDrive
{
   /// <summary>
   /// The ID of a DPI SI that combines both the normal level in T S B F G M m where header of this is uppercase 'H'
   /// and the host level in T S B F G M m where header of this is lowercase 'h'.
   /// </summary>
   [System.Serializable]
   public class DpiSiId :
      DpiId
   {
      public const char HostDriveChar1 = 'H';
      public const char HostDriveChar2 = 'h';

      //=================================================================================================================
      /// <summary>
      /// Normally should be DPI normal device, not SI device
      /// </summary>
      public DpiId HostId { get; private set; }

      //=================================================================================================================
      protected DpiSiId() { }
      /// <summary>
      /// Constructor must ensure that the component DPIs are completely valid
      /// </summary>
      public DpiSiId(DpiId portId, DpiId hostId) :
         base(portId.NormalVersion, portId.BrandCode, portId.FamilyCode, portId.ConfigCode, portId.CustomCode, portId.CustomVersion)
      {
         // The exact type is compared, so any subclass of DpiId, including DpiSiId itself, is
         // rejected as a host and hosts never nest.
         if (hostId.GetType() != typeof(DpiId))
            throw new System.ArgumentException("Host must be a normal device, not an SI device");
         HostId = hostId;
      }

      //=================================================================================================================
      /// <summary>
      /// Checks whether the catalog ID has more than the 9 parts of a normal DPI ID, i.e. whether it carries
      /// the host level. The values of the parts are not checked.
      /// </summary>
      public static bool IsSiId(IList<ModuleCatalogIdPart> idParts)
      {
         // Only the count is checked; CreateId still validates the headers of parts 9 and 10 and
         // throws if they are wrong.
         return idParts.Count > 9;
      }

      /// <summary>
      /// Creates the DPI SI ID from the catalog ID parts.
      /// Throws an ArgumentException if the parts are not a valid DPI SI ID.
      /// </summary>
      public static DpiSiId CreateId(IList<ModuleCatalogIdPart> idParts)
      {
         // Parses and validates the first nine parts as a normal DPI ID; its exceptions pass
         // through before the host parts are read.
         DpiId mainId = DpiId.CreateId(idParts);
         // Index 9 must carry 'H' and index 10 'h'; a list of exactly ten parts fails on the index
         // 10 read rather than here.
         if (idParts[9].HeaderChar != HostDriveChar1 || idParts[10].HeaderChar != HostDriveChar2)
            throw new System.ArgumentException("Invalid parts");

         DpiId hostId;
         if(!DpiId.TryParseHostId(idParts[9].Number,idParts[10].Number, out hostId))
            throw new System.ArgumentException("Not DPI SI ID");

         return new DpiSiId(mainId, hostId);
      }

      //=================================================================================================================
      protected override List<ModuleCatalogIdPart> GetAllIdParts()
      {
         List<ModuleCatalogIdPart> idParts = base.GetAllIdParts();

         ulong val1, val2;
         // The host ID is packed into two numbers, one per header, the reverse of TryParseHostId
         // in CreateId.
         DpiId.AssembleHostLevel(HostId, out val1, out val2);
         idParts.Add(new ModuleCatalogIdPart(HostDriveChar1, val1));
         idParts.Add(new ModuleCatalogIdPart(HostDriveChar2, val2));
         return idParts;
      }

      //=================================================================================================================
      public DpiId GetMainId()
      {
         // Drops the host level, giving a plain DpiId with the same normal-level values.
         return new DpiId(NormalVersion, BrandCode, FamilyCode, ConfigCode, CustomCode, CustomVersion);
      }
   }
}
