/*
 * Owner contract that receives forwarded key presses and exposes a ForceClose flag.
 */
using System.Windows.Forms;

namespace BRIROTO.GUI.Utilities
{
	public interface IFilterDropDownOwner
	{
		void ProcessKeyDown(Keys keys);
		bool ForceClose { get; }
	}
}
