/*
 * Event manager whose constructor publishes every member of RmdEventTypes as
 * "RmdEventTypes.Member", so those events accept handlers and can fire right after construction.
 */
using TorvaZa.ConnectedComponentsWorkbench.InfoModelBase;
using SELDALOR.RunModeDownload.EventMgrCore;

namespace SELDALOR.RunModeDownload.EventMgrRMD
{
    /// <summary>
    /// 该类封装事件处理函数的订阅和取消订阅, 以及事件的触发.
    /// 此类提供给VSE、RMD等使用者自行派生。
    /// </summary>
    internal class RmdEventManager : EventManager
    {
        public RmdEventManager()
        {
            // 对RmdEventType中定义的事件进行发布.
            base.Publish(typeof(RmdEventTypes));
        }
    }
}
