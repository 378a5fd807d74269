/*
 * Marks source side, target side or both; Connect and Src alias Source.
 */
using System.Windows.Forms;

namespace BRIROTO.GUI.Compare
{
    public enum SrcTargetTag
    {
        Source,
        Target,
        Both,
        Connect = Source,
        Src = Source,
    }

}
