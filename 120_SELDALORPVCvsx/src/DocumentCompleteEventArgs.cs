/*
 * Carries the two untyped values of a document-complete notification, a dispatch object and a URL,
 * as settable event data.
 */
namespace SELDALOR.PVC.vsx
{
	using System;

	public class DocumentCompleteEventArgs : EventArgs
	{
		private object ppDisp;
		private object url;

		public object PPDisp
		{
			get { return ppDisp; }
			set { ppDisp = value; }
		}

		public object Url
		{
			get { return url; }
			set { url = value; }
		}

		public DocumentCompleteEventArgs(object ppDisp, object url)
			: base()
		{
			this.ppDisp = ppDisp;
			this.url = url;
		}
	}
}
