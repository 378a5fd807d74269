/*
 * Base for the I/O row objects. Each row keeps its owning view model and forwards every change
 * notification to the parent's SetDirty, so all of the parent's bindings refresh. The property
 * name passed in is not used.
 */
using TorvaZa.ConnectedComponentsWorkbench.Micro800DeviceDetailsDataModel;


namespace TorvaZa.ConnectedComponentsWorkbench.DeviceConfigurationPresenterInterface.EmbeddedIO
{
    public class IOInputBase
    {
        public IOInputBase(EmbeddedIOViewModel parent)
        {
            this.Parent = parent;
        }

        public EmbeddedIOViewModel Parent
        {
            get;
            set;
        }

        public void NotifyPropertyChanged(string name)
        {
            if (this.Parent != null)
				this.Parent.SetDirty();
        }
    }
}
