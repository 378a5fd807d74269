/*
 * Module selection payload that extends the base snapshot with a description, an image and I/O
 * layout figures. A RevisionChange flag decides where each figure comes from. When it is set, the
 * values passed to the second constructor are returned. When it is clear, the getters read the
 * module held by the base class at each access, and Revision falls back to the base snapshot. The
 * config-change and revision-change payloads derive from this class through the one-module
 * constructor.
 */
using System;
using System.Drawing;
using SELDALOR.DataAccessor;

namespace SELDALOR.IOFramework
{
    /// <summary>
    /// ModuleSelectedEventArgs
    /// </summary>
    public class ModuleSelectedEventArgs : IOFrameworkEventArgs
    {
        /// <summary>
        /// ModuleSelectedEventArgs
        /// </summary>
        /// <param name="module">ModuleSelectedEventArgs</param>
        public ModuleSelectedEventArgs(IIOModule module)
            : base(module)
        {
            // With a null module nothing here is set: RevisionChange stays false, and because
            // module_ is also null, every count getter returns 0.
            if (module != null)
            {
                // False here means the getters below defer to the module instead of the changed
                // fields.
                RevisionChange = false;
                Description = module.Description;
                changedRevision = module.ModuleRevision;
                changedInputDataCount = 0;
                changedOutputDataCount = 0;
                changedRevision = 0;
                changedNumOfInputs = 0;
                changedNumOfOutputs = 0;
                changedNumOfStatus = 0;
                changedNumOfControls = 0;
                changedStatusOffset = 0;
                changedControlOffset = 0;
            }
        }

        /// <summary>
        /// ModuleSelectedEventArgs
        /// </summary>
        /// <param name="module">related module</param>
        /// <param name="revisionChange">revision changed</param>
        /// <param name="newRev">new revision</param>
        /// <param name="newInputDataCount">new Input Data size</param>
        /// <param name="newOutputDataCount">new Output Data size</param>
        public ModuleSelectedEventArgs(Boolean revisionChange, IIOModule module, 
            UInt16 newRev, UInt16 newInputDataCount,
            UInt16 newOutputDataCount, UInt16 newNumOfInputs, UInt16 newNumOfOutputs, UInt16 newNumOfStatus, UInt16 newNumOfControls,
            UInt16 newStatusOffset, UInt16 newControlOffset, IConfigDataAccessor newDataAccessor
            )
            : base(module)
        {
            if (module != null)
            {
                RevisionChange = revisionChange;
                Description = module.Description;
                // Only a revision change stores the new figures; otherwise they are zeroed, and
                // the getters ignore them because RevisionChange is false. For example,
                // revisionChange true with newInputDataCount 8 makes InputDataCount return 8,
                // whatever the module reports.
                if (revisionChange)
                {
                    changedRevision = newRev;
                    changedInputDataCount = newInputDataCount;
                    changedOutputDataCount = newOutputDataCount;
                    changedNumOfInputs = newNumOfInputs;
                    changedNumOfOutputs = newNumOfOutputs;
                    changedNumOfStatus = newNumOfStatus;
                    changedNumOfControls = newNumOfControls;
                    changedStatusOffset = newStatusOffset;
                    changedControlOffset = newControlOffset;
                    changedDataAccessor = newDataAccessor;
                }
                else
                {
                    changedInputDataCount = 0;
                    changedOutputDataCount = 0;
                    changedRevision = 0;
                    changedNumOfInputs = 0;
                    changedNumOfOutputs = 0;
                    changedNumOfStatus = 0;
                    changedNumOfControls = 0;
                    changedStatusOffset = 0;
                    changedControlOffset = 0;
                    changedRevision = 0;
                }
                // Assigned on both branches, copied from the module at construction time.
                ModuleImage = module.ModuleImage;
            }
        }

        /// <summary>
        /// revision changed
        /// </summary>
        public Boolean RevisionChange { get; private set; }


        /// <summary>
        /// module description
        /// </summary>
        public string Description { get; private set; }

        /// <summary>
        /// revision
        /// </summary>
        public override ushort Revision
        {
            // Example: with RevisionChange true and newRev 0x0203, this returns 0x0203; otherwise
            // it returns the module's ModuleRevision as captured by the base constructor, which is
            // not read again.
            get
            {
                if (RevisionChange)
                    return changedRevision;
                else
                    return base.Revision;
            }
        }


        /// <summary>
        /// Input Data size
        /// </summary>
        public UInt16 InputDataCount
        {
            get {
                        // Unlike Revision, the fallback reads module_.InputDataCount at each
                        // access, so a module updated after the event was raised reports its newer
                        // value; a null module yields 0.
                        if (RevisionChange)
                          return changedInputDataCount;
                        else if (module_ != null)
                            return module_.InputDataCount;
                        else
                            return 0;
                }
        }

        /// <summary>
        /// Output Data Size
        /// </summary>
        public UInt16 OutputDataCount
        {
            get
            {
                if (RevisionChange)
                    return changedOutputDataCount;
                else if (module_ != null)
                    return module_.OutputDataCount;
                else
                    return 0;
            }
        }

        /// <summary>
        /// Same three-way choice as InputDataCount: the changed value, the live module value, or 0.
        /// </summary>
        public UInt16 NumOfInputs
        {
            get
            {
                if (RevisionChange)
                    return changedNumOfInputs;
                else if (module_ != null)
                    return module_.NumOfInputs;
                else
                    return 0;
            }
        }

        public UInt16 NumOfOutputs
        {
            get
            {
                if (RevisionChange)
                    return changedNumOfOutputs;
                else if (module_ != null)
                    return module_.NumOfOutputs;
                else
                    return 0;
            }
        }

        public UInt16 NumOfStatus
        {
            get
            {
                if (RevisionChange)
                    return changedNumOfStatus;
                else if (module_ != null)
                    return module_.NumOfStatus;
                else
                    return 0;
            }
        }

        public UInt16 NumOfControls
        {
            get
            {
                if (RevisionChange)
                    return changedNumOfControls;
                else if (module_ != null)
                    return module_.NumOfControls;
                else
                    return 0;
            }
        }

        /// <summary>
        /// Offsets follow the same rule, so with RevisionChange set, a caller that passed 0 gets 0
        /// even if the module reports another offset.
        /// </summary>
        public UInt16 StatusOffset
        {
            get
            {
                if (RevisionChange)
                    return changedStatusOffset;
                else if (module_ != null)
                    return module_.StatusOffset;
                else
                    return 0;
            }
        }

        public UInt16 ControlOffset
        {
            get
            {
                if (RevisionChange)
                    return changedControlOffset;
                else if (module_ != null)
                    return module_.ControlOffset;
                else
                    return 0;
            }
        }

        /// <summary>
        /// module image
        /// </summary>
        public Image ModuleImage { get; private set; }

        /// <summary>
        /// The changed fields are read only while RevisionChange is true; their values do not
        /// matter otherwise.
        /// </summary>
        private UInt16 changedRevision;

        private UInt16 changedInputDataCount;

        private UInt16 changedOutputDataCount;

        private UInt16 changedNumOfInputs;

        private UInt16 changedNumOfOutputs;

        private UInt16 changedNumOfStatus;

        private UInt16 changedNumOfControls;

        private UInt16 changedStatusOffset;

        private UInt16 changedControlOffset;

        private IConfigDataAccessor changedDataAccessor;

    }
}
