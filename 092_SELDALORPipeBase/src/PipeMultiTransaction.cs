/*
 * Runs a list of child transactions in order against one server, stopping at the first child whose
 * GeneralStatus is nonzero.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization.Formatters.Binary;

namespace SELDALOR.PipeBase
{
    [Serializable]
    public class PipeMultiTransaction : PipeTransaction
    {
        public List<PipeTransaction> TransactionList { get; private set; }

        public PipeMultiTransaction()
        {
            TransactionList = new List<PipeTransaction>();
        }

        public PipeMultiTransaction(List<PipeTransaction> transactionList)
        {
            TransactionList = transactionList;
        }

        public override void Execute(IPipeServer server)
        {
            // Each child's status is appended in turn; for example, children returning 0 and then
            // 0xFF give {0, 0xFF}, and any third child never runs.
            AdditionalStatus = new List<uint>();
            uint GenStatus = 0;
            foreach (PipeTransaction pt in TransactionList)
            {
                pt.Execute(server);
                if (pt.ErrorObject != null)
                {
                    // The error is assigned directly rather than through AddErrorObject, so this
                    // object's own GeneralStatus stays unchanged; the last child error seen is
                    // kept, and Succeeded reports it.
                    this.ErrorObject = pt.ErrorObject;
                }

                GenStatus = pt.GeneralStatus;
                AdditionalStatus.Add(GenStatus);

                if (GenStatus != 0)
                {
                    break;
                }
            }
        }
    }
}
