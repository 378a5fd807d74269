/*
 * Holds one reference count for a variable. The count starts at 1 on creation, goes up and down
 * under a per-instance lock, and never drops below zero.
 */
namespace SELDALOR.RunModeDownload.VariableMarker
{
    public class RmdVariableReferenceCount
    {
        private object _synObj = new object();

        public string VariableName { get; private set; }
        private int _referenceCount;
        public int ReferenceCount
        {
            get { return _referenceCount; }
        }

        public RmdVariableReferenceCount(string varName)
        {
            this.VariableName = varName;
            // Creation counts as the first reference, so callers add a new object instead of
            // incrementing an existing one.
            _referenceCount = 1; // starting positive

            return;
        }

        //Increment reference count
        public int IncrementReference()
        {
            lock (_synObj)
            {
                _referenceCount++;
            }

            return this.ReferenceCount;
        }
        

        //Decrement reference count
        public int DecrementReference()
        {
            lock (this._synObj)
            {
                this._referenceCount--;

                // Extra decrements stop at zero: starting from 1, two calls return 0 and then 0.
                if (_referenceCount < 0)
                {
                    _referenceCount = 0;
                }
            }

            return _referenceCount;
        }
    }
}
