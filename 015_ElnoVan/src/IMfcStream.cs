namespace ElnoVan
{
    using System;
    using System.IO;
    using System.Runtime.InteropServices;
    using STATSTG = System.Runtime.InteropServices.ComTypes.STATSTG;

    /// <summary>
    /// The COM IStream interface, with a SeekOrigin for the seek mode and unsigned counts, as
    /// the DeviceLogix editor's persistence calls use it. The methods keep IStream's order.
    /// </summary>
    [ComImport]
    [Guid("0000000C-0000-0000-C000-000000000046")]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IMfcStream
    {
        void Read([Out, MarshalAs(UnmanagedType.LPArray, SizeParamIndex = 1)] byte[] pv, uint cb, out uint pcbRead);

        void Write([MarshalAs(UnmanagedType.LPArray, SizeParamIndex = 1)] byte[] pv, uint cb, out uint pcbWritten);

        void Seek(long dlibMove, SeekOrigin dwOrigin, out ulong plibNewPosition);

        void SetSize(ulong libNewSize);

        void CopyTo(IMfcStream pstm, ulong cb, out ulong pcbRead, out ulong pcbWritten);

        void Commit(uint grfCommitFlags);

        void Revert();

        void LockRegion(ulong libOffset, ulong cb, uint dwLockType);

        void UnlockRegion(ulong libOffset, ulong cb, uint dwLockType);

        void Stat(out STATSTG pstatstg, uint grfStatFlag);

        void Clone(out IMfcStream ppstm);
    }
}
