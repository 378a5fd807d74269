using BRIROTO.BasicObjects;
using BRIROTO.DataModel;
using BRIROTO.StdDrive.DSI;

namespace BRIROTO.GUI.Correlation.DsiScreens
{
	/// <summary>
	/// The long-task bodies that StandardDownload and UploadNode hand to their TaskManager.
	/// </summary>
	public abstract partial class ModalProcess
	{
		/// <summary>
		/// Builds the project node's child cache over the online node, keeps what the user chose to skip in the
		/// warning form, and writes the child cache to the drive; the child cache is separated and the online node
		/// disposed afterwards whatever the result.
		/// </summary>
		private static ResponseMessage DownloadNode(LongTaskData taskData, DownloadData data)
		{
			try
			{
				ResponseMessage<INode> child = data.ProjectNode.CreateChildCache(data.OnlineNode);
				if (!child.ResultInfo.IsSuccess)
					return new ResponseMessage(null, child.ResultInfo, System.DateTime.MinValue);
				IDsiNode childCache = data.ProjectNode.ChildCache;
				ResponseMessage<System.Collections.Generic.IEnumerable<byte>> changed = childCache.ResetCompatibleModuleDataFromBaseCache();
				if (!changed.ResultInfo.IsSuccess)
					return new ResponseMessage(null, changed.ResultInfo, System.DateTime.MinValue);
				data.WarningForm.SetUpChildWithSkippedChanges();
				ResponseMessage written = childCache.DownloadNode.SynchronousWrite(taskData);
				if (written.ResultInfo.IsSuccess)
					data.ProjectNode.SavedConnection.LastConnection = data.OnlineNode.SavedConnection.LastConnection;
				return written;
			}
			finally
			{
				data.ProjectNode.SeparateChildCache(true);
				data.OnlineNode.Dispose();
			}
		}

		/// <summary>
		/// Builds the project node's child cache over the online node and reads the whole drive into it; the caller
		/// pushes it down to the project and separates it.
		/// </summary>
		private static ResponseMessage UploadNode2(LongTaskData taskData, IDsiNode projectNode, IDsiNode onlineNode)
		{
			ResponseMessage<INode> child = projectNode.CreateChildCache(onlineNode);
			if (!child.ResultInfo.IsSuccess)
				return new ResponseMessage(null, child.ResultInfo, System.DateTime.MinValue);
			return projectNode.ChildCache.UploadNode.SynchronousRead(taskData, DsiUploadDataOptions.ConfigData | DsiUploadDataOptions.NonConfigData);
		}
	}
}
