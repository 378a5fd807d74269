/*
 * Id creator base that must be bound to a CommConnection through Initialize.
 */
namespace BRIROTO.DataModel.UseComm
{
	using BRIROTO.BasicObjects;

	using BRIROTO.Comm;

	public abstract class CommIdCreator: InitialIdCreator
	{
		public abstract void Initialize(CommConnection comm);
	}
}
