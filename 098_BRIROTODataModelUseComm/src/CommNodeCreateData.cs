/*
 * Data holder with one settable INode reference named BaseCache.
 */
namespace BRIROTO.DataModel.UseComm
{
	using BRIROTO.BasicObjects;

	public class CommNodeCreateData
	{
		public INode BaseCache
		{
			get; set;
		}


	}
}
