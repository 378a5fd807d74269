/*
 * An immutable result of a selection dialog: the kind of selection, the chosen online node, the
 * ports for a multi-port load, and whether error-checked loading was requested.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using BRIROTO.StdDrive.DPI.Node;

namespace BRIROTO.GUI.Correlation.DpiScreens
{
    public class SelectionData
    {
        public SelectType SelectType
        {
            get;
            private set;
        }

        public IDpiNode OnlineNode
        {
            get;
            private set;
        }

        public ReadOnlyCollection<byte> MultiPortsToLoad
        {
            get;
            private set;
        }

        public bool ErrorCheckLoad
        {
            get;
            private set;
        }

        public SelectionData(SelectType selectType, IDpiNode onlineNode, IList<byte> multiPorts, bool errorCheckLoad)
        {
            SelectType = selectType;
            OnlineNode = onlineNode;
            ErrorCheckLoad = errorCheckLoad;

            // A null port list leaves MultiPortsToLoad null. A non-null list is wrapped without
            // copying, so later changes to the caller's list show through.
            if(multiPorts != null)
                MultiPortsToLoad = new ReadOnlyCollection<byte>(multiPorts);
        }
    }
}
