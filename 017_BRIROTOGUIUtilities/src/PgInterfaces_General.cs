/*
 * Two contracts: one gives short and full text, the other lists and clears pending changes.
 */
using System.Collections.Generic;

namespace BRIROTO.GUI.Utilities
{
	public interface IChoiceValue
	{
		string TextEditDisplay { get; }
		string FullText { get; }
	}

	public interface IPendingChanges
	{
		List<PendingChange> GetPendingChanges();
		void ClearPendingChanges();
	}


}
