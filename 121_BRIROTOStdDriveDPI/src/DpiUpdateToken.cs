/*
 * Update token that adds a message priority to the user token and callback passed to the base
 * UpdateToken.
 */
using BRIROTO.BasicObjects;
using BRIROTO.BasicObjects.Extensions;
using BRIROTO.UseComm;
using BRIROTO.UseComm.Dpi;
using ElnoVan;

namespace BRIROTO.StdDrive.DPI
{
	internal class DpiUpdateToken<TData> : UpdateToken<TData>
	{
		public MessagePriority Priority
		{
			get;
			set;
		}


		public DpiUpdateToken(object userToken, Response<KindredData<TData>> callback, MessagePriority priority)
			: base(userToken, callback)
		{
			Priority = priority;
		}
	}
}
