/*
 * Declares read-only views of a drive control bar: the bar's device, series and language, flags
 * for which sections it holds, its buttons with their command masks, and its status records with
 * their texts. Each button and status record links back to the bar that holds it.
 */
using System;
using System.Collections.Generic;
using BRIROTO.DataModel;

namespace BRIROTO.StdDrive
{
    public interface IStdDrvControlBarInfo
    {
        RaStdDriveId DeviceId { get; }
        Byte SeriesNumber { get; }
        StdDrvLanguage LanguageCode { get; }
        Boolean ButtonsIncluded { get; }
        Boolean StatusIncluded { get; }
        Boolean FeedbackIncluded { get; }
        Boolean RefSliderIncluded { get; }
        Boolean ProdSpecStatusIncluded { get; }
        Boolean ProdSpecStatusColorsIncluded { get; }
        Boolean DirectionIndicatorIncluded { get; }
        Boolean ControlBarPresent { get; }
        IList<IStdDrvControlBarButtonInfo> Buttons { get; }
        IList<IStdDrvControlBarStatusInfo> StatusInfo { get; }
    }

    public interface IStdDrvControlBarStatusInfo
    {
        IStdDrvControlBarInfo ControlBarInfo { get; }
        /// <summary>
        /// The bits of the logic status word this record reads; StatusTexts holds the texts for the
        /// states of those bits.
        /// </summary>
        UInt16 LogicStatusMask { get; }
        IList<String> StatusTexts { get; }
    }

    public interface IStdDrvControlBarButtonInfo
    {
        IStdDrvControlBarInfo ControlBarInfo { get; }

        /// <summary>
        /// The standard drive button type.
        /// </summary>
        StdDrvControlBarButtonType ButtonType { get; }

        String ButtonText { get; }
        String ToolTipText { get; }
        System.Drawing.Image ButtonImage { get; }
        /// <summary>
        /// The button's status mask, command mask and the three command words are raw 16-bit
        /// values, read as they stand.
        /// </summary>
        UInt16 LogicStatusMask { get; }
        UInt16 LogicCommandMask { get; }
        UInt16 PressedFalseCommand { get; }
        UInt16 PressedTrueCommand { get; }
        UInt16 ReleasedCommand { get; }
    }
}
