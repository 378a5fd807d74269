using System.Collections.Generic;

using ElnoVan;
using BRIROTO.BasicObjects;
using BRIROTO.GUI.Utilities;

namespace BRIROTO.GUI.Compare
{
    public interface IPrintableTable
    {
        SortedList<ushort, PrintTask> PrintTasks { get; }
    }
}
