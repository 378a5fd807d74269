using System;
using System.Collections.Generic;

namespace TORLELIX.PipeBase
{
    /// <summary>
    /// Sends a set of PipeTransaction objects to the pipe server.  Discontinues processing on specific errors.
    /// </summary>
    [System.Serializable()]
    public class PipeMultiTransaction : PipeTransaction
    {
        /// <summary>
        /// PipeTransaction object that contains the pipe command to be executed.
        /// </summary>
        public List<PipeTransaction> TransactionList { get; private set; }

        /// <summary>
        /// Default constructor
        /// </summary>
        public PipeMultiTransaction()
        {
            // An empty list runs no steps, leaving AdditionalStatus empty and ErrorObject
            // unchanged.
            TransactionList = new List<PipeTransaction>();
        }

        /// <summary>
        /// Overload constructor.
        /// </summary>
        public PipeMultiTransaction(List<PipeTransaction> transactionList)
        {
            // The list is used as given, not copied, so the caller's later changes are seen during
            // Execute.
            TransactionList = transactionList;
        }

        /// <summary>
        /// Convenience method for executing multiple transactions at a time
        /// 
        /// </summary>
        /// <param name="server"></param>
        public override void Execute(IPipeServer server)
        {
            // clear any previous status
            AdditionalStatus = new List<uint>();

            // Iterate over all transactions and process stop condition if error occurs
            foreach (var tran in TransactionList)
            {
                uint status;
                // Child transactions run in list order on the same server thread. A later step
                // runs only if every earlier one returned status 0.
                tran.Execute(server);

                // copy any error object to parent.  Keep last one to be reported up
                if(null != tran.ErrorObject)
                {
                    // If several children set errors, only the last one is kept. A stored child
                    // error makes this object's Succeeded return false.
                    ErrorObject = tran.ErrorObject;
                }

                status = tran.GeneralStatus;
                // There is one entry per executed child. For three steps where the second returns
                // 0xFF, the list is {0, 255} and the third step never runs.
                this.AdditionalStatus.Add(status);

                // stop if Additional status is non-zero
                if (status != 0)
                {
                    if (null == tran.ErrorObject)
                    {
                        GeneralStatus = status;
                    }
                    break;
                }
            }
        }
    }
}
