/*
 * Edits the design-time default screen settings: font name, size, style and colour, alignment, and
 * screen background colour. The constructor looks up the shell services, fills the font and
 * alignment lists and creates the view model. InitializeEditor must run afterwards to copy the
 * stored settings into the view model, make it the data context and paint the two colour swatches.
 * The colour button handlers send a picked colour straight to the settings service, and when that
 * fails UpdateDesignTimeUI repaints the controls from the view model. The mouse handlers show each
 * colour button only while the pointer is over its swatch.
 */
using System;

namespace JALROTIX.PVcSettingsPackage
{
    using System.Collections.Generic;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Documents;
    using System.Windows.Input;
    using System.Windows.Media;


    using PVcCommonLibrary.Designtime;
    using JALROTIX.CommonLibrary.Runtime.SettingsManager;
    using JALROTIX.PVcBridgePackage.Interfaces;
    using JALROTIX.PVcSettingsPackage.VM;
    using JALROTIX.PVcGlobalDataService.Interfaces;

    using Microsoft.VisualStudio.Shell;
    using Microsoft.VisualStudio.Shell.Interop;

    /// <summary>
    /// Interaction logic for ScreenSettingsEditorWPF.xaml
    /// </summary>
    public partial class ScreenSettingsEditorWPF : System.Windows.Controls.UserControl
    {
        #region Paramteres

        /// <summary>
        /// Found through the shell in the constructor and may be null, in which case stored
        /// settings are not read and picked colours are not saved.
        /// </summary>
        private JALROTIX.PVcBridgePackage.Interfaces.IPVcSettingsManager m_Service = null;

        /// <summary>
        /// Raised only while UpdateDesignTimeUI pushes values into the controls; the colour
        /// handlers save nothing while it is set.
        /// </summary>
        bool m_Initializing = false;

        /// <summary>
        /// Local copy of the stored settings, filled by GetDesigntimeProperties and updated after
        /// each colour the service accepts.
        /// </summary>
        private DesigntimeSettings m_DesigntimeSettings;

        private VMDesignTimeSettingsService vm_DesignTimeSettings;

        #endregion

        public ScreenSettingsEditorWPF()
        {
            InitializeComponent();

            // The bridge services object is cast to the settings manager interface; the as cast
            // gives null if it does not implement it.
            m_Service = Package.GetGlobalService(typeof(SPVcBridgeServices)) as JALROTIX.PVcBridgePackage.Interfaces.IPVcSettingsManager;

            vm_DesignTimeSettings = new VMDesignTimeSettingsService();
            m_DesigntimeSettings = new DesigntimeSettings();

            IPVcGlobalDataService pvcGlobalDataService = Package.GetGlobalService(typeof(SPVcGlobalDataService)) as IPVcGlobalDataService;
            List<string> fonts;
            pvcGlobalDataService.GetFontList(out fonts);
            // The font list comes from the global data service and is the set of names the font
            // combo box can select.
            m_DefaultFontNameList.ItemsSource = fonts;

            // Enum.GetValues supplies every alignment member, so the list shows each value of the
            // enumeration.
            m_DefaultAlignmentList.ItemsSource = Enum.GetValues(typeof(PVcCommonLibrary.Designtime.Enumerations.EnumAlignment));
        }

        public void InitializeEditor()
        {
            if (m_Service != null)
            {
                // Passed by ref, so the service may fill or replace the settings object before its
                // values are copied below.
                m_Service.GetDesigntimeProperties(ref m_DesigntimeSettings);
            }

            vm_DesignTimeSettings.m_Service = m_Service;
            vm_DesignTimeSettings.DefaultAlignment = m_DesigntimeSettings.DefaultAlignment;
            vm_DesignTimeSettings.DefaultFontBold = m_DesigntimeSettings.DefaultFontBold;
            vm_DesignTimeSettings.DefaultFontColor = m_DesigntimeSettings.DefaultFontColor;
            vm_DesignTimeSettings.DefaultFontItalic = m_DesigntimeSettings.DefaultFontItalic;
            vm_DesignTimeSettings.DefaultFontName = m_DesigntimeSettings.DefaultFontName;
            vm_DesignTimeSettings.DefaultFontSize = m_DesigntimeSettings.DefaultFontSize;
            vm_DesignTimeSettings.DefaultFontUnderline = m_DesigntimeSettings.DefaultFontUnderline;
            vm_DesignTimeSettings.DefaultScreenBackgroundColor = m_DesigntimeSettings.DefaultScreenBackgroundColor;

            // The view model becomes the data context only after it holds the loaded values.
            this.DataContext = vm_DesignTimeSettings;

            #region BgColor Display
            // The swatch is painted directly. TranslateColor turns the stored uint into a
            // System.Drawing.Color, whose A, R, G and B channels are copied into a WPF brush. Any
            // failure is swallowed and leaves the swatch as it was.
            try
            {
                System.Drawing.Color bgcolor = ColorPalette.TranslateColor(this.vm_DesignTimeSettings.DefaultScreenBackgroundColor);
                m_BackgroudColorTB.Background = new SolidColorBrush(Color.FromArgb(bgcolor.A, bgcolor.R, bgcolor.G, bgcolor.B));
            }
            catch (Exception) { }
            #endregion

            #region Font Color Display
            try
            {
                System.Drawing.Color fncolor = ColorPalette.TranslateColor(vm_DesignTimeSettings.DefaultFontColor);
                m_FontColorTB.Background = new SolidColorBrush(Color.FromArgb(fncolor.A, fncolor.R, fncolor.G, fncolor.B));
            }
            catch (Exception) { }
            #endregion
        }

        #region Event handlers

        /// <summary>
        /// Restores the controls from the view model. Each step has its own try block, so one bad
        /// value does not stop the rest.
        /// </summary>
        private void UpdateDesignTimeUI()
        {
            m_Initializing = true;
            try
            {
                // The numeric control takes a decimal, so the font size is cast before it is
                // assigned.
                m_DefaultFontSizeValue.Value = (decimal)this.vm_DesignTimeSettings.DefaultFontSize;
            }
            catch (Exception) { }
            try
            {
                m_DefaultFontNameList.SelectedItem = vm_DesignTimeSettings.DefaultFontName;
            }
            catch (Exception) { }
            try
            {
                m_DefaultAlignmentList.SelectedItem = vm_DesignTimeSettings.DefaultAlignment;
            }
            catch (Exception) { }

            #region BgColor Display
            try
            {
                System.Drawing.Color bgcolor = ColorPalette.TranslateColor(vm_DesignTimeSettings.DefaultScreenBackgroundColor);
                m_BackgroudColorTB.Background = new SolidColorBrush(Color.FromArgb(bgcolor.A, bgcolor.R, bgcolor.G, bgcolor.B));
            }
            catch (Exception) { }
            #endregion

            #region Font Color Display
            try
            {
                System.Drawing.Color fncolor = ColorPalette.TranslateColor(vm_DesignTimeSettings.DefaultFontColor);
                m_FontColorTB.Background = new SolidColorBrush(Color.FromArgb(fncolor.A, fncolor.R, fncolor.G, fncolor.B));
            }
            catch (Exception) { }
            #endregion

            // Every step above catches its own exceptions, so the flag is always lowered here.
            m_Initializing = false;
        }

        /// <summary>
        /// Opens the picker preset to blue. On OK it paints the swatch, hides the button, converts
        /// the colour to its uint form and asks the service to store it. The local copy changes
        /// only when the service accepts the value. Otherwise UpdateDesignTimeUI repaints from the
        /// view model, which still holds the old colour, so the swatch returns to it.
        /// </summary>
        private void m_BackgroundColorBtn_Click(object sender, RoutedEventArgs e)
        {
            ColorPickerDialog colorPicker = new ColorPickerDialog(System.Drawing.Color.Blue);

            if (colorPicker.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                System.Drawing.Color col = colorPicker.SelectedValue;
                m_BackgroudColorTB.Background = new SolidColorBrush(Color.FromArgb(col.A, col.R, col.G, col.B));
                m_BackgroundColorBtn.Visibility = Visibility.Hidden;

                // While the flag is raised the swatch still changes, but nothing is converted or
                // saved.
                if (m_Initializing == true)
                    return;

                uint backgroundcolor = ColorPalette.TranslateColor(col);

                if (m_Service != null && m_Service.SetDesigntimeProperty("DefaultScreenBackgroundColor", backgroundcolor))
                    m_DesigntimeSettings.DefaultScreenBackgroundColor = backgroundcolor;
                else
                    UpdateDesignTimeUI();
            }
        }

        /// <summary>
        /// The button becomes visible when the pointer enters the swatch and is hidden again when
        /// it leaves.
        /// </summary>
        private void m_BackgroudColorTB_MouseEnter(object sender, System.Windows.Input.MouseEventArgs e)
        {
            m_BackgroundColorBtn.Visibility = Visibility.Visible;
        }

        private void m_BackgroudColorTB_MouseLeave(object sender, System.Windows.Input.MouseEventArgs e)
        {
            m_BackgroundColorBtn.Visibility = Visibility.Hidden;
        }

        /// <summary>
        /// Same flow as the background handler, applied to the DefaultFontColor setting and the
        /// font colour swatch.
        /// </summary>
        private void m_FontColorBtn_Click(object sender, RoutedEventArgs e)
        {
            ColorPickerDialog colorPicker = new ColorPickerDialog(System.Drawing.Color.Blue);

            if (colorPicker.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                System.Drawing.Color col = colorPicker.SelectedValue;
                m_FontColorTB.Background = new SolidColorBrush(Color.FromArgb(col.A, col.R, col.G, col.B));
                m_FontColorBtn.Visibility = Visibility.Hidden;

                if (m_Initializing == true)
                    return;

                uint fontcolor = ColorPalette.TranslateColor(col);
                if (m_Service != null && m_Service.SetDesigntimeProperty("DefaultFontColor", fontcolor))
                    m_DesigntimeSettings.DefaultFontColor = fontcolor;
                else
                    UpdateDesignTimeUI();
            }
        }

        private void m_FontColorTB_MouseEnter(object sender, System.Windows.Input.MouseEventArgs e)
        {
            m_FontColorBtn.Visibility = Visibility.Visible;
        }

        private void m_FontColorTB_MouseLeave(object sender, System.Windows.Input.MouseEventArgs e)
        {
            m_FontColorBtn.Visibility = Visibility.Hidden;
        }
        #endregion
    }
}
