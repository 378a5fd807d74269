/*
 * Implements the base for catalog objects that link into chains of caches. Each object holds a
 * base/child link pair and a separate "compatible" base/child pair, which SetBaseCache sets in
 * both directions. Initialization state lives in an InitResult: BaseInitialize runs the subclass's
 * InternalInitialize once, and the child getters initialize an unstarted child on first access.
 * Configuration is copied in either direction between an object and its compatible base through
 * FillConfigData. Disposal marks the state as Disposed, runs subclass hooks, then unlinks from
 * base and children. InitResult records how far initialization got, the version reached and its
 * sources, and its | operator merges two results.
 */
using System.Diagnostics;
using log4net;
using BRIROTO.BasicObjects;
using ElnoVan;
using System;
namespace BRIROTO.DataModel
{
    public abstract class CacheableObject : ICatalogObject
    {
        #region Properties
        /// <summary>
        /// Starts as an Unstarted result. It is assigned InProgress, then the final result, by
        /// BaseInitialize, and becomes Disposed in InternalDispose.
        /// </summary>
        public InitResult InitResult
        {
            [DebuggerStepThrough]
            get { return m_initResult; }
            [DebuggerStepThrough]
            internal set { m_initResult = value; }
        }

        public CacheableObject BaseCache
        {
            // The public link getters throw ObjectDisposedException once the object is disposed.
            // The Internal* counterparts do not check, so disposal code can still walk the links.
            [DebuggerStepThrough]
            get
            {
                CheckDisposed();
                return InternalBaseCache;
            }
        }

        public CacheableObject CompatibleBaseCache
        {
            [DebuggerStepThrough]
            get
            {
                CheckDisposed();
                return InternalCompatibleBaseCache;
            }
        }

        /// <summary>
        /// Passing null unlinks from the current compatible base and clears the child links on
        /// that base that point to this object. compatibleOnly sets only the compatible pair of links.
        /// </summary>
        internal virtual void SetBaseCache(CacheableObject baseCache, bool compatibleOnly)
        {
            // Unlinking only acts through the compatible base: it clears that base's child links
            // where they point here, then nulls both base fields. If no compatible base is set it
            // returns without touching m_baseCache.
            if (ReferenceEquals(baseCache, null))
            {
                if (ReferenceEquals(m_compatibleBaseCache, null))
                {
                    return;
                }

                if (ReferenceEquals(m_compatibleBaseCache.m_childCache, this))
                {
                    m_compatibleBaseCache.m_childCache = null;
                }
                if (ReferenceEquals(m_compatibleBaseCache.m_compatibleChildCache, this))
                {
                    m_compatibleBaseCache.m_compatibleChildCache = null;
                }
                m_baseCache = null;
                m_compatibleBaseCache = null;
                return;
            }

            // Checked only when linking, so unlinking works on an already disposed object, as
            // InternalDispose needs when it unlinks its children.
            CheckDisposed();
            // Linking overwrites the links without clearing the previous base. For example,
            // linking A to B and then to C leaves B.m_compatibleChildCache still pointing at A.
            m_compatibleBaseCache = baseCache;
            baseCache.m_compatibleChildCache = this;
            if (compatibleOnly)
            {
                return;
            }
            m_baseCache = baseCache;
            baseCache.m_childCache = this;
        }

        internal CacheableObject InternalCompatibleBaseCache
        {
            [DebuggerStepThrough]
            get { return m_compatibleBaseCache; }
        }
        internal CacheableObject InternalBaseCache
        {
            [DebuggerStepThrough]
            get { return m_baseCache; }
        }

        public CacheableObject ChildCache
        {
            [DebuggerStepThrough]
            get { CheckDisposed(); return InternalChildCache; }
        }

        public CacheableObject CompatibleChildCache
        {
            [DebuggerStepThrough]
            get { CheckDisposed(); return InternalCompatibleChildCache; }
        }

        /// <summary>
        /// Reading this getter may trigger the child's whole initialization if it is still
        /// Unstarted. This includes the reads in InternalDispose.
        /// </summary>
        internal virtual CacheableObject InternalChildCache
        {
            get
            {
                if (m_childCache != null && m_childCache.InitResult.InitAmount == InitializedAmount.Unstarted)
                {
                    m_childCache.BaseInitialize();
                }
                return m_childCache;
            }
        }

        internal virtual CacheableObject InternalCompatibleChildCache
        {
            get
            {
                if (m_compatibleChildCache != null && m_compatibleChildCache.InitResult.InitAmount == InitializedAmount.Unstarted)
                {
                    m_compatibleChildCache.BaseInitialize();
                }
                return m_compatibleChildCache;
            }
        }
        #endregion Properties
        #region Constructor
        [DebuggerStepThrough]
        internal CacheableObject() { }

        /// <summary>
        /// The finalizer path passes false, so GC.SuppressFinalize is skipped and subclass hooks
        /// see disposing == false.
        /// </summary>
        ~CacheableObject() { InternalDispose(false); }

        [DebuggerStepThrough]
        internal void CheckDisposed()
        {
            if (IsDisposed)
            {
                throw new ObjectDisposedException(GetType().Name);
            }
        }
        #endregion
        #region IDisposable members

        public bool IsDisposed
        {
            get;
            private set;
        }

        public bool Disposing
        {
            get;
            private set;
        }

        /// <summary>
        /// Dispose is used to tell Contained objects to remove their parent references
        /// </summary>
        [DebuggerStepThrough]
        protected virtual void Dispose(bool disposing)
        {
        }

        /// <summary>
        /// Allow inheritors to define their Virtual Dispose method in addition to using the Dispose(bool)
        /// </summary>
        [DebuggerStepThrough]
        internal virtual void InternalVirtDispose(bool disposing)
        {
        }

        internal void InternalDispose(bool disposing)
        {
            // The check-and-set under the lock makes repeated or concurrent dispose calls return
            // at once while one disposal is running or finished.
            lock (this)
            {
                if (IsDisposed || Disposing)
                {
                    return;
                }

                Disposing = true;
            }
            try
            {
                // Marking the result Disposed first means BaseInitialize, which only runs from
                // Unstarted, will not start initialization during or after disposal.
                InitResult = InitResult.GetDisposedResult(InitResult);
                InternalVirtDispose(disposing);
                Dispose(disposing);

                SetBaseCache(null, false);
                // Uses the lazy getter, so an unstarted child is initialized here before being
                // unlinked.
                if (!ReferenceEquals(InternalChildCache, null))
                {
                    InternalChildCache.SetBaseCache(null, false);
                }
                // The compatible child is unlinked only if it still names this object as its
                // compatible base, leaving a child that was already relinked elsewhere alone.
                if (!ReferenceEquals(m_compatibleChildCache, null)
                    && ReferenceEquals(m_compatibleChildCache.m_compatibleBaseCache, this))
                {
                    m_compatibleChildCache.SetBaseCache(null, false);
                }
            }
            finally
            {
                // Runs even if a hook or unlink throws, so the object always ends marked disposed
                // and never stays stuck in Disposing.
                lock (this)
                {
                    IsDisposed = true;
                    Disposing = false;
                }
                if (disposing)
                {
                    GC.SuppressFinalize(this);
                }
            }
        }
        #endregion IDisposable members
        protected internal abstract CacheableObject CloneWithoutData();

        [DebuggerStepThrough]
        ICatalogObject ICatalogObject.CloneWithoutData()
        {
            return CloneWithoutData();
        }

        internal abstract InitResult InternalInitialize();
        internal abstract ResultInfo FillConfigData(CacheableObject cacheToCopy, LoadConfigOptions options);

        /// <summary>
        /// Copies this object's configuration into its compatible base. It throws when there is
        /// none, and the public getter also throws if this object is disposed.
        /// </summary>
        internal virtual void InternalPushDataToBaseCache(LoadConfigOptions options)
        {
            CheckDisposed();
            if (CompatibleBaseCache == null)
            {
                throw new InvalidOperationException("Cannot push data - there is no BaseCache.");
            }
            CompatibleBaseCache.FillConfigData(this, options);
        }

        /// <summary>
        /// The reverse of InternalPushDataToBaseCache: this object refills its configuration from
        /// its compatible base.
        /// </summary>
        internal virtual void InternalResetDataFromBaseCache(LoadConfigOptions options)
        {
            CheckDisposed();
            if (CompatibleBaseCache == null)
            {
                throw new InvalidOperationException("Cannot pull data - there is no BaseCache.");
            }
            FillConfigData(CompatibleBaseCache, options);
        }

        internal virtual InitResult BaseInitialize()
        {
            InitResult result;
            try
            {
                // The check-and-set to InProgress under the lock lets only the first caller run
                // InternalInitialize. A concurrent caller immediately gets the InProgress result,
                // and a later one gets the stored final result.
                lock (this)
                {
                    if (InitResult.InitAmount != InitializedAmount.Unstarted)
                    {
                        return InitResult;
                    }
                    InitResult = InitResult.GetInProgressResult();
                }

                // Runs outside the lock so a long initialization does not block readers that lock
                // this object.
                result = InternalInitialize();
            }
            catch (Exception e)
            {
                // Any exception becomes a failed result. The three-argument constructor sets its
                // amount to Failed with Version0 and no sources, instead of leaving the object
                // InProgress.
                result = new InitResult(new ExceptionResult(e), Math2.Version0, InitializeFrom.None);
            }

            lock (this)
            {
                InitResult = result;
                return result;
            }
        }

        #region Private Member Variables

        private CacheableObject m_baseCache;
        private CacheableObject m_childCache;
        private CacheableObject m_compatibleBaseCache;
        private CacheableObject m_compatibleChildCache;
        private InitResult m_initResult = InitResult.GetUnstartedResult();

        #endregion
        #region Logging
        private static readonly ILog logger = LogManager.GetLogger(typeof(CacheableObject));
        #endregion
    }

    /// <summary>
    /// This class is meant to show how far an object has been initialized
    /// </summary>
    public class InitResult : ResultInfo
    {
        #region Logging
        private static readonly ILog logger = LogManager.GetLogger(typeof(InitResult));
        #endregion

        /// <summary>
        /// Merges in this order of precedence: a null side yields the other, a canceled side wins,
        /// then a failed side, then an Unstarted side yields the other. Otherwise the result takes
        /// the lower version and ORs the sources. For example, 2.0 from X merged with 1.5 from Y
        /// gives 1.5 from X|Y, and its amount becomes Full, or Secondhand if the lower version is
        /// Version0.
        /// </summary>
        public static InitResult operator |(InitResult result1, InitResult result2)
        {
            if (result1.IsNull())
            {
                return result2;
            }
            if (result2.IsNull())
            {
                return result1;
            }
            if (result1.IsCanceled)
            {
                return result1;
            }
            if (result2.IsCanceled)
            {
                return result2;
            }
            if (!result1.IsSuccess)
            {
                return result1;
            }
            if (!result2.IsSuccess)
            {
                return result2;
            }
            if (result1.InitAmount == InitializedAmount.Unstarted)
            {
                return result2;
            }
            if (result2.InitAmount == InitializedAmount.Unstarted)
            {
                return result1;
            }

            return new InitResult(Math2.Min(result1.InitializedTo, result2.InitializedTo),
                                  result1.DidInitializeFrom | result2.DidInitializeFrom);
        }
        /// <summary>
        /// Returns a canceled object - same as calling the constructor
        /// </summary>
        [Obsolete("use GetCanceledResult instead")]
        public static InitResult CanceledResult = GetCanceledResult();

        /// <summary>
        /// Uses the private constructor, so the result is unsuccessful, canceled and Failed.
        /// </summary>
        public static InitResult GetCanceledResult()
        {
            return new InitResult();
        }

        /// <summary>
        /// Returns an unstarted object
        /// </summary>
        [Obsolete("Use GetUnstartedResult instead")]
        public static InitResult Unstarted =
            new InitResult(Math2.Version0, InitializeFrom.None)
                {InitAmount = InitializedAmount.Unstarted};

        public static InitResult GetInProgressResult()
        {
            // The initializer overrides the amount the constructor derives; Version0 would
            // otherwise give Secondhand.
            return new InitResult(Math2.Version0, InitializeFrom.None)
                {InitAmount = InitializedAmount.InProgress};
        }

        public static InitResult GetUnstartedResult()
        {
            return new InitResult(Math2.Version0, InitializeFrom.None)
                {InitAmount = InitializedAmount.Unstarted};
        }

        /// <summary>
        /// Keeps the prior result, version and sources but forces the amount to Disposed. When the
        /// prior result failed, the three-argument constructor has already reset the version and
        /// sources to Version0 and None.
        /// </summary>
        internal static InitResult GetDisposedResult(InitResult result)
        {
            if (result.IsNull())
            {
                return new InitResult(Math2.Version0, InitializeFrom.None)
                    {InitAmount = InitializedAmount.Disposed};
            }
            return new InitResult(result, result.InitializedTo, result.DidInitializeFrom)
                {InitAmount = InitializedAmount.Disposed};
        }

        public InitializedAmount InitAmount
        {
            get; private set;
        }

        /// <summary>
        /// retrurns the Version that this class was initialized to
        /// </summary>
        public System.Version InitializedTo
        {
            get; private set;
        }

        /// <summary>
        /// Returns the From States that this class has initialized along (so far).
        /// </summary>
        public InitializeFrom DidInitializeFrom
        {
            get; private set;
        }

        /// <summary>
        /// Version0 is read as Secondhand and any other version as Full; the comparison uses
        /// Version's overloaded equality.
        /// </summary>
        public InitResult(Version objectVersion, InitializeFrom didInitFrom)
            : base(true)
        {
            InitAmount = objectVersion == Math2.Version0
                                ? InitializedAmount.Secondhand
                                : InitializedAmount.Full;

            InitializedTo = objectVersion;
            DidInitializeFrom = didInitFrom;
        }

        /// <summary>
        /// Creates a canceled, failed result.
        /// </summary>
        private InitResult()
            : base(false, true)
        {
            InitAmount = InitializedAmount.Failed;
            InitializedTo = Math2.Version0;
            DidInitializeFrom = InitializeFrom.None;
        }

        /// <summary>
        /// An error result always reads as Failed, at Version0, with no sources.
        /// </summary>
        public InitResult(ResultInfoErrorText errorMessage)
            : base(errorMessage)
        {
            InitAmount = InitializedAmount.Failed;
            InitializedTo = Math2.Version0;
            DidInitializeFrom = InitializeFrom.None;
        }

        /// <summary>
        /// A null version is logged and replaced with Version0. On success, unlike the two-argument
        /// constructor, Version0 yields Disposed rather than Secondhand. On failure the version and
        /// sources are reset.
        /// </summary>
        public InitResult(ResultInfo result, Version objectVersion, InitializeFrom didInitFrom)
            : base(result)
        {
            InitAmount = result.IsSuccess ? InitializedAmount.Full : InitializedAmount.Failed;
            if (objectVersion == null)
            {
                if (logger.IsErrorEnabled)
                {
                    logger.Error("Version is null - passed into InitResult");
                }
                
                objectVersion = Math2.Version0;
            }

            if (result.IsSuccess)
            {
                if (objectVersion == Math2.Version0)
                {
                    InitAmount = InitializedAmount.Disposed;
                }

                InitializedTo = objectVersion;
                DidInitializeFrom = didInitFrom;
            }
            else
            {
                InitializedTo = Math2.Version0;
                DidInitializeFrom = InitializeFrom.None;
            }
        }
    }
}
