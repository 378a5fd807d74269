/*
 * Holds a variable's name, alias, comment and user address in readonly fields that cannot change
 * once a constructor returns.
 */
using System;
using ZalveLia.Acf.Control;
using TorvaZa.ConnectedComponentsWorkbench.Utilities;
using TorvaZa.ConnectedComponentsWorkbench.CCWUtilities;

namespace TorvaZa.ConnectedComponentsWorkbench.InfoModelBase
{
    public class VariableInfo
    {
        public readonly String Name;
        public readonly String Alias;
        public readonly String Comment;
        public readonly String UserAddress;
        public VariableInfo(String name, String alias, String comment)
        {
            Name = name;
            Alias = alias;
            Comment = comment;
            // This constructor sets UserAddress to an empty string rather than null. The value
            // stays non-null unless null is passed explicitly to the four-argument constructor.
            UserAddress = string.Empty;
        }
        public VariableInfo(String name, String alias, String comment, String userAddress)
        {
            Name = name;
            Alias = alias;
            Comment = comment;
            UserAddress = userAddress;
        }
    }
}
