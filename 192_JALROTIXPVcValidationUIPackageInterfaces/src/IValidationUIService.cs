using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using JALROTIX.CommonLibrary.Runtime;

namespace JALROTIX.PVcValidationUIPackage.Interfaces
{
    /// <summary>Service id of the validation results service.</summary>
    [Guid("8D1E2F3A-4B5C-4D6E-9F70-8192A3B4C5D6")]
    [ComVisible(true)]
    public interface SValidationUIService
    {
    }

    /// <summary>Events of the validation service.</summary>
    public enum PVcValidationUIPackageEventType
    {
        ValidationStarted,
        ValidationComplete,
        PrerequisitesStatusCheck,
        /// <summary>
        /// The aliases share the values of ValidationStarted and ValidationComplete, so subscribing
        /// under an alias subscribes to the same event. A switch cannot list an alias and its
        /// original as separate cases.
        /// </summary>
        PVcValidationStarted = ValidationStarted,
        Started = ValidationStarted,
        StartValidation = ValidationStarted,
        PVcValidationComplete = ValidationComplete,
        PVcValidationCompleteEvent = ValidationComplete,
        Complete = ValidationComplete,
    }

    /// <summary>Validates the open application and shows the results.</summary>
    public interface IValidationUIService
    {
        void OpenValidationResults();
        void CloseValidationResults();
        bool SetValidationResults(List<ValidationMsg> valResultList);
        void ClearValidationResults();
        void SubscribePVcValidationEvent<T>(PVcValidationUIPackageEventType eventType, EventHandler<T> handler) where T : EventArgs;
        void UnsubscribePVcValidationEvent<T>(PVcValidationUIPackageEventType eventType, EventHandler<T> handler) where T : EventArgs;
        bool Validate();
    }
}

namespace JALROTIX.PVcValidationUIPackage.Interfaces.Events
{
    /// <summary>Holds and raises the validation service's events.</summary>
    public class PVcValidationUIPackageEventPublisher
    {
        public event EventHandler<EventArgs> ValidationStartedEvent;
        public event EventHandler<EventArgs> ValidationCompleteEvent;

        public void FireValidationStartedEvent()
        {
            // The delegate is copied first so that an unsubscribe between the null check and the
            // call cannot leave the call on null.
            EventHandler<EventArgs> handler = ValidationStartedEvent;
            if (handler != null)
                handler(this, EventArgs.Empty);
        }

        public void FireValidationCompleteEvent()
        {
            EventHandler<EventArgs> handler = ValidationCompleteEvent;
            if (handler != null)
                handler(this, EventArgs.Empty);
        }
    }
}
