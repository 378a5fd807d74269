/*
 * Declares the UI-side service that tasks use. It exposes the current top window and a main-thread
 * context. It shows errors from a ResultInfo or a failed ReplyResponseMessage, with overloads that
 * add a question, an ignore option and a task for retry or abort.
 */
using System.Windows.Forms;
using ElnoVan;

namespace BRIROTO.BasicObjects
{
    public interface ITaskManager
    {
        object Tag { get; set; }

        IWin32Window CurrentTopWindow { get; }

        void ShowIfError(ResultInfo result);

        void ShowIfError(ResultInfo result, bool showIfPriorKnown);

        ThreadInvoker MainContext { get; }

        void ShowReplyError(ReplyResponseMessage response, string question);

        void ShowReplyError(ReplyResponseMessage response, string question, ITask retryAbortTask);

        void ShowReplyError(ReplyResponseMessage response, string question, bool allowIgnoreError, ITask retryAbortTask);
    }
}
