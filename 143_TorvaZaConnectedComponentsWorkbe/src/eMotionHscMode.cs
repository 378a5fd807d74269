using System.Xml.Serialization;


namespace TorvaZa.ConnectedComponentsWorkbench.Micro800DeviceDetailsDataModel
{
      /// <summary>
      /// Members take implicit values 0 to 3 in declaration order; reordering changes stored
      /// numbers.
      /// </summary>
      public enum eMotionHscMode
    {
        Identification,
        FBMotion,
        HSCCounting,
        HighSpeedIO,
        /// <summary>Named by UniversalPortConfig; the next free value.</summary>
        GeneralIO
    }
}
