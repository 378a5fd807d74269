/*
 * Holds the state the SD card window binds to. This covers the detected card list, the chosen card
 * name, the firmware and card firmware info objects, the size text, the status message and
 * error-icon flag, and the F1 help command. The card list is queried afresh on each read of
 * SdCardInfoList and copied into SdCardNameList by InitSdCardViewModel. Property setters raise
 * change notifications only when the value actually changes.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Input;
using Microsoft.Win32;
using SdCardUtility;
using SdCardUtilityToolBase;
using SELDALOR.DeviceManager.Utilities;
using System.IO;

namespace SdCardUtility
{
    public class SdCardViewModel : ObservableObject
    {
        const string HELP_DIR_SUBKEY = "SOFTWARE\\Fenlevio Automation\\Common\\Help";
        const string HELP_DIR_KEY = "CCWINSTALLDIR";
        const string SDCARD_HELP_FILENAME = "CCWsdcardutility.chm";

        private ControlFlash controlFlash;
        private bool _isShowErrorIconEnable;
        private string _actionMessage;

        private RelayCommand _helpCommand;
        private string _size;

        public SdCardViewModel()
        {
            controlFlash = new ControlFlash();
            SdCardNameList = new ObservableCollection<UtilityViewModelBase.ChannelElementViewModel>();
            FirmwareInfoObj = new FirmwareInfo();
            SdCardFirmwareInfoObj = new SDCardFirmwareInfo();
        }

        /// <summary>
        /// Rebuilds the bound list in place, numbering entries 0, 1, 2 in the order the cards are
        /// returned.
        /// </summary>
        public void InitSdCardViewModel()
        {
            SdCardNameList.Clear();
            ushort i = 0;         
            foreach (SdCardInfo item in SdCardInfoList)
            {
                SdCardNameList.Add(new UtilityViewModelBase.ChannelElementViewModel(i++, item.Name));
            }
        }
        public ObservableCollection<UtilityViewModelBase.ChannelElementViewModel> SdCardNameList { get; set; }
        public ControlFlash ControlFlashInfo
        {
            get
            {
                return controlFlash;
            }
        }

        public IList<SdCardInfo> SdCardInfoList
        {
            get
            {
                // No caching: every read, including each read of IsShowErrorIconEnable, queries
                // the available cards again.
                return Utility.GetAvaliableSdCard();
            }
        }

        public string SelectedSdCardName { get; set; }
        public bool IsShowErrorIconEnable
        {
            get
            {
                // With no cards, the getter forces the error state and overwrites the message to
                // "card missing", whatever was set before. It does this without raising a
                // notification.
                if (SdCardInfoList.Count == 0)
                {
                    _actionMessage = SdCardUtilityRes.SdCardMissing;
                    return true;
                }
                return _isShowErrorIconEnable;
            }
            set
            {
                if (_isShowErrorIconEnable == value)
                {
                    return;
                }
                _isShowErrorIconEnable = value;
                NotifyPropertyChanged("IsShowErrorIconEnable");
                // ActionMessage is also announced because the getter above may have replaced its
                // text.
                NotifyPropertyChanged("ActionMessage");
            }
        }

        public string ActionMessage
        {
            get
            {
                return _actionMessage;
            }
            set
            {
                if (_actionMessage == value)
                {
                    return;
                }
                _actionMessage = value;
                NotifyPropertyChanged("ActionMessage");
            }
        }

        public RelayCommand HelpCommand
        {
            get
            {
                // Created lazily on first use and then reused.
                return _helpCommand ?? (_helpCommand = new RelayCommand(DisplayHelp));
            }
        }

        public string Size 
        {
            get
            {
                return _size;
            }
            set
            {
                if (_size == value)
                {
                    return;
                }
                _size = value;
                NotifyPropertyChanged("Size");
            }
        }
        #region ICommand

        private void UpdateSdCardNameListExecute()
        {
            return;
        }

        private bool CanUpdateSdCardNameListExecute()
        {
            return true;
        }

        private void DisplayHelp()
        {
            // The registry key is opened read-only. If it is absent, help quietly does nothing.
            RegistryKey helpPathRegKey = Registry.LocalMachine.OpenSubKey(HELP_DIR_SUBKEY,false);
            if (helpPathRegKey == null)
            {
                return;
            }
            object helpPathVal = helpPathRegKey.GetValue(HELP_DIR_KEY,0);
            // The help file name is joined to the install directory read from the registry value.
            string helpfile = Path.Combine(helpPathVal.ToString(), SDCARD_HELP_FILENAME);
            System.Windows.Forms.Help.ShowHelp(new System.Windows.Forms.Form(), helpfile);
        }

        public ICommand UpdateSdCardNameList
        {
            get
            {
                return new RelayCommand(UpdateSdCardNameListExecute, CanUpdateSdCardNameListExecute);
            }
        }
        #endregion

        public FirmwareInfo FirmwareInfoObj { get; set; }

        public SDCardFirmwareInfo SdCardFirmwareInfoObj { get; set; }
 
    }
}
