using System;

namespace SELDALOR.Micro800Controller
{
    /// <summary>
    /// The transaction steps of a simulation transaction; each throws until a subclass overrides
    /// it, as in the other transaction bases.
    /// </summary>
    public abstract partial class SimulationTransactionBase
    {
        public virtual bool CheckPreconditions()
        {
            throw new NotImplementedException();
        }

        public virtual void TakeCorrectiveAction()
        {
            throw new NotImplementedException();
        }

        public virtual void Execute()
        {
            throw new NotImplementedException();
        }

        public virtual bool CheckPostconditions()
        {
            throw new NotImplementedException();
        }

        public virtual void HandleFailureStates()
        {
            throw new NotImplementedException();
        }
    }
}
