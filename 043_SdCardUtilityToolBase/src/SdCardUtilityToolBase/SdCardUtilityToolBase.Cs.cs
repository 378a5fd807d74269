/*
 * A base class gives view models property-change notification through INotifyPropertyChanged.
 * Subscribing and unsubscribing swap the handler list with a compare-and-exchange loop, so
 * concurrent callers cannot overwrite each other's changes. The raise methods copy the handler
 * list into a local before the null check, so an unsubscribe on another thread between the check
 * and the call cannot leave them invoking null.
 */
namespace SdCardUtilityToolBase
{
    using System;
    using System.ComponentModel;
    using System.Diagnostics;
    using System.Diagnostics.CodeAnalysis;
    using System.Collections.Generic;
    using System.Reflection;       
    using System.Threading;  
    using Microsoft.Win32;      
    using System.Windows;
    
    #region ObservableObject

        [Serializable]
        public abstract class ObservableObject : INotifyPropertyChanged
        {
            /// <summary>
            /// Keeps subscribers out of serialized data; after deserialization the field is null
            /// until handlers attach again.
            /// </summary>
            [NonSerialized]
            private PropertyChangedEventHandler propertyChanged;

            public event PropertyChangedEventHandler PropertyChanged
            {
                add
                {
                    PropertyChangedEventHandler obj;
                    PropertyChangedEventHandler handler = this.propertyChanged;
                    // Snapshots the list, builds a new combined delegate and stores it only if the
                    // field still holds the snapshot; if another thread changed it,
                    // CompareExchange returns that newer value and the loop retries from it.
                    do
                    {
                        obj = handler;
                        PropertyChangedEventHandler value2 = (PropertyChangedEventHandler) Delegate.Combine(obj, value);
                        handler = Interlocked.CompareExchange<PropertyChangedEventHandler>(ref this.propertyChanged, value2, obj);
                    }
                    while (handler != obj);
                }
                remove
                {
                    PropertyChangedEventHandler obj;
                    PropertyChangedEventHandler handler = this.propertyChanged;
                    do
                    {
                        obj = handler;
                        // Removing a handler that was never added leaves the list unchanged, so
                        // the exchange succeeds on the first pass.
                        PropertyChangedEventHandler value2 = (PropertyChangedEventHandler) Delegate.Remove(obj, value);
                        handler = Interlocked.CompareExchange<PropertyChangedEventHandler>(ref this.propertyChanged, value2, obj);
                    }
                    while (handler != obj);
                }
            }

            protected virtual void OnPropertyChanged(PropertyChangedEventArgs e)
            {
                PropertyChangedEventHandler handler = propertyChanged;
                if (handler != null)
                {
                    handler(this, e);
                }
            }

            /// <summary>
            /// Goes through the virtual OnPropertyChanged, so overrides in derived classes see the
            /// notification.
            /// </summary>
            protected void RaisePropertyChanged(string propertyName) 
            { 
                OnPropertyChanged(new PropertyChangedEventArgs(propertyName));
            }
            
            /// <summary>
            /// Calls the handlers directly and skips any OnPropertyChanged override.
            /// </summary>
            protected void NotifyPropertyChanged(string propertyName) 
            { 
                PropertyChangedEventHandler handler = propertyChanged;
                if (handler != null)
                {
                    PropertyChangedEventArgs e = new PropertyChangedEventArgs(propertyName);
                    handler(this, e);
                }
            }
            
            /// <summary>
            /// With Conditional("DEBUG"), calls to this method are dropped from builds that do not
            /// define DEBUG.
            /// </summary>
            [Conditional("DEBUG")]
            [DebuggerStepThrough]
            public void VerifyPropertyName(string propertyName)
            {
                PropertyDescriptor descriptor = TypeDescriptor.GetProperties(this)[propertyName];
            }
        }

    
    #endregion
    
}
