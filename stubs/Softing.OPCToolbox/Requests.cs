// Stand-in for Softing's OPC toolbox (.NET layer over the native OTB and DCOM): requests, transactions and the creator.
using System;
using System.Collections;
using System.Threading;

namespace Softing.OPCToolbox.Server
{
  public enum EnumTransactionType { READ, WRITE }

  public class DaRequest
  {
    internal DaTransaction Transaction;
    internal bool IsCompleted;

    public DaRequest(EnumTransactionType transactionType, IntPtr sessionHandle, DaAddressSpaceElement element,
      int propertyId, IntPtr requestHandle)
    {
      TransactionType = transactionType;
      AddressSpaceElement = element;
      PropertyId = propertyId;
    }

    public EnumTransactionType TransactionType { get; private set; }
    public DaAddressSpaceElement AddressSpaceElement { get; private set; }
    public int PropertyId { get; private set; }
    public EnumResultCode Result { get; set; }
    public ValueQT Value { get; set; }

    /// <summary>Hands the value and result back to the client and removes the request from its transaction.</summary>
    public int Complete()
    {
      DaTransaction tx = Transaction;
      if (tx == null) { IsCompleted = true; return 0; }
      lock (tx.Requests)
      {
        IsCompleted = true;
        tx.Requests.Remove(this);
        Monitor.PulseAll(tx.Requests);
      }
      return 0;
    }
  }

  public class DaTransaction
  {
    static int s_key;

    public DaTransaction(EnumTransactionType transactionType, DaRequest[] requests, IntPtr sessionKey)
    {
      TransactionType = transactionType;
      Requests = ArrayList.Synchronized(new ArrayList());
      Key = (uint)Interlocked.Increment(ref s_key);
      foreach (DaRequest r in requests)
      {
        r.Transaction = this;
        Requests.Add(r);
      }
    }

    public EnumTransactionType TransactionType { get; private set; }
    public ArrayList Requests { get; private set; }
    public uint Key { get; private set; }
    public bool IsEmpty { get { return Requests.Count == 0; } }

    public int CompleteRequests()
    {
      foreach (DaRequest r in Requests.ToArray())
        r.Complete();
      return 0;
    }

    public virtual int HandleReadRequests() { return CompleteRequests(); }

    public virtual int HandleWriteRequests() { return CompleteRequests(); }

    /// <summary>Waits until every request is completed or the timeout passes.</summary>
    internal bool WaitEmpty(int timeoutMs)
    {
      DateTime end = DateTime.UtcNow.AddMilliseconds(timeoutMs);
      lock (Requests)
      {
        while (Requests.Count > 0)
        {
          int left = (int)(end - DateTime.UtcNow).TotalMilliseconds;
          if (left <= 0) return false;
          Monitor.Wait(Requests, Math.Min(left, 100));
        }
      }
      return true;
    }
  }

  public class Creator
  {
    public virtual DaAddressSpaceRoot CreateDaAddressSpaceRoot()
    {
      return new DaAddressSpaceRoot(EnumAddressSpaceType.OBJECT_STRING_BASED);
    }

    public virtual DaAddressSpaceElement CreateInternalDaAddressSpaceElement(string itemId, string name, uint userData,
      IntPtr objectHandle, IntPtr parentHandle)
    {
      return new DaAddressSpaceElement(itemId, name, userData, objectHandle, parentHandle);
    }

    public virtual DaRequest CreateRequest(EnumTransactionType transactionType, IntPtr sessionHandle,
      DaAddressSpaceElement element, int propertyId, IntPtr requestHandle)
    {
      return new DaRequest(transactionType, sessionHandle, element, propertyId, requestHandle);
    }

    public virtual DaTransaction CreateTransaction(EnumTransactionType transactionType, DaRequest[] requests, IntPtr sessionKey)
    {
      return new DaTransaction(transactionType, requests, sessionKey);
    }
  }
}
