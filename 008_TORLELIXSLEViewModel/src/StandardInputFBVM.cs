/*
 * A V7 SMF block with its own selected and normal background colors, which creates
 * StandardInputTerminalVM terminals bound to the editor.
 */
using TORLELIX.SLE.Interfaces;

namespace TORLELIX.SLE.ViewModel
{
    public class StandardInputFBVM:SMFFunctionBlockVmV7
    {
        public StandardInputFBVM(ToolboxItemData data, int instanceID, VMBase parent)
            : base(data, instanceID, parent)
        {
        }

        protected override string SelectedBackgroundColor
        {
            get { return "#3174C5"; }
        }

        protected override string NormalBackgroundColor
        {
            get { return "#8EB4E3"; }
        }

        public override InputTerminalVM CreateInputTerminal()
        {
            return new StandardInputTerminalVM(EditorVM);
        }
    }
}
