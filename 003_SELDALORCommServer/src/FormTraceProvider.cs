/*
 * Trace sink that appends each message as a row of the given ListView. It marshals the write to
 * the control's owning thread when called from any other thread. The level methods route through
 * WriteMessage, which either writes at once or posts InternalWrite with BeginInvoke; Clear leaves
 * the list untouched.
 */
using System;
using SELDALOR.PipeBase;
using System.Windows.Forms;

namespace SELDALOR.CommServer
{
    class FormTraceProvider : ITraceProvider
    {
        delegate void MessageWriteDelegate(MessageType type, string message);

        ListView listControl;
        public FormTraceProvider(ListView uicontrol)
        {
            listControl = uicontrol;
        }        

        public void WriteInfo(string info)
        {
            WriteMessage(MessageType.INFO, info);
        }

        public void WriteWarning(string warning)
        {
            WriteMessage(MessageType.WARN, warning);
        }

        public void WriteError(string error)
        {
            WriteMessage(MessageType.ERROR, error);
        }

        public void WriteMessage(MessageType type, string message)
        {
            if (listControl.InvokeRequired == false)
            {
                InternalWrite(type, message);
            }
            else
            {
                object[] objs = new object[] { type, message };
                // BeginInvoke is asynchronous, so the caller returns before the row exists; the
                // arguments are packed as type, then message, to match MessageWriteDelegate.
                listControl.BeginInvoke(new MessageWriteDelegate(InternalWrite), objs);
            }
        }

        public void Clear()
        {
        }

        private void InternalWrite(MessageType type, string message)
        {           
            string time = System.DateTime.Now.ToLongTimeString();
            // Row columns are the time as item text, then the level, then the message.
            ListViewItem item = listControl.Items.Add(time);
            item.SubItems.Add(type.ToString());
            item.SubItems.Add(message);
        }
    }
}
