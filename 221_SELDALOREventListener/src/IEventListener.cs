namespace SELDALOR.EventListener
{
    using System.ComponentModel;

    /// <summary>
    /// Relays the PropertyChanged events of every registered object to its own subscribers.
    /// </summary>
    public interface IEventListener : INotifyPropertyChanged
    {
        bool Register(INotifyPropertyChanged owner);

        bool Unregister(INotifyPropertyChanged owner);
    }
}
