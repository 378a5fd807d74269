
/*
 * SideContent derives from SideContentInternal and adds no members of its own.
 */
namespace BRIROTO.GUI.Utilities
{
  public class SideContent : SideContentInternal
  {
    public SideContent() : base()
    {
    }   
  }
}
