using System;

namespace SELDALOR.HelpProvider
{
    /// <summary>
    /// Holds the two host-supplied help callbacks; both stay null until the host assigns them, and
    /// calls are then silently ignored.
    /// </summary>
    public sealed class CCWHelpContextProvider
    {
        static CCWHelpContextProvider()
        {
            Instance = new CCWHelpContextProvider();
        }


        private CCWHelpContextProvider()
        {
        }
        /// <summary>
        /// Gets the one and only anchor object. If no instance is yet there, a new instance will be created
        /// </summary>
        public static CCWHelpContextProvider Instance
        { get; private set; }

        public Action<string> SetHelpContextCallBack;
        public Action<string> DisplayHelpCallBack;

        public void SetKeyword(string keyword)
        {
            // A missing callback makes this a no-op rather than an error.
            if (SetHelpContextCallBack != null)
                SetHelpContextCallBack(keyword);
        }

        public void DisplayHelp(string keyword)
        {
            if (DisplayHelpCallBack != null)
                DisplayHelpCallBack(keyword);
        }
    }
}
