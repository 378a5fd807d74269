/*
 * Carries named values from a post-compile event to its handlers in a private string-keyed
 * dictionary, where a later SetValue for a key replaces the earlier value.
 */
using System;
using System.Collections.Generic;

namespace TorvaZa.ConnectedComponentsWorkbench.InfoModelBase
{
    /// <summary>
    /// Class for PostCompileEvent event object
    /// </summary>
    public class PostCompileEventArgs : EventArgs
    {
        private Dictionary<string, object> dataDict_ = new Dictionary<string, object>();
        public PostCompileEventArgs()
        {
        }

        public void SetValue(string key, object obj)
        {
            if (dataDict_.ContainsKey(key))
            {
                dataDict_.Remove(key);
            }

            dataDict_[key] = obj;
        }

        public object GetValue(string key)
        {
            if (dataDict_.ContainsKey(key))
            {
                return dataDict_[key];
            }

            // Null also comes back when null was stored, so callers cannot tell the two cases
            // apart.
            return null;
        }
    }
}
