/*
 * Holds the dialog's state: the item and its editor control, help topics, the GUI-thread invoker,
 * the poller, and flags for user edits, read-only state and read refreshes.
 */
using System.Windows.Forms;

using BRIROTO.BasicObjects;
using BRIROTO.DataModel;
using BRIROTO.StdDrive.DSI;

using ElnoVan;

namespace BRIROTO.GUI.ParameterEditor.DsiParameterEditor
{
    partial class DsiParameterEditor
    {
        private string _attributeHelp = "ParameterAttributes";

        private IDsiParameterItem paramItem;
        private UserControl currentEditor;
        private string editorHelpContext;

        private ThreadInvoker m_mainInvoker = ThreadInvoker.Current;
        private TimedUpdates m_timedUpdates;
        private bool m_userMadeChange;
        private bool m_readOnly;

        /// <summary>
        /// Starts true and is cleared on the first user edit; nothing shown sets it back.
        /// </summary>
        private bool m_sendReadUpdates = true;
        private string m_deviceHelp;
    }
}
