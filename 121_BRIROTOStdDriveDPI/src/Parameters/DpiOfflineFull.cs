/*
 * Offline form of a parameter record. It extends the shared record with nine fields named for
 * online limits and default, the scaling parameters, a formula number and a help instance.
 * Equality and hashing add these nine fields on top of the base record's comparison, so any base
 * or offline difference makes two records unequal.
 */
namespace BRIROTO.StdDrive.DPI.Parameters
{
    using ElnoVan;
    using System;

    [Serializable]
    public class DpiOfflineFull : DpiFullData
    {
        public override int GetHashCode()
        {
            // The base hash is the first element, followed by the nine fields widened to int, so a
            // change to any base or offline field changes the hash input.
            return IntHashAlgorithm.GetHashCode(new int[] { base.GetHashCode(), this.OnlineMinParameter, this.OnlineMaxParameter, this.OnlineDefaultParameter, this.MultiplierParameter, this.DivisorParameter, this.BaseParameter, this.OffsetParameter, this.FormulaNumber, this.HelpInstance });
        }

        public override bool Equals(object obj)
        {
            DpiOfflineFull targetObject = obj as DpiOfflineFull;
            if (object.ReferenceEquals(this, targetObject))
            {
                return true;
            }
            // base.Equals is passed the original obj and also checks for an exact type match, so
            // an instance of a subclass never equals a plain DpiOfflineFull.
            return ((((((((((targetObject != null) && base.Equals(obj)) && (this.OnlineMinParameter == targetObject.OnlineMinParameter)) && (this.OnlineMaxParameter == targetObject.OnlineMaxParameter)) && (this.OnlineDefaultParameter == targetObject.OnlineDefaultParameter)) && (this.MultiplierParameter == targetObject.MultiplierParameter)) && (this.DivisorParameter == targetObject.DivisorParameter)) && (this.BaseParameter == targetObject.BaseParameter)) && (this.OffsetParameter == targetObject.OffsetParameter)) && (this.FormulaNumber == targetObject.FormulaNumber)) && (this.HelpInstance == targetObject.HelpInstance);
        }

        public ushort OnlineMinParameter { get; set; }

        public ushort OnlineMaxParameter { get; set; }

        public ushort OnlineDefaultParameter { get; set; }

        public ushort MultiplierParameter { get; set; }

        public ushort DivisorParameter { get; set; }

        public ushort BaseParameter { get; set; }

        public ushort OffsetParameter { get; set; }

        public byte FormulaNumber { get; set; }

        public ushort HelpInstance { get; set; }
    }
}
