/*
 * Writes a controller header, a serial port object and two Note objects to a new store, then
 * reopens the file. The serial port reads back with its baud rate, but reading either Note throws
 * SerializationException, with or without the "text/xml" type.
 */
using System;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using TorvaZa.ConnectedComponentsWorkbench.InfoModelBase;
using TorvaZa.ConnectedComponentsWorkbench.Micro800DeviceDetailsDataModel;
using Xunit;

namespace ControllerData.Tests
{
    // The object store (080) a controller's configuration is saved in.
    public class ObjectStoreTests
    {
        [Serializable]
        public class Note
        {
            public string Text = "a note";
        }

        [Fact]
        public void A_store_reads_back_its_controller_objects_and_refuses_objects_of_other_types()
        {
            string file = Path.Combine(Path.GetTempPath(), "ControllerData.Tests." + Guid.NewGuid().ToString("N") + ".cfg");
            // Disposing the first store at the end of its using block comes before the file is
            // opened again.
            using (IObjectStore store = ObjectStore.Open(file))
            {
                store.Write("Controller", "2080-LC50-24QWB", 8, 1);
                store.Write("Controller", new SerialPortObject { BaudRate = 9600 });
                store.Write(null, Guid.Empty, null, 1, null, new Note());
                store.Write(null, Guid.Empty, null, 2, "text/xml", new Note());
            }

            using (IObjectStore store = ObjectStore.Open(file))
            {
                Assert.Equal(9600u, ((SerialPortObject)store.Read("Controller").Single()).BaudRate);
                Assert.Throws<SerializationException>(() => store.Read(null, typeof(Note), null, 1));
                Assert.Throws<SerializationException>(() => store.Read(null, typeof(Note), null, 2));
            }
            File.Delete(file);
        }
    }
}
