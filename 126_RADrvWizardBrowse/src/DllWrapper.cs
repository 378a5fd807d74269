/*
 * Declares two COM-visible dispatch interfaces that COM clients use to list and launch wizards.
 * One identifies the device by a port number and the other by a schema instance number. Both are
 * InterfaceIsIDispatch, so callers bind late through IDispatch by each member's fixed DispId, and
 * the Guid and DispIds together form the contract existing clients rely on. Listing methods hand
 * back the chosen assembly, class and description through out strings. The launch methods take the
 * same assembly and class strings as input. HWND variants repeat a method with a leading window
 * handle passed as a 32-bit integer.
 */
using System;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using System.Security;            // Required for attributes that grant permissions
using System.Security.Permissions;

namespace RADrvWizardBrowse
{
    #region IWizardBrowseDriveExplorer COM Interface

    /// <summary>
    /// Explorer-side interface keyed by nPortNumber; clients reach it only through IDispatch, so
    /// its method order does not matter but each DispId must stay unchanged.
    /// </summary>
    [ComVisible(true)]
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    [Guid("60BA0D51-B8AF-11D3-9495-0060B0F8E92E")]

    public interface IWizardBrowseDriveExplorer
    { 
        /// <summary>
        /// The out parameters travel as by-reference arguments in the dispatch call, so a
        /// late-bound caller must supply variables, not literals, for the last four arguments.
        /// </summary>
        [DispId(1)]
        int ListWizards(Int32 nPortNumber, bool bLaunchIfSelected, Int32 nClientLevel, 
                        bool bDeviceIsReadOnly, out string strSelectedAssembly, out string strSelectedClass, 
                        out string strSelectedDescription, out Int32 nWizardReturn);
  
        /// <summary>
        /// Accepts as input the assembly and class strings that ListWizards returns through its out
        /// parameters.
        /// </summary>
        [DispId(2)]
        int LaunchWizard(Int32 nPortNumber, string strSelectedAssembly, string strSelectedClass, 
                         bool bDeviceIsReadOnly, out Int32 nWizardReturn);


        /// <summary>
        /// Returns the list as one string, so a dispatch client needs no array marshaling to
        /// receive it.
        /// </summary>
        [DispId(3)]
        int GetListOfWizards(Int32 nPortNumber, Int32 nClientInstallLevel, bool bDeviceIsReadOnly,
                             out string strEncodedListOfWizards);

        [DispId(4)]
        int LoadWizardDLLs();

        /// <summary>
        /// nLCID is a Windows locale identifier, for example 1033 for English (United States).
        /// </summary>
        [DispId(5)]
        int SetWizardLCID(Int32 nLCID);

        /// <summary>
        /// Same arguments as ListWizards, preceded by a window handle declared as Int32.
        /// </summary>
        [DispId(6)]
        int ListWizardsHWND(Int32 hwnd, Int32 nPortNumber, bool bLaunchIfSelected,  Int32 nClientLevel,
                            bool bDeviceIsReadOnly, out string strSelectedAssembly, out string strSelectedClass, 
                            out string strSelectedDescription, out Int32 nWizardReturn);

        [DispId(7)]
        int LaunchWizardHWND(Int32 hwnd, Int32 nPortNumber, string strSelectedAssembly, string strSelectedClass, 
                             bool bDeviceIsReadOnly, out Int32 nWizardReturn);

    } // interface

    #endregion


    #region IWizardBrowseDriveTools COM Interface

    /// <summary>
    /// Tools-side interface keyed by nSchemaInstanceNumber; its DispIds restart at 1 because each
    /// dispatch interface has its own table. Unlike the explorer's ListWizards, nClientInstallLevel
    /// and bDeviceIsReadOnly come before bLaunchIfSelected here, so positional callers must not
    /// reuse that ordering.
    /// </summary>
    [ComVisible(true)]
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    [Guid("60BA0D4D-B8AF-11D3-9495-0060B0F8E92E")]

    public interface IWizardBrowseDriveTools
    { 
        [DispId(1)]
        int ListWizards(Int32 nSchemaInstanceNumber, Int32 nClientInstallLevel, bool bDeviceIsReadOnly, 
                        bool bLaunchIfSelected, out string strSelectedAssembly, out string strSelectedClass, 
                        out string strSelectedDescription, out Int32 nWizardReturn);
  
        [DispId(2)]
        int LaunchWizard(Int32 nSchemaInstanceNumber, string strSelectedAssembly, string strSelectedClass, 
                         bool bDeviceIsReadOnly, out Int32 nWizardReturn);


        [DispId(3)]
        int GetListOfWizards(Int32 nSchemaInstanceNumber, Int32 nClientInstallLevel, bool bDeviceIsReadOnly, 
                             out string strEncodedListOfWizards);

        [DispId(4)]
        int LoadWizardDLLs();

        /// <summary>
        /// DispIds 5 to 7 repeat the signatures of DispIds 1 to 3 under Lgx names, so a client
        /// selects the family by name or DispId rather than by arguments.
        /// </summary>
        [DispId(5)]
        int LgxListWizards(Int32 nSchemaInstanceNumber, Int32 nClientInstallLevel, bool bDeviceIsReadOnly, 
                        bool bLaunchIfSelected, out string strSelectedAssembly, out string strSelectedClass, 
                        out string strSelectedDescription, out Int32 nWizardReturn);
  
        [DispId(6)]
        int LgxLaunchWizard(Int32 nSchemaInstanceNumber, string strSelectedAssembly, string strSelectedClass, 
                            bool bDeviceIsReadOnly, out Int32 nWizardReturn);

        [DispId(7)]
        int LgxGetListOfWizards(Int32 nSchemaInstanceNumber, Int32 nClientInstallLevel, bool bDeviceIsReadOnly, 
                                out string strEncodedListOfWizards);

        [DispId(8)]
        int SetWizardLCID(Int32 nLCID);

        /// <summary>
        /// Adds nDisplaySchemaInstanceNumber and nClientApp to the ListWizards arguments, making
        /// ten in all; nClientApp sits after nClientInstallLevel and before the two flags.
        /// </summary>
        [DispId(9)]
        int ListWizardsLang(Int32 nSchemaInstanceNumber, Int32 nDisplaySchemaInstanceNumber, Int32 nClientInstallLevel, 
                        Int32 nClientApp, bool bDeviceIsReadOnly, bool bLaunchIfSelected, out string strSelectedAssembly, 
                        out string strSelectedClass, out string strSelectedDescription, out Int32 nWizardReturn);

        [DispId(10)]
        int LaunchWizardLang(Int32 nSchemaInstanceNumber, Int32 nDisplaySchemaInstanceNumber, Int32 nClientApp, 
                            string strSelectedAssembly, string strSelectedClass, 
                            bool bDeviceIsReadOnly, out Int32 nWizardReturn);
 

        /// <summary>
        /// DispIds 11 to 16 mirror 1, 2, 5, 6, 9 and 10 with a leading hwnd; the list, load and
        /// locale methods have no HWND form.
        /// </summary>
        [DispId(11)]
        int ListWizardsHWND(Int32 hwnd, Int32 nSchemaInstanceNumber, Int32 nClientInstallLevel, 
                        bool bDeviceIsReadOnly, bool bLaunchIfSelected, out string strSelectedAssembly, 
                        out string strSelectedClass, out string strSelectedDescription, out Int32 nWizardReturn);
 
        [DispId(12)]
        int LaunchWizardHWND(Int32 hwnd, Int32 nSchemaInstanceNumber, string strSelectedAssembly, string strSelectedClass, 
                             bool bDeviceIsReadOnly, out Int32 nWizardReturn);


        [DispId(13)]
        int LgxListWizardsHWND(Int32 hwnd, Int32 nSchemaInstanceNumber, Int32 nClientInstallLevel, bool bDeviceIsReadOnly, 
                        bool bLaunchIfSelected, out string strSelectedAssembly, out string strSelectedClass, 
                        out string strSelectedDescription, out Int32 nWizardReturn);

        [DispId(14)]
        int LgxLaunchWizardHWND(Int32 hwnd, Int32 nSchemaInstanceNumber, string strSelectedAssembly, string strSelectedClass, 
                                bool bDeviceIsReadOnly, out Int32 nWizardReturn);


        [DispId(15)]
        int ListWizardsLangHWND(Int32 hwnd, Int32 nSchemaInstanceNumber, Int32 nDisplaySchemaInstanceNumber, Int32 nClientInstallLevel, 
                        Int32 nClientApp, bool bDeviceIsReadOnly, bool bLaunchIfSelected, out string strSelectedAssembly, 
                        out string strSelectedClass, out string strSelectedDescription, out Int32 nWizardReturn);


       [DispId(16)]
        int LaunchWizardLangHWND(Int32 hwnd, Int32 nSchemaInstanceNumber, Int32 nDisplaySchemaInstanceNumber, Int32 nClientApp, 
                            string strSelectedAssembly, string strSelectedClass, 
                            bool bDeviceIsReadOnly, out Int32 nWizardReturn);

    } // interface

    #endregion

} // namespace
