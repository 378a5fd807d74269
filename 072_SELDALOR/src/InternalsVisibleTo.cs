// The device header and connection path pages (136) start the device browser of the connected controller.
[assembly: System.Runtime.CompilerServices.InternalsVisibleTo("TorvaZa.ConnectedComponentsWorkbench.DeviceConfigurationPresenterInterface")]
