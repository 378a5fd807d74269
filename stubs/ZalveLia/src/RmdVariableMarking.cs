// Stand-in for the workbench's run-mode-download variable marking service (ZalveLia.CCW.RMD.Vsx), which the host
// registers for the controller parts: it keeps which variables of the in-memory project are marked.
namespace ZalveLia.CCW.RMD.Vsx
{
    using System.Collections.Generic;
    using ZalveLia.Acf.Control;

    public class RmdVariableMarking : IRmdVariableMarking
    {
        private readonly HashSet<IAcfVariable> marked = new HashSet<IAcfVariable>();

        public bool IsMarkedVariable(IAcfVariable variable)
        {
            return marked.Contains(variable);
        }

        public void MarkVariable(IAcfVariable variable)
        {
            marked.Add(variable);
        }

        public void UnmarkVariable(IAcfVariable variable)
        {
            marked.Remove(variable);
        }
    }
}
