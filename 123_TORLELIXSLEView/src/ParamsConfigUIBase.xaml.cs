/*
 * Routed event arguments that carry the safety function lane chosen in a function group selection.
 */
using System.Windows;
using System.Windows.Controls;
using TORLELIX.SLE.ViewModel;
using System.Windows.Threading;
using TORLELIX.Vsx.Globalization;

namespace TORLELIX.SLE.View
{
    public class FunctionGroupSelectionChangedEventArgs : RoutedEventArgs
    {
        /// <summary>
        /// Set once in the constructor; the private setter keeps it read-only afterwards.
        /// </summary>
        public Interfaces.SafetyFunctionLane SelectedFunctionGroup { get; private set; }

        public FunctionGroupSelectionChangedEventArgs(RoutedEvent routedEvent, object source, Interfaces.SafetyFunctionLane selected) : base(routedEvent, source)
        {
            SelectedFunctionGroup = selected;
        }
    }
}
