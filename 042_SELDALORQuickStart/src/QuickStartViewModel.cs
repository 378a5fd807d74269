/*
 * Backs the Quick Start view with two values: the show-on-startup preference kept in
 * CCWPreferencesDataAccess, and the XPath that picks the tips for the UI language. Setting the
 * preference raises PropertyChanged. Refresh raises it without a change so the view re-reads the
 * stored value.
 */
using System;
using System.ComponentModel;
using SELDALOR.ShellInterop;

namespace SELDALOR.QuickStart
{
	class QuickStartViewModel : INotifyPropertyChanged
	{

		public QuickStartViewModel()
		{
		}

		public bool ShowPageOnStartup
		{
			get
			{
				// No field caches the value; every read goes straight to the preference store.
				return CCWPreferencesDataAccess.ShowQuickStart;
			}
			set
			{
				CCWPreferencesDataAccess.ShowQuickStart = value;
				NotifyPropertyChanged("ShowPageOnStartup");
			}
		}

		//---------------------------------------------------------
		// data binding called by QuickStart.xaml at render time
		//---------------------------------------------------------
		public string LocalXPathTips
		{
			get
			{
				// Listed LCIDs map to their own QuickTips node; any other culture, e.g. 1041,
				// falls back to "//QuickTips[@lcid='1033']".
				int lang = System.Globalization.CultureInfo.CurrentUICulture.LCID;

				switch (lang)
				{
					case 1033:
						return String.Format("//QuickTips[@lcid='{0}']", "1033");
					case 1031:
						return String.Format("//QuickTips[@lcid='{0}']", "1031");
					case 1036:
						return String.Format("//QuickTips[@lcid='{0}']", "1036");
					case 1040:
						return String.Format("//QuickTips[@lcid='{0}']", "1040");
					case 3082:
						return String.Format("//QuickTips[@lcid='{0}']", "3082");
					case 2052:
						return String.Format("//QuickTips[@lcid='{0}']", "2052");
					case 1046:
						return String.Format("//QuickTips[@lcid='{0}']", "1046");
					default:
						return String.Format("//QuickTips[@lcid='{0}']", "1033");
				}
			}
		}

		#region INotifyPropertyChanged Members

		public event PropertyChangedEventHandler PropertyChanged;

		protected void NotifyPropertyChanged(String propertyName)
		{
			if (null != PropertyChanged)
			{
				PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
			}
		}

		#endregion

		/// <summary>
		/// Called from the tool window when it is shown, so a preference changed elsewhere reaches
		/// the binding.
		/// </summary>
		public void Refresh()
		{
			NotifyPropertyChanged("ShowPageOnStartup");
		}

	}
}
