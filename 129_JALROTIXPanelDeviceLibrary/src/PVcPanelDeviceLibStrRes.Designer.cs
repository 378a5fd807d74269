using System.Globalization;
using System.Resources;

namespace JALROTIX.PanelDeviceLibrary
{
    /// <summary>
    /// Strings of the panel device library: property names, categories, descriptions and
    /// messages.
    /// </summary>
    public class PVcPanelDeviceLibStrRes
    {
        private static ResourceManager resourceMan;
        private static CultureInfo resourceCulture;

        public static ResourceManager ResourceManager
        {
            get
            {
                if (resourceMan == null)
                    resourceMan = new ResourceManager("JALROTIX.PanelDeviceLibrary.PVcPanelDeviceLibStrRes", typeof(PVcPanelDeviceLibStrRes).Assembly);
                return resourceMan;
            }
        }

        public static CultureInfo Culture
        {
            get { return resourceCulture; }
            set { resourceCulture = value; }
        }

        public static string Advanced
        {
            get { return ResourceManager.GetString("Advanced", resourceCulture); }
        }

        public static string AppearanceBackgroundColor
        {
            get { return ResourceManager.GetString("AppearanceBackgroundColor", resourceCulture); }
        }

        public static string AppearanceBicolor
        {
            get { return ResourceManager.GetString("AppearanceBicolor", resourceCulture); }
        }

        public static string AppearanceCenterX
        {
            get { return ResourceManager.GetString("AppearanceCenterX", resourceCulture); }
        }

        public static string AppearanceCenterY
        {
            get { return ResourceManager.GetString("AppearanceCenterY", resourceCulture); }
        }

        public static string AppearanceForegroundColor
        {
            get { return ResourceManager.GetString("AppearanceForegroundColor", resourceCulture); }
        }

        public static string AppearanceLength
        {
            get { return ResourceManager.GetString("AppearanceLength", resourceCulture); }
        }

        public static string AppearanceLineColor
        {
            get { return ResourceManager.GetString("AppearanceLineColor", resourceCulture); }
        }

        public static string AppearanceLineStyle
        {
            get { return ResourceManager.GetString("AppearanceLineStyle", resourceCulture); }
        }

        public static string AppearanceLineWidth
        {
            get { return ResourceManager.GetString("AppearanceLineWidth", resourceCulture); }
        }

        public static string AppearanceShadow
        {
            get { return ResourceManager.GetString("AppearanceShadow", resourceCulture); }
        }

        public static string AppearanceThickness
        {
            get { return ResourceManager.GetString("AppearanceThickness", resourceCulture); }
        }

        public static string ApperanceSharpness
        {
            get { return ResourceManager.GetString("ApperanceSharpness", resourceCulture); }
        }

        public static string BackgroundColor
        {
            get { return ResourceManager.GetString("BackgroundColor", resourceCulture); }
        }

        public static string BackgroundFillColor
        {
            get { return ResourceManager.GetString("BackgroundFillColor", resourceCulture); }
        }

        public static string BackgroundFillStyle
        {
            get { return ResourceManager.GetString("BackgroundFillStyle", resourceCulture); }
        }

        public static string CannotAddMoreRowsMessage
        {
            get { return ResourceManager.GetString("CannotAddMoreRowsMessage", resourceCulture); }
        }

        public static string CannotDeleteRowsMessage
        {
            get { return ResourceManager.GetString("CannotDeleteRowsMessage", resourceCulture); }
        }

        public static string CaptionAlignment
        {
            get { return ResourceManager.GetString("CaptionAlignment", resourceCulture); }
        }

        public static string CaptionBlink
        {
            get { return ResourceManager.GetString("CaptionBlink", resourceCulture); }
        }

        public static string CaptionFontBold
        {
            get { return ResourceManager.GetString("CaptionFontBold", resourceCulture); }
        }

        public static string CaptionFontItalic
        {
            get { return ResourceManager.GetString("CaptionFontItalic", resourceCulture); }
        }

        public static string CaptionFontName
        {
            get { return ResourceManager.GetString("CaptionFontName", resourceCulture); }
        }

        public static string CaptionFontSize
        {
            get { return ResourceManager.GetString("CaptionFontSize", resourceCulture); }
        }

        public static string CaptionFontUnderline
        {
            get { return ResourceManager.GetString("CaptionFontUnderline", resourceCulture); }
        }

        public static string CaptionScroll
        {
            get { return ResourceManager.GetString("CaptionScroll", resourceCulture); }
        }

        public static string CaptionText
        {
            get { return ResourceManager.GetString("CaptionText", resourceCulture); }
        }

        public static string CaptionTextColor
        {
            get { return ResourceManager.GetString("CaptionTextColor", resourceCulture); }
        }

        public static string CaptionWordWrap
        {
            get { return ResourceManager.GetString("CaptionWordWrap", resourceCulture); }
        }

        public static string Collection
        {
            get { return ResourceManager.GetString("Collection", resourceCulture); }
        }

        public static string Confirm
        {
            get { return ResourceManager.GetString("Confirm", resourceCulture); }
        }

        public static string Connections
        {
            get { return ResourceManager.GetString("Connections", resourceCulture); }
        }

        public static string CopyPaste
        {
            get { return ResourceManager.GetString("CopyPaste", resourceCulture); }
        }

        public static string DashedLineWidthMustBe1Message
        {
            get { return ResourceManager.GetString("DashedLineWidthMustBe1Message", resourceCulture); }
        }

        public static string DashedLineWidthMustBeOne
        {
            get { return ResourceManager.GetString("DashedLineWidthMustBeOne", resourceCulture); }
        }

        public static string DecimalPointPositionMustBe2LessThanFieldWidth
        {
            get { return ResourceManager.GetString("DecimalPointPositionMustBe2LessThanFieldWidth", resourceCulture); }
        }

        public static string Delete
        {
            get { return ResourceManager.GetString("Delete", resourceCulture); }
        }

        public static string DeleteCurrentStateMessage
        {
            get { return ResourceManager.GetString("DeleteCurrentStateMessage", resourceCulture); }
        }

        public static string Description
        {
            get { return ResourceManager.GetString("Description", resourceCulture); }
        }

        public static string DeviceMovedOffScreenError
        {
            get { return ResourceManager.GetString("DeviceMovedOffScreenError", resourceCulture); }
        }

        public static string Disabled
        {
            get { return ResourceManager.GetString("Disabled", resourceCulture); }
        }

        public static string Display
        {
            get { return ResourceManager.GetString("Display", resourceCulture); }
        }

        public static string DisplayNumberDecimalPointPositionMustBe2LessThanFieldWidth
        {
            get { return ResourceManager.GetString("DisplayNumberDecimalPointPositionMustBe2LessThanFieldWidth", resourceCulture); }
        }

        public static string DrawingTools
        {
            get { return ResourceManager.GetString("DrawingTools", resourceCulture); }
        }

        public static string Enabled
        {
            get { return ResourceManager.GetString("Enabled", resourceCulture); }
        }

        public static string Entry
        {
            get { return ResourceManager.GetString("Entry", resourceCulture); }
        }

        public static string Error
        {
            get { return ResourceManager.GetString("Error", resourceCulture); }
        }

        public static string FailedCopyPaste
        {
            get { return ResourceManager.GetString("FailedCopyPaste", resourceCulture); }
        }

        public static string FailedCreateDeviceMessage
        {
            get { return ResourceManager.GetString("FailedCreateDeviceMessage", resourceCulture); }
        }

        public static string FailedCreateScreenMessage
        {
            get { return ResourceManager.GetString("FailedCreateScreenMessage", resourceCulture); }
        }

        public static string FailedToSetPropertyMessage
        {
            get { return ResourceManager.GetString("FailedToSetPropertyMessage", resourceCulture); }
        }

        public static string GeneralDeleteStateMessage
        {
            get { return ResourceManager.GetString("GeneralDeleteStateMessage", resourceCulture); }
        }

        public static string Image
        {
            get { return ResourceManager.GetString("Image", resourceCulture); }
        }

        public static string ImageAlignment
        {
            get { return ResourceManager.GetString("ImageAlignment", resourceCulture); }
        }

        public static string ImageBackgroundColor
        {
            get { return ResourceManager.GetString("ImageBackgroundColor", resourceCulture); }
        }

        public static string ImageForegroundColor
        {
            get { return ResourceManager.GetString("ImageForegroundColor", resourceCulture); }
        }

        public static string ImageName
        {
            get { return ResourceManager.GetString("ImageName", resourceCulture); }
        }

        public static string ImageStretchMode
        {
            get { return ResourceManager.GetString("ImageStretchMode", resourceCulture); }
        }

        public static string Informational
        {
            get { return ResourceManager.GetString("Informational", resourceCulture); }
        }

        public static string InvalidMinWholeNumber
        {
            get { return ResourceManager.GetString("InvalidMinWholeNumber", resourceCulture); }
        }

        public static string InvalidNumber
        {
            get { return ResourceManager.GetString("InvalidNumber", resourceCulture); }
        }

        public static string InvalidRealNumberWithPropNameMessage
        {
            get { return ResourceManager.GetString("InvalidRealNumberWithPropNameMessage", resourceCulture); }
        }

        public static string InvalidRealNumberWithoutMinMaxMessage
        {
            get { return ResourceManager.GetString("InvalidRealNumberWithoutMinMaxMessage", resourceCulture); }
        }

        public static string InvalidWholeNumber
        {
            get { return ResourceManager.GetString("InvalidWholeNumber", resourceCulture); }
        }

        public static string InvalidWholeNumberWithPropNameMessage
        {
            get { return ResourceManager.GetString("InvalidWholeNumberWithPropNameMessage", resourceCulture); }
        }

        public static string LinkTarget
        {
            get { return ResourceManager.GetString("LinkTarget", resourceCulture); }
        }

        public static string MOAck
        {
            get { return ResourceManager.GetString("MOAck", resourceCulture); }
        }

        public static string MOAckAll
        {
            get { return ResourceManager.GetString("MOAckAll", resourceCulture); }
        }

        public static string MOAlarmList
        {
            get { return ResourceManager.GetString("MOAlarmList", resourceCulture); }
        }

        public static string MOAlarmMessage
        {
            get { return ResourceManager.GetString("MOAlarmMessage", resourceCulture); }
        }

        public static string MOAlertMessage
        {
            get { return ResourceManager.GetString("MOAlertMessage", resourceCulture); }
        }

        public static string MOAnalogGauge
        {
            get { return ResourceManager.GetString("MOAnalogGauge", resourceCulture); }
        }

        public static string MOArc
        {
            get { return ResourceManager.GetString("MOArc", resourceCulture); }
        }

        public static string MOBarGraph
        {
            get { return ResourceManager.GetString("MOBarGraph", resourceCulture); }
        }

        public static string MOBorder
        {
            get { return ResourceManager.GetString("MOBorder", resourceCulture); }
        }

        public static string MOChangePassword
        {
            get { return ResourceManager.GetString("MOChangePassword", resourceCulture); }
        }

        public static string MOCircularScale
        {
            get { return ResourceManager.GetString("MOCircularScale", resourceCulture); }
        }

        public static string MOClear
        {
            get { return ResourceManager.GetString("MOClear", resourceCulture); }
        }

        public static string MOClearAllAlarms
        {
            get { return ResourceManager.GetString("MOClearAllAlarms", resourceCulture); }
        }

        public static string MOClearAllAlerts
        {
            get { return ResourceManager.GetString("MOClearAllAlerts", resourceCulture); }
        }

        public static string MOClose
        {
            get { return ResourceManager.GetString("MOClose", resourceCulture); }
        }

        public static string MODataSetSelector
        {
            get { return ResourceManager.GetString("MODataSetSelector", resourceCulture); }
        }

        public static string MOEllipse
        {
            get { return ResourceManager.GetString("MOEllipse", resourceCulture); }
        }

        public static string MOEnableSecurity
        {
            get { return ResourceManager.GetString("MOEnableSecurity", resourceCulture); }
        }

        public static string MOFreeForm
        {
            get { return ResourceManager.GetString("MOFreeForm", resourceCulture); }
        }

        public static string MOGotoConfig
        {
            get { return ResourceManager.GetString("MOGotoConfig", resourceCulture); }
        }

        public static string MOGotoScreen
        {
            get { return ResourceManager.GetString("MOGotoScreen", resourceCulture); }
        }

        public static string MOImage
        {
            get { return ResourceManager.GetString("MOImage", resourceCulture); }
        }

        public static string MOKey
        {
            get { return ResourceManager.GetString("MOKey", resourceCulture); }
        }

        public static string MOLatchedPushButton
        {
            get { return ResourceManager.GetString("MOLatchedPushButton", resourceCulture); }
        }

        public static string MOLine
        {
            get { return ResourceManager.GetString("MOLine", resourceCulture); }
        }

        public static string MOLinearScale
        {
            get { return ResourceManager.GetString("MOLinearScale", resourceCulture); }
        }

        public static string MOListIndicator
        {
            get { return ResourceManager.GetString("MOListIndicator", resourceCulture); }
        }

        public static string MOListSelector
        {
            get { return ResourceManager.GetString("MOListSelector", resourceCulture); }
        }

        public static string MOLogin
        {
            get { return ResourceManager.GetString("MOLogin", resourceCulture); }
        }

        public static string MOLogout
        {
            get { return ResourceManager.GetString("MOLogout", resourceCulture); }
        }

        public static string MOMaintainedPushButton
        {
            get { return ResourceManager.GetString("MOMaintainedPushButton", resourceCulture); }
        }

        public static string MOMomentaryPushButton
        {
            get { return ResourceManager.GetString("MOMomentaryPushButton", resourceCulture); }
        }

        public static string MOMultistateIndicator
        {
            get { return ResourceManager.GetString("MOMultistateIndicator", resourceCulture); }
        }

        public static string MOMultistatePushButton
        {
            get { return ResourceManager.GetString("MOMultistatePushButton", resourceCulture); }
        }

        public static string MONextScreen
        {
            get { return ResourceManager.GetString("MONextScreen", resourceCulture); }
        }

        public static string MONumericDisplay
        {
            get { return ResourceManager.GetString("MONumericDisplay", resourceCulture); }
        }

        public static string MONumericEntry
        {
            get { return ResourceManager.GetString("MONumericEntry", resourceCulture); }
        }

        public static string MONumericIncrDecr
        {
            get { return ResourceManager.GetString("MONumericIncrDecr", resourceCulture); }
        }

        public static string MOOK
        {
            get { return ResourceManager.GetString("MOOK", resourceCulture); }
        }

        public static string MOPolygon
        {
            get { return ResourceManager.GetString("MOPolygon", resourceCulture); }
        }

        public static string MOPolyline
        {
            get { return ResourceManager.GetString("MOPolyline", resourceCulture); }
        }

        public static string MOPrevScreen
        {
            get { return ResourceManager.GetString("MOPrevScreen", resourceCulture); }
        }

        public static string MORecipeDownload
        {
            get { return ResourceManager.GetString("MORecipeDownload", resourceCulture); }
        }

        public static string MORecipeRestore
        {
            get { return ResourceManager.GetString("MORecipeRestore", resourceCulture); }
        }

        public static string MORecipeSave
        {
            get { return ResourceManager.GetString("MORecipeSave", resourceCulture); }
        }

        public static string MORecipeSelector
        {
            get { return ResourceManager.GetString("MORecipeSelector", resourceCulture); }
        }

        public static string MORecipeTable
        {
            get { return ResourceManager.GetString("MORecipeTable", resourceCulture); }
        }

        public static string MORecipeUpload
        {
            get { return ResourceManager.GetString("MORecipeUpload", resourceCulture); }
        }

        public static string MORectangle
        {
            get { return ResourceManager.GetString("MORectangle", resourceCulture); }
        }

        public static string MOResetPassword
        {
            get { return ResourceManager.GetString("MOResetPassword", resourceCulture); }
        }

        public static string MORoundedRectangle
        {
            get { return ResourceManager.GetString("MORoundedRectangle", resourceCulture); }
        }

        public static string MOScreenSelector
        {
            get { return ResourceManager.GetString("MOScreenSelector", resourceCulture); }
        }

        public static string MOStringDisplay
        {
            get { return ResourceManager.GetString("MOStringDisplay", resourceCulture); }
        }

        public static string MOStringEntry
        {
            get { return ResourceManager.GetString("MOStringEntry", resourceCulture); }
        }

        public static string MOText
        {
            get { return ResourceManager.GetString("MOText", resourceCulture); }
        }

        public static string MOTrend
        {
            get { return ResourceManager.GetString("MOTrend", resourceCulture); }
        }

        public static string MOWedge
        {
            get { return ResourceManager.GetString("MOWedge", resourceCulture); }
        }

        public static string MaximumAngle
        {
            get { return ResourceManager.GetString("MaximumAngle", resourceCulture); }
        }

        public static string MaximumValue
        {
            get { return ResourceManager.GetString("MaximumValue", resourceCulture); }
        }

        public static string MinimumAngle
        {
            get { return ResourceManager.GetString("MinimumAngle", resourceCulture); }
        }

        public static string MinimumOneStateMessage
        {
            get { return ResourceManager.GetString("MinimumOneStateMessage", resourceCulture); }
        }

        public static string MinimumValue
        {
            get { return ResourceManager.GetString("MinimumValue", resourceCulture); }
        }

        public static string Name
        {
            get { return ResourceManager.GetString("Name", resourceCulture); }
        }

        public static string Navigation
        {
            get { return ResourceManager.GetString("Navigation", resourceCulture); }
        }

        public static string Needle
        {
            get { return ResourceManager.GetString("Needle", resourceCulture); }
        }

        public static string Needles
        {
            get { return ResourceManager.GetString("Needles", resourceCulture); }
        }

        public static string NewTag
        {
            get { return ResourceManager.GetString("NewTag", resourceCulture); }
        }

        public static string NoImage
        {
            get { return ResourceManager.GetString("NoImage", resourceCulture); }
        }

        public static string None
        {
            get { return ResourceManager.GetString("None", resourceCulture); }
        }

        public static string NumericEntryModifyMaxVal
        {
            get { return ResourceManager.GetString("NumericEntryModifyMaxVal", resourceCulture); }
        }

        public static string NumericEntryModifyMinVal
        {
            get { return ResourceManager.GetString("NumericEntryModifyMinVal", resourceCulture); }
        }

        public static string OneRowCouldNotBeDeletedMessage
        {
            get { return ResourceManager.GetString("OneRowCouldNotBeDeletedMessage", resourceCulture); }
        }

        public static string Paste
        {
            get { return ResourceManager.GetString("Paste", resourceCulture); }
        }

        public static string Pegged
        {
            get { return ResourceManager.GetString("Pegged", resourceCulture); }
        }

        public static string Pen
        {
            get { return ResourceManager.GetString("Pen", resourceCulture); }
        }

        public static string Pens
        {
            get { return ResourceManager.GetString("Pens", resourceCulture); }
        }

        public static string ReadTag
        {
            get { return ResourceManager.GetString("ReadTag", resourceCulture); }
        }

        public static string ScaleMajorTicksMarks
        {
            get { return ResourceManager.GetString("ScaleMajorTicksMarks", resourceCulture); }
        }

        public static string ScaleMinorTicksMarks
        {
            get { return ResourceManager.GetString("ScaleMinorTicksMarks", resourceCulture); }
        }

        public static string Screen
        {
            get { return ResourceManager.GetString("Screen", resourceCulture); }
        }

        public static string ScreenNumber
        {
            get { return ResourceManager.GetString("ScreenNumber", resourceCulture); }
        }

        public static string SelectCellBeforePasteMessage
        {
            get { return ResourceManager.GetString("SelectCellBeforePasteMessage", resourceCulture); }
        }

        public static string SetValueError
        {
            get { return ResourceManager.GetString("SetValueError", resourceCulture); }
        }

        public static string ShowScale
        {
            get { return ResourceManager.GetString("ShowScale", resourceCulture); }
        }

        public static string State
        {
            get { return ResourceManager.GetString("State", resourceCulture); }
        }

        public static string Text
        {
            get { return ResourceManager.GetString("Text", resourceCulture); }
        }

        public static string TextLengthExceedAndTruncate
        {
            get { return ResourceManager.GetString("TextLengthExceedAndTruncate", resourceCulture); }
        }

        public static string TextTruncateDueMaxLength
        {
            get { return ResourceManager.GetString("TextTruncateDueMaxLength", resourceCulture); }
        }

        public static string TrendSampleIntervalMustBeLessThanTimespan
        {
            get { return ResourceManager.GetString("TrendSampleIntervalMustBeLessThanTimespan", resourceCulture); }
        }

        public static string TrendSetValueError
        {
            get { return ResourceManager.GetString("TrendSetValueError", resourceCulture); }
        }

        public static string TrendTimespanMustBeGreaterThanSampleInterval
        {
            get { return ResourceManager.GetString("TrendTimespanMustBeGreaterThanSampleInterval", resourceCulture); }
        }

        public static string Unassigned
        {
            get { return ResourceManager.GetString("Unassigned", resourceCulture); }
        }

        public static string ValidationWarning
        {
            get { return ResourceManager.GetString("ValidationWarning", resourceCulture); }
        }

        public static string Value
        {
            get { return ResourceManager.GetString("Value", resourceCulture); }
        }

        public static string Warning
        {
            get { return ResourceManager.GetString("Warning", resourceCulture); }
        }
    }
}
