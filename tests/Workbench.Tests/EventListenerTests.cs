using System.Collections.Generic;
using System.ComponentModel;
using Xunit;

namespace Workbench.Tests
{
    // The event listener (SELDALOR.EventListener) relays the PropertyChanged events of registered objects.
    public class EventListenerTests
    {
        private class Owner : INotifyPropertyChanged
        {
            public event PropertyChangedEventHandler PropertyChanged;

            public void Raise(string name)
            {
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
            }
        }

        [Fact]
        public void Relays_changes_of_registered_objects_only_until_unregistered()
        {
            // The listener is a process-wide instance, so the handler is removed in finally to
            // keep it away from other tests.
            var listener = SELDALOR.EventListener.EventListener.Instance;
            var seen = new List<string>();
            PropertyChangedEventHandler handler = (s, e) => seen.Add(e.PropertyName);
            listener.PropertyChanged += handler;
            try
            {
                var owner = new Owner();
                var other = new Owner();
                Assert.True(listener.Register(owner));
                // A second Register returns false and adds nothing, so IsOnline is relayed once.
                Assert.False(listener.Register(owner));

                owner.Raise("IsOnline");
                // Events of an object that was never registered are not relayed.
                other.Raise("Ignored");
                Assert.True(listener.Unregister(owner));
                // A second Unregister returns false.
                Assert.False(listener.Unregister(owner));
                owner.Raise("AfterUnregister");

                Assert.Equal(new[] { "IsOnline" }, seen);
            }
            finally
            {
                listener.PropertyChanged -= handler;
            }
        }
    }
}
