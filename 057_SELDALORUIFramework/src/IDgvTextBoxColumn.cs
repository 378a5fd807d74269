using System;
using System.ComponentModel;

namespace SELDALOR.UI.Framework {
	/// <summary>
	/// Text box column of a grid, managed by DgvTextBoxColumnMgr and DgvRowHeadersMgr.
	/// </summary>
	public interface IDgvTextBoxColumn : IDgvColumn, IDgvBand, IComponent, IDisposable {
	}
}
