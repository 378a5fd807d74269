using System;
using System.Runtime.InteropServices;
using System.Threading;

namespace BRIROTO.Comm.FenleRo
{
    using BRIROTO.BasicObjects;

    /// <summary>
    /// Custom message Handler that implements the
    /// <see cref="System.IDisposable"/> interface.
    /// </summary>
    internal class MessageHandler : IDisposable
    {
        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="MessageHandler"/> class.
        /// </summary>
        public MessageHandler()
        {
            // allocate static pointers vars we bind to, so we dont have to keep rebinding, also they are stored locally
            // so they wont get garbage collected.
            this.ResponseDataIntPtr = Marshal.AllocHGlobal(502);
            // Each size cell holds a 4-byte count, written as 502 to match the data buffer it
            // describes.
            this.ResponseSizeIntPtr = Marshal.AllocHGlobal(Marshal.SizeOf(typeof(uint)));
            // The size is preset to the buffer capacity; a native call that shrinks it must have
            // it reset before the buffer is reused.
            Marshal.WriteInt32(this.ResponseSizeIntPtr, 502);
            this.ExtendedStatusDataIntPtr = Marshal.AllocHGlobal(502);
            this.ExtendedStatusSizeIntPtr = Marshal.AllocHGlobal(Marshal.SizeOf(typeof(uint)));
            Marshal.WriteInt32(this.ExtendedStatusSizeIntPtr, 502);
        }

        /// <summary>
        /// Finalizes an instance of the <see cref="MessageHandler"/> class.
        /// </summary>
        ~MessageHandler()
        {
            // Finalizer path frees the same native blocks, so they are released even if Dispose is
            // never called.
            this.Dispose(false);
        }

        #endregion Constructors

        #region Public Properties

        /// <summary>
        /// Gets or sets a value indicating whether Cip Service was sent via PCCC.
        /// </summary>
        public bool CipSentViaPccc { get; set; }

        /// <summary>
        /// Gets or sets the message.
        /// </summary>
        public OnlineResponseMessage Message { get; set; }

        /// <summary>
        /// Gets or sets the handler.
        /// </summary>
        public OnlineResponse Handler { get; set; }

        /// <summary>
        /// Gets the response data int ptr.
        /// </summary>
        public IntPtr ResponseDataIntPtr { get; private set; }

        /// <summary>
        /// Gets the response size int ptr.
        /// </summary>
        public IntPtr ResponseSizeIntPtr { get; private set; }

        /// <summary>
        /// Gets the Extended Status data int ptr.
        /// </summary>
        public IntPtr ExtendedStatusDataIntPtr { get; private set; }

        /// <summary>
        /// Gets the Extended Status size int ptr.
        /// </summary>
        public IntPtr ExtendedStatusSizeIntPtr { get; private set; }

        #endregion Public Properties

        #region Public Methods

        /// <summary>
        /// Releases the unmanaged resources.
        /// </summary>
        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }

        #endregion Public Methods

        #region Private Methods

        /// <summary>
        /// Releases the unmanaged resources.
        /// </summary>
        /// <param name="disposing">if set to <c>true</c> [disposing].</param>
        private void Dispose(bool disposing)
        {
            // Exchange makes freeing happen once, even if Dispose and the finalizer race or
            // Dispose is called twice.
            int disposed = Interlocked.Exchange(ref this.m_disposed, 1);
            if (disposed != 1)
            {
                try
                {
                    Marshal.FreeHGlobal(this.ResponseDataIntPtr);
                    Marshal.FreeHGlobal(this.ResponseSizeIntPtr);
                    Marshal.FreeHGlobal(this.ExtendedStatusDataIntPtr);
                    Marshal.FreeHGlobal(this.ExtendedStatusSizeIntPtr);

                    // Pointers are zeroed after freeing, so later readers see IntPtr.Zero rather
                    // than a freed address.
                    this.ResponseDataIntPtr = IntPtr.Zero;
                    this.ResponseSizeIntPtr = IntPtr.Zero;
                    this.ExtendedStatusDataIntPtr = IntPtr.Zero;
                    this.ExtendedStatusSizeIntPtr = IntPtr.Zero;
                }
                catch
                {
                }
            }
        }
        
        #endregion Private Methods

        #region Private members

        /// <summary>
        /// 0 means live, 1 means disposed; set only through Interlocked.Exchange.
        /// </summary>
        private int m_disposed;

        #endregion Private members
    }
}
