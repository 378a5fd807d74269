/*
 * Tracks progress of work that can be split into weighted subtasks, rolling each subtask's
 * fraction up into its parent and raising one Update event from the root. A root is made with the
 * public constructor; CreateSubTasks builds children through the private one, each sharing the
 * parent's cancel event and starting with its cancel flag. UpdateCompletion on any task stores a
 * fraction from 0 to 1 and a text, then SendUpdate climbs the parent chain, recomputing weighted
 * percentages and prefixing each ancestor's text, until the root raises Update. Setting Cancel
 * anywhere flags the whole tree, and TieToTask lets a separate task's updates and cancellation
 * drive this one.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using ElnoVan;

namespace BRIROTO.BasicObjects
{
    public class ProgressTask
    {
        private static log4net.ILog logger = log4net.LogManager.GetLogger(typeof(ProgressTask));
        /// <summary>
        /// Subscribers join the cancel event shared by every task in the tree, since each subtask
        /// reuses its parent's event; handlers see the root as sender whichever task set Cancel.
        /// </summary>
        public event EventHandler<EventArgs<bool>> CancelEvent
        {
            add
            {
                if (m_cancelEvent.IsNotNull())
                {
                    m_cancelEvent.Add(value);
                }
            }
            remove
            {
                if (m_cancelEvent.IsNotNull())
                {
                    m_cancelEvent.Remove(value);
                }
            }
        }

        /// <summary>
        /// Only a root raises this event, because SendUpdate forwards to the parent whenever one
        /// exists; handlers added to a subtask are kept but not called by this class.
        /// </summary>
        public event EventHandler<ProgressUpdateInfo> Update
        {
            add { m_update.Add(value); }
            remove { m_update.Remove(value); }
        }

        public object UserToken
        {
            get;
            set;
        }

        /// <summary>
        /// Read-only view over m_subTasks; CreateSubTasks refills that same list in place, so a
        /// reference obtained earlier shows the new subtasks.
        /// </summary>
        public ReadOnlyCollection<ProgressTask> SubTasks
        {
            get;
            private set;
        }

        private ProgressTask m_parent;

        public ProgressTask Parent
        {
            [DebuggerStepThrough]
            get { return m_parent; }
        }

        private bool m_cancel;

        public bool Cancel
        {
            [DebuggerStepThrough]
            get { return m_cancel; }
            // Walks up to the root, then visits every task with an explicit stack, setting each
            // flag, then raises the shared cancel event once with the root as sender and the new
            // value; setting false clears all flags the same way. The lock is taken on this task
            // only, not on the others it writes.
            set
            {
                lock (this)
                {
                    // Find the root task.
                    ProgressTask root = this;
                    while (root.m_parent != null)
                    {
                        root = root.m_parent;
                    }

                    // Set the cancel flag on the root task and all children.
                    ProgressTask root2 = root;
                    Stack<ProgressTask> tasks = new Stack<ProgressTask>();
                    tasks.Push(root);
                    while (tasks.Count != 0)
                    {
                        root = tasks.Pop();

                        root.m_cancel = value;
                        if (root.m_subTasks != null)
                        {
                            foreach (ProgressTask sub in root.m_subTasks)
                            {
                                tasks.Push(sub);
                            }
                        }
                    }

                    root2.m_cancelEvent.Invoke(root2, new EventArgs<bool>(value));
                }
            }
        }

        /// <summary>
        /// Relative weight among siblings in the parent's weighted average; a root gets 100, but a
        /// root's scale is never read, since only a parent's SendUpdate reads Scale.
        /// </summary>
        public uint Scale
        {
            get;
            private set;
        }

        /// <summary>
        /// A fraction from 0 to 1, not a value out of 100: either the clamped value from
        /// UpdateCompletion or the weighted average of the subtasks.
        /// </summary>
        public double PercentDone
        {
            get;
            private set;
        }

        public string CurrentTask
        {
            get;
            private set;
        }

        private List<ProgressTask> m_subTasks;
        /// <summary>
        /// -1 means no fraction has been set directly since construction or the last
        /// CreateSubTasks, which lets SendUpdate derive PercentDone from the subtasks; any
        /// UpdateCompletion with a fraction turns that off until CreateSubTasks runs again.
        /// </summary>
        private double m_localPctDone = -1;
        private WeakEvent<ProgressUpdateInfo> m_update = new WeakEvent<ProgressUpdateInfo>();
        private WeakEvent<EventArgs<bool>> m_cancelEvent;
        /// <summary>
        /// Separate task whose updates and cancellation are mirrored into this one; at most one at
        /// a time, replaced by TieToTask and dropped by CreateSubTasks.
        /// </summary>
        private ProgressTask m_tiedChild;

        /// <summary>
        /// Makes a root: it has no parent, owns a new cancel event, and the callback becomes the
        /// first Update subscriber, receiving userToken with every update.
        /// </summary>
        [DebuggerStepThrough]
        public ProgressTask(EventHandler<ProgressUpdateInfo> callback, object userToken)
        {
            this.Update += callback;
            UserToken = userToken;
            PercentDone = 0;
            this.Scale = 100;
            this.m_subTasks = new List<ProgressTask>();
            this.SubTasks = new ReadOnlyCollection<ProgressTask>(this.m_subTasks);
            m_cancelEvent = new WeakEvent<EventArgs<bool>>();
        }

        /// <summary>
        /// Copies the parent's current cancel flag and the reference to its cancel event, but takes
        /// no update callback, since a subtask's updates go to its parent.
        /// </summary>
        [DebuggerStepThrough]
        private ProgressTask(ProgressTask parent, uint scale)
        {
            m_parent = parent;
            m_cancel = parent.m_cancel;
            Scale = scale;
            PercentDone = 0;

            this.m_subTasks = new List<ProgressTask>();
            this.SubTasks = new ReadOnlyCollection<ProgressTask>(this.m_subTasks);
            m_cancelEvent = m_parent.m_cancelEvent;
        }

        /// <summary>
        /// Creates a series of subtasks, one for each supplied scale.
        /// </summary>
        public ReadOnlyCollection<ProgressTask> CreateSubTasks(IEnumerable<uint> taskScales)
        {
            lock (this)
            {
                // Drops any tied task and resets the local fraction so this task's percentage
                // comes only from the new subtasks; an empty taskScales leaves no subtasks, so
                // PercentDone stays 0 until a fraction is set directly.
                ReleaseChildTask();
                m_localPctDone = -1;
                PercentDone = 0;
                List<ProgressTask> list = new List<ProgressTask>();
                foreach (uint scale in taskScales)
                {
                    list.Add(new ProgressTask(this, scale));
                }
                if (list.Count < 1)
                {
                    if (logger.IsDebugEnabled)
                    {
                        logger.Debug("Creating 0 sub tasks");
                    }
                }
                this.m_subTasks.Clear();
                this.m_subTasks.AddRange(list);
            }

            return SubTasks;
        }

        /// <summary>
        /// Subscribes to the given task so its updates and cancellation flow into this one,
        /// releasing any previous tie first; null throws ArgumentNullException.
        /// </summary>
        public void TieToTask(ProgressTask tieAsChild)
        {
            if (tieAsChild.IsNull())
            {
                throw new ArgumentNullException("tieAsChild");
            }
            lock (this)
            {
                ReleaseChildTask();
                m_tiedChild = tieAsChild;
                m_tiedChild.Update += new EventHandler<ProgressUpdateInfo>(TiedChild_Update);
                m_tiedChild.CancelEvent += new EventHandler<EventArgs<bool>>(TiedChild_CancelEvent);
            }
        }

        public void UpdateCompletion(double percentDone, string currentTask)
        {
            lock (this)
            {
                // Clamps to 0..1: 1.3 becomes 1 and -0.2 becomes 0. Storing it in m_localPctDone
                // stops SendUpdate from averaging the subtasks.
                percentDone = Math.Max(0, percentDone);
                percentDone = Math.Min(1, percentDone);
                m_localPctDone = percentDone;
                PercentDone = percentDone;

                UpdateCompletion(currentTask);
            }
        }

        /// <summary>
        /// Changes only the text, leaving the fraction as it was, then pushes an update up the
        /// tree.
        /// </summary>
        public void UpdateCompletion(string currentTask)
        {
            lock (this)
            {
                CurrentTask = currentTask;
                SendUpdate(null);
            }
        }

        private void ReleaseChildTask()
        {
            if (m_tiedChild.IsNotNull())
            {
                m_tiedChild.Update -= new EventHandler<ProgressUpdateInfo>(TiedChild_Update);
                m_tiedChild.CancelEvent -= new EventHandler<EventArgs<bool>>(TiedChild_CancelEvent);
                m_tiedChild = null;
            }
        }

        /// <summary>
        /// Acts only when the sender is the tied task itself; the shared cancel event always names
        /// a root as sender, so this fires when the tied task is the root of its own tree.
        /// </summary>
        void TiedChild_CancelEvent(object sender, EventArgs<bool> e)
        {
            if (sender.RefEquals(m_tiedChild))
            {
                Cancel = e.Value;
            }
        }

        /// <summary>
        /// Copies the tied task's fraction and text into this task through UpdateCompletion, which
        /// clamps the fraction and stops subtask averaging here.
        /// </summary>
        private void TiedChild_Update(object sender, ProgressUpdateInfo e)
        {
            if (sender.RefEquals(m_tiedChild))
            {
                UpdateCompletion(e.PercentDone, e.CurrentTask);
            }
        }

        /// <summary>
        /// childTask is the text coming up from below, null when this task itself changed. Each
        /// level puts its own CurrentTask above it, so root text Download with subtask text file 2
        /// reaches the root as Download, a newline, then file 2. Empty texts are skipped rather
        /// than leaving blank lines.
        /// </summary>
        private void SendUpdate(string childTask)
        {
            lock (this)
            {
                if (String.IsNullOrEmpty(childTask))
                {
                    if (String.IsNullOrEmpty(CurrentTask))
                    {
                        childTask = string.Empty;
                    }
                    else
                    {
                        childTask = CurrentTask;
                    }
                }
                else
                {
                    if (!String.IsNullOrEmpty(CurrentTask))
                    {
                        childTask = CurrentTask + Environment.NewLine + childTask;
                    }
                }

                // Weighted average: subtasks with scales 30 and 70 at 1.0 and 0.5 give (30 + 35) /
                // 100 = 0.65; if every scale is 0 the result is 0 instead of a division by zero.
                if ((m_localPctDone < 0) && (m_subTasks.Count > 0))
                {
                    double denom = 0;
                    double num = 0;
                    foreach (ProgressTask task in m_subTasks)
                    {
                        denom += task.Scale;
                        num += task.Scale * task.PercentDone;
                    }
                    if (denom == 0)
                    {
                        num = 0;
                    }
                    else
                    {
                        num /= denom;
                    }
                    num = Math.Max(0, num);
                    num = Math.Min(1, num);
                    PercentDone = num;
                }

                // Only a root raises Update, with the combined text, its own PercentDone and its
                // UserToken. A subtask hands its text to its parent, which recomputes and forwards
                // in turn. Locks are taken child first, then parent, on the way up.
                if (m_parent.IsNotNull())
                {
                    m_parent.SendUpdate(childTask);
                }
                else
                {
                    ProgressUpdateInfo reply = new ProgressUpdateInfo(childTask, this.PercentDone, UserToken);
                    m_update.Invoke(this, reply);
                }
            }
        }
    }
}
