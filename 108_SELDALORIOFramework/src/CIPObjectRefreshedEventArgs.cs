/*
 * Carries the config data accessor of a refreshed object to event handlers; the constructor stores
 * it as given, and only this class can reassign it.
 */
using System;
using SELDALOR.DataAccessor;

namespace SELDALOR.IOFramework
{
    /// <summary>
    /// CIPObjectRefreshedEventArgs
    /// </summary>
    public class CIPObjectRefreshedEventArgs : EventArgs
    {
        public IConfigDataAccessor ChangedCIPObject
        {
            get;
            private set;
        }

        public CIPObjectRefreshedEventArgs(IConfigDataAccessor configDataAccessor)
        {
            ChangedCIPObject = configDataAccessor;
        }
    }
}
