/*
 * Binding surface for a view that compares Modbus settings: fixed texts and an image for the
 * attention area, the accept button state, the grid cells and two column captions.
 */
using System.Collections.Generic;
using BRIROTO.StdDrive.DSI;
using System.Windows;
using System.ComponentModel;
using System.Windows.Media;
using BRIROTO.GUI.Correlation.DsiScreens.Properties;
using BRIROTO.GUI.Correlation;

namespace BRIROTO.GUI.Correlation.DsiScreens
{
   public interface IModbusDiff_VM : INotifyPropertyChanged
   {
      string AcceptBtnText { get; }
      string AttnText { get; }
      ImageSource AttnImage { get; }
      bool AcceptBtnEnabled { get; }
      List<DiffGridData> DifferencesInfo { get; }
      string ProjectName { get; }
      string DrivePath { get; }
   }
}
