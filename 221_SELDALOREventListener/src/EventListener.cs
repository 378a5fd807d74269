namespace SELDALOR.EventListener
{
    using System.Collections.Generic;
    using System.ComponentModel;

    /// <summary>
    /// The process-wide event listener: an object registered here has its PropertyChanged events raised again
    /// by the listener, with the object as sender.
    /// </summary>
    public sealed class EventListener : IEventListener
    {
        private static readonly EventListener instance = new EventListener();

        private readonly List<INotifyPropertyChanged> owners = new List<INotifyPropertyChanged>();

        private EventListener()
        {
        }

        public static EventListener Instance
        {
            get { return instance; }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>False when the owner is null or already registered.</summary>
        public bool Register(INotifyPropertyChanged owner)
        {
            lock (owners)
            {
                if (owner == null || owners.Contains(owner))
                {
                    return false;
                }
                owners.Add(owner);
            }
            owner.PropertyChanged += OnOwnerPropertyChanged;
            return true;
        }

        /// <summary>False when the owner was not registered.</summary>
        public bool Unregister(INotifyPropertyChanged owner)
        {
            lock (owners)
            {
                if (owner == null || !owners.Remove(owner))
                {
                    return false;
                }
            }
            owner.PropertyChanged -= OnOwnerPropertyChanged;
            return true;
        }

        private void OnOwnerPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            var handler = PropertyChanged;
            if (handler != null)
            {
                handler(sender, e);
            }
        }
    }
}
