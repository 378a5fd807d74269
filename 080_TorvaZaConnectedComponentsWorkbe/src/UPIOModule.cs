using System;
using System.Collections.Generic;
using System.Linq;
using TorvaZa.ConnectedComponentsWorkbench.Utilities;
using TorvaZa.ConnectedComponentsWorkbench.CCWUtilities;
using TorvaZa.ConnectedComponentsWorkbench.DeviceConfigurationServiceInterface;
using ZalveLia.Acf.Control;
using Microsoft.VisualStudio.Shell;

namespace TorvaZa.ConnectedComponentsWorkbench.InfoModelBase
{
    public class UPIOModule : UPModule, IUPIOModule
    {
        #region IUPIOModule Members

        public int NumInputChan { get; set; }

        public int NumOutputChan { get; set; }

        public int NumInputConfigChan { get; set; }

        public int NumOutputConfigChan { get; set; }

        public int NumOfConfigByte { get; set; }

        public int UISupport { get; set; }

        public List<byte> DefConfData { get; set; }

        /// <summary>
        /// Indicates whether the module is a Digital(If the total input channels and total output channels are zero),
        /// or an analog module.
        /// </summary>
        public eUPIOAnalogDigital Type { get; set; }

        //initialize the default digital configuration data, this was retrieved from the catalog.
        public void InitDefConfData(string strNum)
        {
            // Splits the catalog text into one entry per configuration byte; each entry must parse
            // as a byte value.
            string[] csvArr = Utility.CSVArray(strNum);

            // The array is sized by NumOfConfigByte, so that property must be set before this
            // call; a value of zero leaves DefConfData empty.
            byte[] arr = new byte[NumOfConfigByte];

            // Only the first NumOfConfigByte entries are read. Any extra entries are ignored, and
            // a list shorter than NumOfConfigByte throws IndexOutOfRangeException.
            for (int ctr = 0; ctr < NumOfConfigByte; ctr++)
            {
                Utility.StringToNumber(csvArr[ctr], out arr[ctr]);
            }

            //build a byte list in order to perform sequence calls
            DefConfData = arr.ToList<byte>();
        }



        #endregion
        }
}
