/*
 * Holds one form, internal or scaled, of a reference's preload as last read. It exposes that value
 * through typed and untyped LastRead and reports events through the reference's owning network
 * I/O.
 */
namespace BRIROTO.StdDrive.DSI
{
using BRIROTO.BasicObjects;



    class DsiReferencePreload<TData> : IDsiReferencePreload<TData>
    where TData : IBaseMultiTypeValue
        {

        #region IDsiReferenceValue
        public IDsiReference Owner { get; internal set;}

        public KindredData<TData> LastRead
            {
            get;
            internal set;
            }
        KindredData IChangingValue.LastRead { get { return LastRead; } }


        public IEventSource EventSource { get { return Owner.Owner; } }

        #endregion

        }
}
