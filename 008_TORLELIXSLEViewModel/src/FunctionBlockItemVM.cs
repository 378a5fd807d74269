using System.Windows.Controls;
using System.Windows;
using TORLELIX.SLE.Interfaces;
using TORLELIX.ModelInterface;
using TORLELIX.ModelInterface.Common;
using TORLELIX.SLE.Model;
using TORLELIX.SLE.Globalization;
using TORLELIX.Logger;

namespace TORLELIX.SLE.ViewModel
{
    /// <summary>
    /// Combobox entry that wraps a function block. A null block is allowed and is shown as the
    /// localized "none" item.
    /// </summary>
    public class FunctionBlockItemVm
    {
        /// <summary>
        /// Property vm
        /// </summary>
        public FunctionBlockVM FunctionBlockVm
        {
            get;
            private set;
        }

        /// <summary>
        /// Property of display string.
        /// </summary>
        public string DisplayString
        {
            get
            {
                if (FunctionBlockVm != null)
                {
                    return FunctionBlockVm.DisplayedInstanceID;
                }
                else
                {
                    return SafetyLogicEditorVMRes.NoneItem;
                }
            }
        }

        /// <summary>
        /// Default Constructor
        /// </summary>
        /// <param name="fbVm"></param>
        public FunctionBlockItemVm(FunctionBlockVM fbVm)
            : this(fbVm, string.Empty)
        {

        }

        /// <summary>
        /// Group Constructor
        /// </summary>
        /// <param name="fbVm">FB VM</param>
        /// <param name="group">Group</param>
        public FunctionBlockItemVm(FunctionBlockVM fbVm, string group)
        {
            FunctionBlockVm = fbVm;
            Group = group;
        }

        /// <summary>
        /// Gets and sets the Group.
        /// </summary>
        public string Group
        {
            get;
            set;
        }

        /// <summary>
        /// Gets the display of combobox.
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            return DisplayString;
        }
    }
}
