using System.Windows.Forms;

namespace SELDALOR.CommServer
{
    /// <summary>
    /// The diagnostic window of "-diagui": runs the pipe server while it is open and lists its
    /// trace rows (time, type, message).
    /// </summary>
    class MainWindow : Form
    {
        private ListView traceList;
        private PipeServerHost pipeServerHost;

        public MainWindow()
        {
            traceList = new ListView();
            traceList.Dock = DockStyle.Fill;
            traceList.View = View.Details;
            traceList.FullRowSelect = true;
            traceList.Columns.Add("Time", 100);
            traceList.Columns.Add("Type", 60);
            traceList.Columns.Add("Message", 600);

            Text = "CCW Communication Server";
            Width = 800;
            Height = 450;
            Controls.Add(traceList);

            pipeServerHost = new PipeServerHost(new FormTraceProvider(traceList));
            Load += (sender, e) => pipeServerHost.Start();
            FormClosing += (sender, e) => pipeServerHost.Stop();
        }
    }
}
