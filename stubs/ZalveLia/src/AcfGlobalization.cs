// Stand-in for the workbench framework's debugger strings (ZalveLia.Acf.Globalization): the names
// of the online and simulation solution configurations.
namespace ZalveLia.Acf.Globalization
{
    public static class Debugger
    {
        public static string Online
        {
            get { return "Online"; }
        }

        public static string Simulation
        {
            get { return "Simulation"; }
        }
    }
}
