using BRIROTO.BasicObjects;

namespace BRIROTO.StdDrive.DSI.Router
{
    /// <summary>
    /// The parameter syncs write a value as its text: parsed by the value itself, then written.
    /// </summary>
    internal static class DsiTextWrite
    {
        internal static ResponseMessage<KindredData<TData>> SynchronousWrite<TData>(this IWritableValue<TData> value, string text)
        {
            KindredData<TData> data;
            ResultInfo parsed = value.TryParse(text, out data);
            if (!parsed.IsSuccess)
            {
                return new ResponseMessage<KindredData<TData>>(parsed);
            }
            return value.SynchronousWrite(data.Value_Data, MessagePriority.Normal);
        }
    }
}
