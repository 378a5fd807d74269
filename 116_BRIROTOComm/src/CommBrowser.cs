using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using BRIROTO.BasicObjects;
using ElnoVan;
using system = System;
using System.IO;
using log4net;

namespace BRIROTO.Comm{
    //Provide dynamically loaded communications object.   Searches Comm folder for supported Comms interface.
    public abstract class CommBrowser{
        /// <summary>
        /// Shared by all browsers and never assigned here; it must be set before
        /// AddDependencyDictionary runs.
        /// </summary>
        protected static ILog s_logger = null;
        private static object s_lockObject = new object();

        //interface version
        private static ReadOnlyCollection<CommBrowser> s_browserList;

        //------------------------------------------------------------

        /// <summary>
        /// Builds and returns a list of the existing and supported CommBrowsers found in the Communication folder
        /// under the common program files directory.
        /// </summary>
        /// <returns>Read-only collection containing simple <b>List{CommBrowser</b>}} for browser list usage.</returns>
        public static ReadOnlyCollection<CommBrowser> GetBrowserList(){
            //the list of comm browsers is built only once
            lock(s_lockObject){
                // Built once under the lock; later calls return the same collection even if
                // browser assemblies are added afterwards.
                if(s_browserList == null){ //list not built yet
                    string setupIniDir = Environment.GetFolderPath(Environment.SpecialFolder.CommonProgramFiles);
                    // Every CommBrowser type found in the Communication folder under common
                    // program files is loaded.
                    var browserList = BasicFactory.GetAllObjects<CommBrowser>(Path.Combine(setupIniDir, "Fenlevio\\MELVIZA\\Bin\\Communication"));
                    s_browserList = new ReadOnlyCollection<CommBrowser>(browserList);
                }
                return s_browserList;
            }
        }

        //------------------------------------------------------------

        public abstract string MenuText { get; }

        /// <summary>
        /// Launch Communications browser from the application's modal UI thread.
        /// Default implementation uses a thread pool to obtain the connection.
        /// Appropriate default implementation is a true connection request.
        /// </summary>
        /// <remarks>Valid Returns: ResponseData is set to a pointer to a new CIPComm configured object.  ResultInfo.IsSuccess reflects action result.
        /// Success = new object pointer, otherwise ResponseData == null.
        /// Failure Returns: Failure - Response pointer is null.
        /// </remarks>
        /// <param name="parentWindow">User input container (dialog) to allow as a model parent for dialogs.</param>
        /// <returns>local copy of the response</returns>
        public abstract ResponseMessage<string> Browse(IWin32Window parentWindow);

        /// <summary>
        /// Overload that allows an the caller to pass in a dictionary indicating paths that this browser class may have dependency on.
        /// </summary>
        /// <param name="parentWindow">User input container (dialog) to allow as a model parent for dialogs.</param>
        /// <param name="itemDependencyDictionary">Name value pair of device names and the dependent path that must be selected in the calling browser</param>
        /// <returns>local copy of the response</returns>
        public abstract ResponseMessage<string> Browse(IWin32Window parentWindow, Dictionary<string, BrowserItemDependency> itemDependencyDictionary);

        //creates or descendent class communications configure it.
        /// <remarks>
        /// Communication object created here is typically not configured for TCP nor is it connected. 
        /// This method is called *after* Browse returns a configurable path.
        /// </remarks>
        /// <returns>CommConnection or descendent object that is configured for a specific interface type.</returns>
        public abstract CommConnection CreateComm();

        public ElnoVan.ReadOnlyDictionary<string, BrowserItemDependency> ItemSelectedDependencyDictionary { get { return m_itemSelectedDependencyDictionary; } }

        /// <summary>
        /// Replaces any earlier dependency dictionary rather than merging into it.
        /// </summary>
        protected void AddDependencyDictionary(Dictionary<string, BrowserItemDependency> dependencyDictionary){
            if (s_logger.IsDebugEnabled){
                s_logger.Debug("DependencyDictionary provided by application contains:");
                foreach (var key in dependencyDictionary.Keys){
                    s_logger.Debug(key);
                }
            }

            //keep only the leading part of each key
            Dictionary<string, BrowserItemDependency> localDependencyList = new Dictionary<string, BrowserItemDependency>();
            foreach (var key in dependencyDictionary.Keys){
                // Keys of 12 characters or fewer are kept whole; keys sharing their first 12
                // characters collapse to one entry, and the first one enumerated wins.
                string internalKey = key.Length > 12 ? key.Remove(12) : key;
                if(!localDependencyList.ContainsKey(internalKey))
                    localDependencyList.Add(internalKey, dependencyDictionary[key]);
            }

            m_itemSelectedDependencyDictionary = new ElnoVan.ReadOnlyDictionary<string, BrowserItemDependency>(localDependencyList);

            if (s_logger.IsDebugEnabled){
                s_logger.Debug("Final internal DependencyDictionary contains:");
                foreach (var key in m_itemSelectedDependencyDictionary.Keys){
                    s_logger.Debug(key);
                }
            }
        }

        //A modeless browser operation that launches a modal browse operation if succesful (doesn't hog the UI thread in terms of CM).

        private ElnoVan.ReadOnlyDictionary<string, BrowserItemDependency> m_itemSelectedDependencyDictionary;
        //overload allows users to pass in dependency criteria prior to the modal browsing operations.
        public virtual void BrowseAndConnect(object userToken, IWin32Window parentWindow, Dictionary<string, BrowserItemDependency> itemDependencyList, Response<CommConnection> connectedCallback){
            // Dependencies must be stored before browsing so the browse dialog can consult them.
            AddDependencyDictionary(itemDependencyList);
            BrowseAndConnect(userToken, parentWindow, connectedCallback);
        }

        /// <summary>
        /// Runs the modal browse on the calling UI thread, then connects on a worker; the callback
        /// is always invoked through ThreadInvoker, on success, failure or exception.
        /// </summary>
        public virtual void BrowseAndConnect(object userToken, IWin32Window parentWindow, Response<CommConnection> connectedCallback){
            try{
                //user modal dialog launched on UI thread
                var browseResponse = Browse(parentWindow);
                // The token is carried back so the caller can match the callback to its request.
                browseResponse.UserToken = userToken; //pass token back to thread-browse handler

                // A cancelled or failed browse reports its ResultInfo and no connection is
                // attempted.
                if(!browseResponse.ResultInfo.IsSuccess){
                    ThreadInvoker.BeginInvoke(connectedCallback,
                                              new ResponseMessage<CommConnection>(userToken, browseResponse.ResultInfo));
                    return; //we don't want to continue to the thread connection.
                }

                //open connection as decribed in the browse operation.
                Action<object, string, Response<CommConnection>> performConnect = PerformConnect;
                // The browsed path is the ResponseData of the browse response.
                ThreadInvoker.BeginInvoke(performConnect, userToken, browseResponse.ResponseData, connectedCallback);
            }
            catch(Exception ex){
                //this was getting caught silently in the thread component
                ThreadInvoker.BeginInvoke(connectedCallback,
                                          new ResponseMessage<CommConnection>(userToken, ex));
            }
        }

        //Thread execution:   (Connection Methods: Connections and Disconnections are worker thread only)

        private void PerformConnect(object userToken, string path, Response<CommConnection> connectedCallback){
            // Starts as success so ResponseData stays null unless Open succeeds; failures
            // overwrite ResultInfo.
            var response = new ResponseMessage<CommConnection>(userToken, ResultInfo.GetSuccessResult());
            try{
                CommConnection commServer = CreateComm();
                // A failed Open leaves the created connection out of the response, so the caller
                // never receives it.
                response.ResultInfo = commServer.Open(path); //open connection request made
                if(response.ResultInfo.IsSuccess)
                    response.ResponseData = commServer;
            }
            //use the Exception() ctor w/ ResultInfo Class
            catch(Exception ex) { response.ResultInfo = new ExceptionResult(ex); }
            finally{
                // The finally block guarantees exactly one callback, stamped with the completion
                // time, even when CreateComm or Open throws.
                response.ReceiveTimeStamp = DateTime.UtcNow; //timestamp
                ThreadInvoker.BeginInvoke(connectedCallback, response); //return ptr or null w/ fail reason
            }
        }
    }
}
