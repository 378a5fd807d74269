/*
 * Lets callers subscribe and unsubscribe typed handlers for five manager areas (screen, tag,
 * application, security, locale), and provides the JSON request helpers that read and write panel
 * properties through the local bridge service. Each subscribe or unsubscribe call picks a
 * publisher event by enum value and narrows the generic handler with an as-cast, so a mismatch is
 * silently ignored. The constructor resolves m_LocalSvc and creates the five publishers, so it
 * must run before any other member is used. The property helpers build bracketed JSON arrays of
 * names and values with ConvertCommaSeparatedString and ConvertToJsonValue, and send them with
 * SendBridgeCommand as REQ_POST. They treat any top-level "error" key as failure and map the
 * "propvals" array back onto object properties by position through reflection. Each of these
 * helpers reports only through a bool and swallows its exceptions.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

using System.IO;
using System.Diagnostics;
using System.Reflection;

using JALROTIX.PVcBridgePackage.Interfaces;
using JALROTIX.CommonLibrary.Designtime.Events;

using JALROTIX.PVcCommonLibrary.Designtime.Enumerations;

using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using JALROTIX.PVcBridgePackage.Interfaces.PVcEventPublisher;
using JALROTIX.PVcBridgePackage.Interfaces.PVcLocalServices;
using JALROTIX.PVcBridgePackage.Interfaces.PVcRecipeManager;
using JALROTIX.PVcBridgePackage.Interfaces.PVcScreenManager;
using JALROTIX.PVcBridgePackage.Interfaces.PanelDevices;
using JALROTIX.PVcBridgePackage.Interfaces.PVcApplicationManager;
using JALROTIX.PVcBridgePackage.Interfaces.PVcSecurityManager;
using JALROTIX.PVcBridgePackage.Interfaces.PVcSystemInfo;
using JALROTIX.PVcBridgePackage.Interfaces.PVcTagManager;

namespace JALROTIX.PVcBridgePackage.Services
{
    public partial class PVcBridgeServices : 
        IPVcAlarmManager,
        IPVcCommunicationManager,
        IPVcLocaleManager,
        IPVcRecipeManager,
        IPVcScreenManager,
        IPVcPanelDevices,
        IPVcApplicationManager,

        IPVcEventPublisher,
        
        SPVcBridgeServices,

        IPVcSecurityManager,
        IPVcSettingsManager,
        IPVcSystemInfo,
        IPVcTagManager

    {
        #region PVcScreenManager
        #region IPVcEventPublisher

        /// <summary>
        /// Subscribe
        /// <seealso cref="JALROTIX.PVcBridgePackage.Interfaces.PVcEventPublisher.IPVcEventHolder"/> 
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="eventType"></param>
        /// <param name="handler"></param>
        public void SubscribePVcScreenManagerEvent<T>(PVcScreenManagerEventType eventType,
            System.EventHandler<T> handler)
            where T : System.EventArgs
        {
            // Sends one screen-manager event kind to the matching event on
            // m_PVcScreenManagerEventPublisher. A null handler, a handler that does not cast to
            // the declared delegate type, or an enum value with no case all leave the events
            // unchanged, and the caller is not told.
            switch (eventType)
            {
                // The four screen cases take EventHandler<ScreenEventArgs>, while UDOAdded and
                // UDODeleted take EventHandler<NameEventArgs>. A handler typed for one group gives
                // a null cast when paired with an event type from the other group.
                case PVcScreenManagerEventType.ScreenNumberChanged:
                    EventHandler<ScreenEventArgs> screenNumberChangedHandler = handler as EventHandler<ScreenEventArgs>;

                    // The as-cast yields null both for a null handler and for a type mismatch, and
                    // in either case this branch is skipped.
                    if (null != screenNumberChangedHandler)
                    {
            
                        // If the publisher's event is a plain field-like event, each += appends to
                        // its invocation list. The same delegate subscribed twice then runs twice
                        // per raise and needs two unsubscribes.
                        m_PVcScreenManagerEventPublisher.ScreenNumberChangedEvent += screenNumberChangedHandler;
                    }

                    break;
                case PVcScreenManagerEventType.ScreenNameChanged:
                    EventHandler<ScreenEventArgs> screenNameChangedHandler = handler as EventHandler<ScreenEventArgs>;

                    if (null != screenNameChangedHandler)
                    {
                        m_PVcScreenManagerEventPublisher.ScreenNameChangedEvent += screenNameChangedHandler;
                    }

                    break;
                case PVcScreenManagerEventType.ScreenAdded:
                    EventHandler<ScreenEventArgs> screenAddedHandler = handler as EventHandler<ScreenEventArgs>;

                    if (null != screenAddedHandler)
                    {
                        m_PVcScreenManagerEventPublisher.ScreenAddedEvent += screenAddedHandler;
                    }

                    break;
                case PVcScreenManagerEventType.ScreenDeleted:
                    EventHandler<ScreenEventArgs> screenDeletedHandler = handler as EventHandler<ScreenEventArgs>;

                    if (null != screenDeletedHandler)
                    {
                        m_PVcScreenManagerEventPublisher.ScreenDeletedEvent += screenDeletedHandler;
                    }

                    break;
                case PVcScreenManagerEventType.UDOAdded:
                    EventHandler<NameEventArgs> udoAddedHandler = handler as EventHandler<NameEventArgs>;

                    if (null != udoAddedHandler)
                    {
                        m_PVcScreenManagerEventPublisher.UDOAddedEvent += udoAddedHandler;
                    }

                    break;
                case PVcScreenManagerEventType.UDODeleted:
                    EventHandler<NameEventArgs> udoDeletedHandler = handler as EventHandler<NameEventArgs>;

                    if (null != udoDeletedHandler)
                    {
                        m_PVcScreenManagerEventPublisher.UDODeletedEvent += udoDeletedHandler;
                    }

                    break;
                // Any other value, including an integer cast to the enum that has no named member,
                // falls through without subscribing anything.
                default:
                    break;
            }
        }

        /// <summary>
        /// Unsubscribe
        /// <seealso cref="JALROTIX.PVcBridgePackage.Interfaces.PVcEventPublisher.IPVcEventHolder"/>
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="eventType"></param>
        /// <param name="handler"></param>
        public void UnsubscribePVcScreenManagerEvent<T>(PVcScreenManagerEventType eventType,
            System.EventHandler<T> handler)
            where T : System.EventArgs
        {
            // Mirrors SubscribePVcScreenManagerEvent with the same casts and cases, using -=.
            // Delegate removal matches by equality (same method and target), so the caller must
            // pass the delegate it subscribed. A new lambda with the same body does not match, and
            // the original stays attached.
            switch (eventType)
            {
                case PVcScreenManagerEventType.ScreenNumberChanged:
                    EventHandler<ScreenEventArgs> screenNumberChangedHandler = handler as EventHandler<ScreenEventArgs>;

                    if (null != screenNumberChangedHandler)
                    {

                        // For a plain field-like event, removing a delegate that was never added
                        // leaves the list as it was.
                        m_PVcScreenManagerEventPublisher.ScreenNumberChangedEvent -= screenNumberChangedHandler;
                    }

                    break;
                case PVcScreenManagerEventType.ScreenNameChanged:
                    EventHandler<ScreenEventArgs> screenNameChangedHandler = handler as EventHandler<ScreenEventArgs>;

                    if (null != screenNameChangedHandler)
                    {
                        m_PVcScreenManagerEventPublisher.ScreenNameChangedEvent -= screenNameChangedHandler;
                    }

                    break;
                case PVcScreenManagerEventType.ScreenAdded:
                    EventHandler<ScreenEventArgs> screenAddedHandler = handler as EventHandler<ScreenEventArgs>;

                    if (null != screenAddedHandler)
                    {
                        m_PVcScreenManagerEventPublisher.ScreenAddedEvent -= screenAddedHandler;
                    }

                    break;
                case PVcScreenManagerEventType.ScreenDeleted:
                    EventHandler<ScreenEventArgs> screenDeletedHandler = handler as EventHandler<ScreenEventArgs>;

                    if (null != screenDeletedHandler)
                    {
                        m_PVcScreenManagerEventPublisher.ScreenDeletedEvent -= screenDeletedHandler;
                    }

                    break;
                case PVcScreenManagerEventType.UDOAdded:
                    EventHandler<NameEventArgs> udoAddedHandler = handler as EventHandler<NameEventArgs>;

                    if (null != udoAddedHandler)
                    {
                        m_PVcScreenManagerEventPublisher.UDOAddedEvent -= udoAddedHandler;
                    }

                    break;
                case PVcScreenManagerEventType.UDODeleted:
                    EventHandler<NameEventArgs> udoDeletedHandler = handler as EventHandler<NameEventArgs>;

                    if (null != udoDeletedHandler)
                    {
                        m_PVcScreenManagerEventPublisher.UDODeletedEvent -= udoDeletedHandler;
                    }

                    break;
                // Unknown event types leave every subscription in place.
                default:
                    break;
            }
        }
        #endregion IPVcEventPublisher
        #endregion PVcScreenManager

        #region PVcTagManager
        #region IPVcEventPublisher

        /// <summary>
        /// Subscribe
        /// <seealso cref="JALROTIX.PVcBridgePackage.Interfaces.PVcEventPublisher.IPVcEventHolder"/> 
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="eventType"></param>
        /// <param name="handler"></param>
        public void SubscribePVcTagManagerEvent<T>(PVcTagManagerEventType eventType,
            System.EventHandler<T> handler)
            where T : System.EventArgs
        {
            // The tag manager has a single event kind, and it needs exactly
            // EventHandler<EventArgs>. A handler declared for a derived EventArgs type does not
            // convert to it, so that handler is ignored.
            switch (eventType)
            {
                case PVcTagManagerEventType.TagListChanged:
                    EventHandler<System.EventArgs> tagListChangeHandler = handler as EventHandler<System.EventArgs>;
                    
                    if (null != tagListChangeHandler)
                    {
                        // Attaches to TagListChangedEvent only when the cast produced a handler.
                        m_PVcTagManagerEventPublisher.TagListChangedEvent += tagListChangeHandler;
                    }
                        
                    break;

                // Every other PVcTagManagerEventType value is ignored.
                default:
                    break;
            }
        }

        /// <summary>
        /// Unsubscribe
        /// <seealso cref="JALROTIX.PVcBridgePackage.Interfaces.PVcEventPublisher.IPVcEventHolder"/>
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="eventType"></param>
        /// <param name="handler"></param>
        public void UnsubscribePVcTagManagerEvent<T>(PVcTagManagerEventType eventType,
            System.EventHandler<T> handler)
            where T : System.EventArgs
        {
            // Undoes SubscribePVcTagManagerEvent. The handler must be the same delegate that was
            // subscribed, typed as EventHandler<EventArgs>.
            switch (eventType)
            {
                case PVcTagManagerEventType.TagListChanged:
                    EventHandler<System.EventArgs> tagListChangeHandler = handler as EventHandler<System.EventArgs>;
                    if (null != tagListChangeHandler)
                    {
                        // Detaches only after a successful cast, matching the subscribe path.
                        m_PVcTagManagerEventPublisher.TagListChangedEvent -= tagListChangeHandler;
                    }

                    break;

                default:
                    break;
            }
        }
        #endregion IPVcEventPublisher
        #endregion PVcTagManager

        #region PVcApplicationManager
        #region IPVcEventPublisher

        /// <summary>
        /// Subscribe
        /// <seealso cref="JALROTIX.PVcBridgePackage.Interfaces.PVcEventPublisher.IPVcEventHolder"/> 
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="eventType"></param>
        /// <param name="handler"></param>
        public void SubscribePVcApplicationManagerEvent<T>(JALROTIX.PVcBridgePackage.Interfaces.PVcEventPublisher.PVcApplicationManagerEventType eventType,
            System.EventHandler<T> handler)
            where T : System.EventArgs
        {
            // Four application-manager event kinds, all taking EventHandler<EventArgs>. The enum
            // is written with its full namespace in the signature and in every case label, so
            // edits should keep that form to stay on the same type.
            switch (eventType)
            {
                case JALROTIX.PVcBridgePackage.Interfaces.PVcEventPublisher.PVcApplicationManagerEventType.
                    ValidationStarted:
                    EventHandler<System.EventArgs> validationStartedHandler = handler as EventHandler<System.EventArgs>;

                    // A mismatched or null handler skips the subscription silently.
                    if (null != validationStartedHandler)
                    {
                        m_PVcApplicationManagerEventPublisher.ValidationStartedEvent += validationStartedHandler;
                    }

                    break;
                case JALROTIX.PVcBridgePackage.Interfaces.PVcEventPublisher.PVcApplicationManagerEventType.
                    ValidationComplete:
                    EventHandler<System.EventArgs> validationCompleteHandler = handler as EventHandler<System.EventArgs>;

                    if (null != validationCompleteHandler)
                    {
                        m_PVcApplicationManagerEventPublisher.ValidationCompleteEvent += validationCompleteHandler;
                    }

                    break;
                // ApplicationInvalid is attached the same way as the validation events, with no
                // extra check.
                case JALROTIX.PVcBridgePackage.Interfaces.PVcEventPublisher.PVcApplicationManagerEventType.
                    ApplicationInvalid:
                    EventHandler<System.EventArgs> applicationInvalidHandler = handler as EventHandler<System.EventArgs>;

                    if (null != applicationInvalidHandler)
                    {
                        m_PVcApplicationManagerEventPublisher.ApplicationInvalidEvent += applicationInvalidHandler;
                    }

                    break;
                // ApplicationModified follows the same cast-then-attach pattern.
                case JALROTIX.PVcBridgePackage.Interfaces.PVcEventPublisher.PVcApplicationManagerEventType.
                    ApplicationModified:
                    EventHandler<System.EventArgs> applicationModifiedHandler = handler as EventHandler<System.EventArgs>;

                    if (null != applicationModifiedHandler)
                    {
                        m_PVcApplicationManagerEventPublisher.ApplicationModifiedEvent += applicationModifiedHandler;
                    }

                    break;
                // Values outside the four handled kinds subscribe nothing.
                default:
                    break;
            }
        }

        /// <summary>
        /// Unsubscribe
        /// <seealso cref="JALROTIX.PVcBridgePackage.Interfaces.PVcEventPublisher.IPVcEventHolder"/>
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="eventType"></param>
        /// <param name="handler"></param>
        public void UnsubscribePVcApplicationManagerEvent<T>(JALROTIX.PVcBridgePackage.Interfaces.PVcEventPublisher.PVcApplicationManagerEventType eventType,
            System.EventHandler<T> handler)
            where T : System.EventArgs
        {
            // Reverse of SubscribePVcApplicationManagerEvent, with case-for-case matching casts
            // and -= instead of +=.
            switch (eventType)
            {
                case JALROTIX.PVcBridgePackage.Interfaces.PVcEventPublisher.PVcApplicationManagerEventType.
                    ValidationStarted:
                    EventHandler<System.EventArgs> validationStartedHandler = handler as EventHandler<System.EventArgs>;

                    if (null != validationStartedHandler)
                    {
                        m_PVcApplicationManagerEventPublisher.ValidationStartedEvent -= validationStartedHandler;
                    }

                    break;
                case JALROTIX.PVcBridgePackage.Interfaces.PVcEventPublisher.PVcApplicationManagerEventType.
                    ValidationComplete:
                    EventHandler<System.EventArgs> validationCompleteHandler = handler as EventHandler<System.EventArgs>;

                    if (null != validationCompleteHandler)
                    {
                        m_PVcApplicationManagerEventPublisher.ValidationCompleteEvent -= validationCompleteHandler;
                    }

                    break;
                case JALROTIX.PVcBridgePackage.Interfaces.PVcEventPublisher.PVcApplicationManagerEventType.
                    ApplicationInvalid:
                    EventHandler<System.EventArgs> applicationInvalidHandler = handler as EventHandler<System.EventArgs>;

                    if (null != applicationInvalidHandler)
                    {
                        m_PVcApplicationManagerEventPublisher.ApplicationInvalidEvent -= applicationInvalidHandler;
                    }

                    break;
                // Removes from ApplicationModifiedEvent only a handler that casts to
                // EventHandler<EventArgs>.
                case JALROTIX.PVcBridgePackage.Interfaces.PVcEventPublisher.PVcApplicationManagerEventType.
                    ApplicationModified:
                    EventHandler<System.EventArgs> applicationModifiedHandler = handler as EventHandler<System.EventArgs>;

                    if (null != applicationModifiedHandler)
                    {
                        m_PVcApplicationManagerEventPublisher.ApplicationModifiedEvent -= applicationModifiedHandler;
                    }

                    break;

                // Other values leave all four events untouched.
                default:
                    break;
            }
        }
        #endregion IPVcEventPublisher
        #endregion PVcApplicationManager

        #region PVcSecurityManger
        #region IPVcEventPublisher

        /// <summary>
        /// Subscribe
        /// <seealso cref="JALROTIX.PVcBridgePackage.Interfaces.PVcEventPublisher.IPVcEventHolder"/> 
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="eventType"></param>
        /// <param name="handler"></param>
        public void SubscribePVcSecurityManagerEvent<T>(PVcSecurityManagerEventType eventType,
            System.EventHandler<T> handler)
            where T : System.EventArgs
        {
            // The security manager handles only RightListChanged. The local tagListChangeHandler
            // is what gets attached to RightListChangedEvent.
            switch (eventType)
            {
                case PVcSecurityManagerEventType.RightListChanged:
                    EventHandler<System.EventArgs> tagListChangeHandler = handler as EventHandler<System.EventArgs>;

                    if (null != tagListChangeHandler)
                    {
                        // Attaches to RightListChangedEvent on m_PVcSecurityManagerEventPublisher.
                        m_PVcSecurityManagerEventPublisher.RightListChangedEvent += tagListChangeHandler;
                    }

                    break;

                // No other security event kinds are routed.
                default:
                    break;
            }
        }

        /// <summary>
        /// Unsubscribe
        /// <seealso cref="JALROTIX.PVcBridgePackage.Interfaces.PVcEventPublisher.IPVcEventHolder"/>
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="eventType"></param>
        /// <param name="handler"></param>
        public void UnsubscribePVcSecurityManagerEvent<T>(PVcSecurityManagerEventType eventType,
            System.EventHandler<T> handler)
            where T : System.EventArgs
        {
            // Detaches what SubscribePVcSecurityManagerEvent attached, under the same cast rule.
            switch (eventType)
            {
                case PVcSecurityManagerEventType.RightListChanged:
                    EventHandler<System.EventArgs> tagListChangeHandler = handler as EventHandler<System.EventArgs>;
                    if (null != tagListChangeHandler)
                    {
                        // Removes the handler from RightListChangedEvent.
                        m_PVcSecurityManagerEventPublisher.RightListChangedEvent -= tagListChangeHandler;
                    }

                    break;

                default:
                    break;
            }
        }
        #endregion IPVcEventPublisher
        #endregion PVcSecurityManger

        #region PVcLocaleManager
        #region IPVcEventPublisher

        /// <summary>
        /// Subscribe
        /// <seealso cref="JALROTIX.PVcBridgePackage.Interfaces.PVcEventPublisher.IPVcEventHolder"/> 
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="eventType"></param>
        /// <param name="handler"></param>
        public void SubscribePVcLocaleManagerEvent<T>(PVcLocaleManagerEventType eventType,
            System.EventHandler<T> handler)
            where T : System.EventArgs
        {
            // Three locale event kinds, all taking EventHandler<EventArgs>, each routed to its own
            // event on m_PVcLocaleManagerEventPublisher.
            switch (eventType)
            {
                // AppLanguageChanged and AppLanguageTextChanged are separate events. A handler
                // subscribed to one does not receive the other.
                case PVcLocaleManagerEventType.AppLanguageChanged:
                    EventHandler<System.EventArgs> appLanguageChangedHandler = handler as EventHandler<System.EventArgs>;

                    if (null != appLanguageChangedHandler)
                    {
                        m_PVcLocaleManagerEventPublisher.AppLanguageChangedEvent += appLanguageChangedHandler;
                    }

                    break;
                case PVcLocaleManagerEventType.AppLanguageTextChanged:
                    EventHandler<System.EventArgs> appLanguageTextChangedHandler = handler as EventHandler<System.EventArgs>;

                    if (null != appLanguageTextChangedHandler)
                    {
                        m_PVcLocaleManagerEventPublisher.AppLanguageTextChangedEvent += appLanguageTextChangedHandler;
                    }

                    break;
                // LocalePreferenceListChanged goes to its own publisher event with the same
                // cast-and-check.
                case PVcLocaleManagerEventType.LocalePreferenceListChanged:
                    EventHandler<System.EventArgs> localePreferenceListChangedHandler = handler as EventHandler<System.EventArgs>;

                    if (null != localePreferenceListChangedHandler)
                    {
                        m_PVcLocaleManagerEventPublisher.LocalePreferenceListChangedEvent += localePreferenceListChangedHandler;
                    }

                    break;
                // Other values are ignored.
                default:
                    break;
            }
        }

        /// <summary>
        /// Unsubscribe
        /// <seealso cref="JALROTIX.PVcBridgePackage.Interfaces.PVcEventPublisher.IPVcEventHolder"/>
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="eventType"></param>
        /// <param name="handler"></param>
        public void UnsubscribePVcLocaleManagerEvent<T>(PVcLocaleManagerEventType eventType,
            System.EventHandler<T> handler)
            where T : System.EventArgs
        {
            // Unsubscribe counterpart of SubscribePVcLocaleManagerEvent, with identical case
            // routing.
            switch (eventType)
            {
                case PVcLocaleManagerEventType.AppLanguageChanged:
                    EventHandler<System.EventArgs> appLanguageChangedHandler = handler as EventHandler<System.EventArgs>;

                    if (null != appLanguageChangedHandler)
                    {
                        m_PVcLocaleManagerEventPublisher.AppLanguageChangedEvent -= appLanguageChangedHandler;
                    }

                    break;
                case PVcLocaleManagerEventType.AppLanguageTextChanged:
                    EventHandler<System.EventArgs> appLanguageTextChangedHandler = handler as EventHandler<System.EventArgs>;

                    if (null != appLanguageTextChangedHandler)
                    {
                        m_PVcLocaleManagerEventPublisher.AppLanguageTextChangedEvent -= appLanguageTextChangedHandler;
                    }

                    break;
                // Removes from LocalePreferenceListChangedEvent only when the cast succeeds.
                case PVcLocaleManagerEventType.LocalePreferenceListChanged:
                    EventHandler<System.EventArgs> localePreferenceListChangedHandler = handler as EventHandler<System.EventArgs>;

                    if (null != localePreferenceListChangedHandler)
                    {
                        m_PVcLocaleManagerEventPublisher.LocalePreferenceListChangedEvent -= localePreferenceListChangedHandler;
                    }

                    break;
                // Unknown values change nothing.
                default:
                    break;
            }
        }
        #endregion IPVcEventPublisher
        #endregion PVcLocaleManager

        /// <summary>
        /// The application language starts as EnumLanguage.en_US until something assigns it.
        /// </summary>
        private EnumLanguage m_AppLanguage = EnumLanguage.en_US;
        /// <summary>
        /// The language filter also starts as EnumLanguage.en_US.
        /// </summary>
        private EnumLanguage m_LanguageFilter = EnumLanguage.en_US;

        /// <summary>
        /// Builds the service from a provider. The fields set here are the ones every subscribe
        /// method and request helper in this class dereferences.
        /// </summary>
        public PVcBridgeServices(IServiceProvider sp)
        {
            Trace.WriteLine("Constructing a new instance of SPVcBridgeServices");
            
            // The provider is kept in m_ServiceProvider for later lookups.
            m_ServiceProvider = sp;            
                    
            // The lookup key is SPVcBridgeServicesLocal, but the result is taken as
            // IPVcLocalServices. If the service is missing or does not implement that interface,
            // m_LocalSvc is null. Every SendBridgeCommand call then throws inside the helpers' try
            // blocks, and they return false.
            m_LocalSvc = m_ServiceProvider.GetService(typeof(SPVcBridgeServicesLocal)) as IPVcLocalServices;
            
            // All five publishers are created here, before any Subscribe or Unsubscribe call can
            // reach them. Those methods use the fields without null checks.
            m_PVcSecurityManagerEventPublisher = new PVcSecurityManagerEventPublisher();
            m_PVcTagManagerEventPublisher = new PVcTagManagerEventPublisher();
            m_PVcScreenManagerEventPublisher = new PVcScreenManagerEventPublisher();
            m_PVcLocaleManagerEventPublisher = new PVcLocaleManagerEventPublisher();
            m_PVcApplicationManagerEventPublisher = new PVcApplicationManagerEventPublisher();
        }

        #region Helper
        /// <summary>
        /// Determines whether [is response error] [the specified response].
        /// </summary>
        /// <param name="response">The response.</param>
        /// <returns>
        ///   <c>true</c> if [is response error] [the specified response]; otherwise, <c>false</c>.
        /// </returns>
        private bool IsResponseError(string response)
        {
            // The initial true is always overwritten by the TryGetValue result, so the answer
            // depends only on the parsed response.
            bool bIsError = true;

            //{'error':{'code': 400, 'msg':'Bad Request '}}
            JObject jObj = JObject.Parse(response);
            // jTokenError only receives the out value, and the error's content is not inspected.
            JToken jTokenError;
            // Only an exact top-level "error" key counts. For example, {"error":{"code":400}}
            // gives true and {"propvals":[1]} gives false. JObject.Parse throws on invalid JSON or
            // a top-level array, and callers' catch blocks turn that into a false result.
            bIsError = jObj.TryGetValue("error", out jTokenError);

            // A true result means the caller must not read "propvals".
            return bIsError;
        }

        #region Set - MultipleProperties Helper Method(s)
        /// <summary>
        /// Produces the inside of a JSON array without its brackets, which callers add. For
        /// example, ["A", null, "b\"c"] becomes "A","","b\"c". An empty list gives an empty result,
        /// so the caller sends [].
        /// </summary>
        private string ConvertCommaSeparatedString<T>(List<T> objects)
        {
            // strPropValue is reused below as scratch for non-string items and as the final
            // result.
            string strPropValue = string.Empty;

            // objType is typeof(string), taken from the runtime type of string.Empty.
            Type objType = strPropValue.GetType();

            // The flag puts a comma before every item except the first, so no trailing comma needs
            // removing.
            bool bAtBeginning = true;

            StringBuilder listPropValue = new StringBuilder();

            // Items are written in list order. Callers rely on this because the bridge pairs names
            // and values by position.
            foreach (var objValue in objects)
            {
                object obj = objValue;

                if (bAtBeginning)
                {
                    bAtBeginning = false;
                }
                else
                {
                    listPropValue.Append(",");
                }

                // A null item is written as an empty JSON string (two quote marks), not as JSON
                // null.
                if (null == obj)
                {
                    listPropValue.Append("\"");
                    listPropValue.Append("\"");
                }
                else if (obj.GetType() == objType)
                {
                    // The check is an exact type match, and since string is sealed, every string
                    // item takes this branch.
                    string strValue = (string)obj;

                    // Strings are quoted and escaped by Json.NET rather than wrapped by hand. A
                    // value containing a quote or backslash therefore stays valid JSON.
                    strValue = ConvertToJsonValue(strValue);

                    listPropValue.Append(strValue);
                }
                else
                {
                    // Every other item type is formatted by ConvertPropValueToString, and this
                    // method does not check the result's shape.
                    strPropValue = ConvertPropValueToString(obj);
                    listPropValue.Append(strPropValue);
                }
            }

            // The builder holds the whole comma-joined list at this point.
            strPropValue = listPropValue.ToString();

            return strPropValue;
        }

        /// <summary>
        /// Returns one JSON string literal. For example, the text a"b becomes "a\"b", and a null
        /// string is written by JsonTextWriter as the literal null.
        /// </summary>
        private string ConvertToJsonValue(string value)
        {
            StringBuilder sb = new StringBuilder();
            // The StringWriter writes straight into sb, so sb holds the writer's output.
            StringWriter sw = new StringWriter(sb);

            // sb is read only after the using block, when disposing the writer has flushed its
            // output. Closing the StringWriter does not clear sb.
            using (JsonWriter jsonWriter = new JsonTextWriter(sw))
            {
                jsonWriter.WriteValue(value);
            }

            // The result keeps its surrounding quote marks, so callers append it directly as a
            // JSON value.
            return sb.ToString();
        }

        /// <summary>
        /// Sets the panel properties.
        /// </summary>
        /// <param name="path">The path.</param>
        /// <param name="listIds">The list ids.</param>
        /// <param name="listPropNames">The list prop names.</param>
        /// <param name="listPropValues">The list prop values.</param>
        /// <returns></returns>
        private bool SetProperties(string path, List<int> listIds, List<List<string>> listPropNames, List<List<object>> listPropValues)
        {
            // Sends one block SetProperty request for several sub-elements. It returns true only
            // when the bridge response has no top-level "error".
            bool bSuccess = false;
            int i = 0;

            // Any exception, including an index error, a null m_LocalSvc or a JSON parse failure,
            // is swallowed and leaves bSuccess false.
            try
            {
                //http://localhost/mint2500/api?Cmd=Block&Type=SetProperty&P0SetPropertyArrays=[[1,[[],[]]],[1,[[],[]]]]
                                
                StringBuilder sbSetProperties = new StringBuilder();

                //Block Request sub element and command data arrays
                sbSetProperties.Append("[{\"params\":[],\"blockRequests\":[");

                // listIds drives the loop, and listPropNames[i] and listPropValues[i] are read in
                // parallel. If either list is shorter, an ArgumentOutOfRangeException is caught,
                // nothing is sent, and the method returns false.
                for (i = 0; i < listIds.Count; i++)
                {
                    sbSetProperties.Append("{\"subElem\":");

                    //ID
                    sbSetProperties.Append("\"");
                    // The ID is sent as a quoted JSON string, so 5 becomes "5".
                    sbSetProperties.Append(listIds[i].ToString());
                    sbSetProperties.Append("\",");

                    // cmdData holds two arrays, names then values, matched by position within each
                    // sub-element.
                    sbSetProperties.Append("\"cmdData\":[");

                    //PropName Array
                    sbSetProperties.Append("[");
                    // Property names are string items, so each is JSON-quoted.
                    sbSetProperties.Append(ConvertCommaSeparatedString<string>(listPropNames[i]));
                    sbSetProperties.Append("],");
                    
                    //PropValue Array
                    sbSetProperties.Append("[");
                    // T is inferred as object here, so each value takes the null, string or
                    // ConvertPropValueToString branch.
                    sbSetProperties.Append(ConvertCommaSeparatedString(listPropValues[i]));
                    sbSetProperties.Append("]");

                    // Every element ends with a comma, and the line after the loop removes the
                    // last one.
                    sbSetProperties.Append("]},");
                }

                // With one ID 5, names ["Name"] and values ["Btn"], the payload becomes
                // [{"params":[],"blockRequests":[{"subElem":"5","cmdData":[["Name"],["Btn"]]}]}].
                sbSetProperties.Remove(sbSetProperties.Length - 1, 1); //Last comma removed from stringbuilder

                //Closing bracket Block Request sub element and command data arrays
                sbSetProperties.Append("]}]");

                //PropName List
                string strBlockCommand = sbSetProperties.ToString();
                
                // The payload goes as one POST with CMD_BLOCK_SETPROPERTY to the given path.
                string response = m_LocalSvc.SendBridgeCommand(path, CMD_BLOCK_SETPROPERTY, strBlockCommand, REQ_POST);
                                                 
                if (!IsResponseError(response))
                {
                    bSuccess = true;
                    // SetApplicationInvalid runs only after the bridge accepted the write. An
                    // error response or an exception never marks the application.
                    SetApplicationInvalid();
                }
            }
            catch (System.Exception)
            {
            }

            // Returns false when the request was not sent, failed, or could not be parsed.
            return bSuccess;
        }
        #endregion Set - MultipleProperties Helper Method(s)


        #region Get - RuntimeProperty - Helper Method(s)

        /// <summary>
        /// Gets the property.
        /// </summary>
        /// <param name="path">The path.</param>
        /// <param name="rtPropName">Name of the rt prop.</param>
        /// <param name="propValue">The prop value.</param>
        /// <returns></returns>
        private bool GetProperty(string path, string rtPropName, out object propValue)
        {
            //http://localhost/PanelView_Plus_1500/api?Cmd=GetProperty&P0PropNameStrings=[[%22LCDContrast%22]]
            bool bSuccess = false;

            // propValue is assigned before the try, so the out parameter is set on every path,
            // including the catch.
            propValue = null;

            try
            {
                StringBuilder sbPropertyNameList = new StringBuilder();

                sbPropertyNameList.Append("[[");
                // A null name is sent as an empty string, so the request is [[""]] rather than
                // malformed JSON.
                sbPropertyNameList.Append(ConvertToJsonValue(rtPropName ?? string.Empty));
                sbPropertyNameList.Append("]]");

                //PropName List
                string strPropNames = sbPropertyNameList.ToString();

                // The request goes as a POST with CMD_GETPROPERTY.
                string response = m_LocalSvc.SendBridgeCommand(path, CMD_GETPROPERTY, strPropNames, REQ_POST);

                if (!IsResponseError(response))
                {
                    JObject jObj = JObject.Parse(response);
                    
                    // get JSON result objects into a list
                    JArray jRootArr = (JArray)jObj["propvals"];

                    // Only the first "propvals" entry is read. A missing "propvals", an empty
                    // array, or a first entry that is an object or array throws here, and the
                    // method returns false with propValue null.
                    JValue jValue = (JValue)jRootArr[0];

                    // The value keeps the type Json.NET parsed: long for integers, double for
                    // fractions, and also string, bool or null. Callers must convert it
                    // themselves.
                    propValue = jValue.Value;

                    bSuccess = true;
                }
            }
            catch (System.Exception)
            {
            }

            return bSuccess;
        }
        #endregion Get - RuntimeProperty - Helper Method(s)

        #region Get Object
        /// <summary>
        /// Reads the named runtime properties in one request and writes them onto the existing obj
        /// through reflection. Names and values are matched by index.
        /// </summary>
        private bool GetPropertiesByRef<T>(string path, ref T obj, List<string> rtPropNames)
        {
            //http://localhost/PanelView_Plus_1500/api?Cmd=GetProperty&P0PropNameStrings=[["LCDContrast","Brightness"],["Name"]]
            bool bSuccess = false;

            try
            {
                StringBuilder sbPropertyNameList = new StringBuilder();

                sbPropertyNameList.Append("[[");
                // Names are joined in list order, so rtPropNames[i] pairs with propvals[i].
                sbPropertyNameList.Append(ConvertCommaSeparatedString<string>(rtPropNames));
                sbPropertyNameList.Append("]]");

                //PropName List
                string strPropNames = sbPropertyNameList.ToString();

                string response = m_LocalSvc.SendBridgeCommand(path, CMD_GETPROPERTY, strPropNames, REQ_POST);

                if (!IsResponseError(response))
                {
                    JObject jObj = JObject.Parse(response);
                    
                    // get JSON result objects into a list
                    JArray jRootArr = (JArray)jObj["propvals"];

                    // Each requested name is looked up on obj's runtime type. If the response has
                    // fewer values than names, an exception ends the loop and the method returns
                    // false.
                    for (int i = 0; i < rtPropNames.Count; i++)
                    {
                        PropertyInfo pi;
                        // The decision below rests on pi, not on bFound.
                        bool bFound = GetPropInfoByRuntimePropName(obj.GetType(), rtPropNames[i], out pi);

                        if (null != pi)
                        {
                            var tokenType = jRootArr[i].Type;

                            // Object tokens are skipped, and the property keeps its current value.
                            if (tokenType != JTokenType.Object)
                            {
                                JValue jValue = (JValue)jRootArr[i];

                                // Convert.ChangeType handles cases such as long to int, but it
                                // throws for enums and Nullable types. The catch then returns
                                // false, and properties set earlier in the loop keep their new
                                // values.
                                var propValue = Convert.ChangeType(jValue.Value, pi.PropertyType);
                    
                                //Set JSON.Net value to object (type) 
                                pi.SetValue(obj, propValue, null);
                            }
                        }
                    }
                    
                    // True means the request succeeded, even if some names matched no property.
                    bSuccess = true;
                }
            }
            catch (System.Exception)
            {
            }

            return bSuccess;
        }

        /// <summary>
        /// Gets the properties by ref.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="path">The path.</param>
        /// <param name="obj">The obj.</param>
        /// <returns></returns>
        private bool GetPropertiesByRef<T>(string path, ref T obj) //Shadowing Devices
        {
            //http://localhost/PanelView_Plus_1500/api?Cmd=GetProperty&P0PropNameStrings=[["ButtonBorderHandleColors1","ButtonBorderHandleColors2","ButtonBorderHandleColors3","ButtonBorderHandleColors4","ButtonBorderHandleColors5","ButtonBorderHandleColors6","ButtonBorderHandleColors7","ButtonBorderHandleColors8"]]
            bool bSuccess = false;

            try
            {
                // The empty list is replaced by the out result of GetRuntimePropNameList.
                List<string> rtPropNames = new List<string>();

                // The names come from obj's runtime type, so the request covers whatever that type
                // maps. A null obj throws here and the method returns false.
                GetRuntimePropNameList(obj.GetType(), null, out rtPropNames);

                StringBuilder sbPropertyNameList = new StringBuilder();

                sbPropertyNameList.Append("[[");

                string strValue = ConvertCommaSeparatedString<string>(rtPropNames);

                sbPropertyNameList.Append(strValue);

                sbPropertyNameList.Append("]]");

                //PropName List
                string strPropNames = sbPropertyNameList.ToString();
                
                string response = m_LocalSvc.SendBridgeCommand(path, CMD_GETPROPERTY, strPropNames, REQ_POST);

                if (!IsResponseError(response))
                {
                    JObject jObj = JObject.Parse(response);
                    
                    // get JSON result objects into a list
                    JArray jRootArr = (JArray)jObj["propvals"];

                    for (int i = 0; i < rtPropNames.Count; i++)
                    {
                        PropertyInfo pi;
                        bool bFound = GetPropInfoByRuntimePropName(obj.GetType(), rtPropNames[i], out pi);

                        if (null != pi)
                        {
                            // Object and array tokens give null here and clear the property. A
                            // JSON null is still a JValue, so it takes the conversion branch.
                            JValue jValue = jRootArr[i] as JValue;

                            if (null != jValue)
                            {
                                // A Nullable property converts to its underlying type. For
                                // example, int? becomes int, and a parsed long of 5 becomes 5.
                                var underlyingType = Nullable.GetUnderlyingType(pi.PropertyType) ?? pi.PropertyType;
                                object propValue = null;
                                if (underlyingType.IsEnum)
                                {
                                    // Enums are parsed from the value's text, such as "Blue"
                                    // giving the Blue member. Numeric text is also accepted by
                                    // Enum.Parse.
                                    propValue = Enum.Parse(underlyingType, jValue.Value<string>());
                                }
                                else if (underlyingType == typeof(string))
                                {
                                    // Strings are read through Value<string>(), so a JSON null
                                    // sets the property to null.
                                    propValue = jValue.Value<string>();
                                }
                                else
                                {
                                    // All other types are converted with Convert.ChangeType. A
                                    // failure aborts the loop and leaves the earlier assignments
                                    // in place.
                                    propValue = Convert.ChangeType(jValue.Value, underlyingType);
                                }
                                    
                                //Set JSON.Net value to object (type) 
                                pi.SetValue(obj, propValue, null);
                            }
                            else
                            {
                                // Non-scalar responses clear the property instead of leaving stale
                                // data.
                                pi.SetValue(obj, null, null);
                            }
                        }
                    }
                    
                    // True even when some names had no matching property.
                    bSuccess = true;
                }
            }
            catch (System.Exception)
            {
            }

            return bSuccess;
        }

        /// <summary>
        /// Gets the replicator template item properties.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="path">The path.</param>
        /// <param name="obj">The obj.</param>
        /// <returns></returns>
        private bool GetProperties<T>(string path, out T obj) where T : new()
        {
            //http://localhost/PanelView_Plus_1500/api?Cmd=GetProperty&P0PropNameStrings=[["ButtonBorderHandleColors1","ButtonBorderHandleColors2","ButtonBorderHandleColors3","ButtonBorderHandleColors4","ButtonBorderHandleColors5","ButtonBorderHandleColors6","ButtonBorderHandleColors7","ButtonBorderHandleColors8"]]

            bool bSuccess = false;
            // obj is set to default first, so a failed call returns null for a reference type.
            obj = default(T);

            try
            {
                List<string> rtPropNames = new List<string>();

                // typeof(T) is used because no instance exists yet, and it matches the type of the
                // new T() created below.
                GetRuntimePropNameList(typeof(T), null, out rtPropNames);

                StringBuilder sbPropertyNameList = new StringBuilder();

                sbPropertyNameList.Append("[[");

                string strValue = ConvertCommaSeparatedString<string>(rtPropNames);

                sbPropertyNameList.Append(strValue);

                sbPropertyNameList.Append("]]");

                //PropName List
                string strPropNames = sbPropertyNameList.ToString();
                
                string response = m_LocalSvc.SendBridgeCommand(path, CMD_GETPROPERTY, strPropNames, REQ_POST);

                if (!IsResponseError(response))
                {
                    // The instance is created only after a non-error response. An exception after
                    // this point returns a partly filled obj along with false.
                    obj = new T();

                    JObject jObj = JObject.Parse(response);
                    
                    // get JSON result objects into a list
                    JArray jRootArr = (JArray)jObj["propvals"];

                    for (int i = 0; i < rtPropNames.Count; i++)
                    {
                        PropertyInfo pi;
                        // obj.GetType() is T here, so the property lookup uses the same type the
                        // names were listed from.
                        bool bFound = GetPropInfoByRuntimePropName(obj.GetType(), rtPropNames[i], out pi);

                        if (null != pi)
                        {
                            // Object and array tokens give null and clear the property. JSON null
                            // values go through conversion.
                            JValue jValue = jRootArr[i] as JValue;

                            if (null != jValue)
                            {
                                // Unwraps Nullable<T> so that enum and ChangeType conversions
                                // target the plain type.
                                var underlyingType = Nullable.GetUnderlyingType(pi.PropertyType) ?? pi.PropertyType;
                                object propValue = null;
                                if (underlyingType.IsEnum)
                                {
                                    // Enum values arrive as text and are parsed by member name or
                                    // numeric text.
                                    propValue = Enum.Parse(underlyingType, jValue.Value<string>());
                                }
                                else if (underlyingType == typeof(string))
                                {
                                    propValue = jValue.Value<string>();
                                }
                                else
                                {
                                    // Numeric and bool values are converted to the property's
                                    // plain type.
                                    propValue = Convert.ChangeType(jValue.Value, underlyingType);
                                }
                                    
                                //Set JSON.Net value to object (type) 
                                pi.SetValue(obj, propValue, null);
                            }
                            else
                            {
                                // A non-scalar value sets the property to null.
                                pi.SetValue(obj, null, null);
                            }
                        }
                    }
                    
                    // True once every requested name has been processed without an exception.
                    bSuccess = true;
                }
            }
            catch (System.Exception)
            {
            }

            return bSuccess;
        }

        /// <summary>
        /// Gets the runtime replicator template item properties.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="path">The path.</param>
        /// <param name="propNameIgnoredList">The prop name ignored list.</param>
        /// <param name="obj">The obj.</param>
        /// <returns></returns>
        private bool GetProperties<T>(string path, List<string> propNameIgnoredList, out T obj) where T : new()
        {
            //http://localhost/PanelView_Plus_1500/api?Cmd=GetProperty&P0PropNameStrings=[["ButtonBorderHandleColors1","ButtonBorderHandleColors2","ButtonBorderHandleColors3","ButtonBorderHandleColors4","ButtonBorderHandleColors5","ButtonBorderHandleColors6","ButtonBorderHandleColors7","ButtonBorderHandleColors8"]]
            bool bSuccess = false;
            // obj starts as default, so an error response returns no instance.
            obj = default(T);

            try
            {
                List<string> rtPropNames = new List<string>();

                // The ignore list goes to GetRuntimePropNameList, which builds rtPropNames. Only
                // the names it returns are requested and assigned, so any property left out keeps
                // the value new T() gave it.
                GetRuntimePropNameList(typeof(T), propNameIgnoredList, out rtPropNames);

                StringBuilder sbPropertyNameList = new StringBuilder();

                sbPropertyNameList.Append("[[");

                string strValue = ConvertCommaSeparatedString<string>(rtPropNames);

                sbPropertyNameList.Append(strValue);

                sbPropertyNameList.Append("]]");

                //PropName List
                string strPropNames = sbPropertyNameList.ToString();
                
                string response = m_LocalSvc.SendBridgeCommand(path, CMD_GETPROPERTY, strPropNames, REQ_POST);

                if (!IsResponseError(response))
                {
                    // The instance is created only after the response passed IsResponseError.
                    obj = new T();

                    JObject jObj = JObject.Parse(response);
                    
                    // get JSON result objects into a list
                    JArray jRootArr = (JArray)jObj["propvals"];

                    for (int i = 0; i < rtPropNames.Count; i++)
                    {
                        PropertyInfo pi;
                        bool bFound = GetPropInfoByRuntimePropName(obj.GetType(), rtPropNames[i], out pi);

                        if (null != pi)
                        {
                            // jValue is set to null, then immediately replaced by the cast below.
                            JValue jValue = null;

                            // Object and array tokens give null and go to the clearing branch.
                            jValue = jRootArr[i] as JValue;

                            if (null != jValue)
                            {
                                var underlyingType = Nullable.GetUnderlyingType(pi.PropertyType) ?? pi.PropertyType;
                                object propValue = null;
                                if (underlyingType.IsEnum)
                                {
                                    // Enum properties are parsed from the value's text.
                                    propValue = Enum.Parse(underlyingType, jValue.Value<string>());
                                }
                                else if (underlyingType == typeof(string))
                                {
                                    propValue = jValue.Value<string>();
                                }
                                else
                                {
                                    propValue = Convert.ChangeType(jValue.Value, underlyingType);
                                }
                                    
                                //Set JSON.Net value to object (type) 
                                pi.SetValue(obj, propValue, null);
                            }
                            else
                            {
                                // The property is cleared for non-scalar tokens.
                                pi.SetValue(obj, null, null);
                            }
                        }
                    }
                    
                    bSuccess = true;
                }
            }
            catch (System.Exception)
            {
            }

            // On false, obj is either default or a partly filled instance, depending on where the
            // failure happened.
            return bSuccess;
        }
        #endregion Get Object
        #endregion Helper
    }
}
