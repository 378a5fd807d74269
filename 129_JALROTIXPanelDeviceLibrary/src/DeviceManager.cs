using System;
using System.Collections.Generic;
using System.Linq;
using JALROTIX.PanelDeviceLibrary.MetaObjects;

namespace JALROTIX.PanelDeviceLibrary
{
    /// <summary>
    /// Catalogue of the panel devices: for each device its display name, toolbox category and
    /// bitmap, the engine's device class (DeviceName) and type (DeviceType), and the design-time
    /// MetaObject type.
    /// </summary>
    public static class DeviceManager
    {
        /// <summary>
        /// Keys of PanelDeviceInfo. A member without an add call in Build has no entry, and the
        /// lookup by enum returns null for it. The member name is also passed as the engine names,
        /// so renaming a member changes those names.
        /// </summary>
        public enum EnumPanelDeviceType
        {
            MomentaryPushButton,
            MaintainedPushButton,
            LatchedPushButton,
            MultistatePushButton,
            EnableSecurity,
            Key,
            GotoScreen,
            NextScreen,
            PrevScreen,
            Close,
            GotoConfig,
            Login,
            Logout,
            ChangePassword,
            ResetPassword,
            Ack,
            AckAll,
            Clear,
            ClearAllAlarms,
            ClearAllAlerts,
            OK,
            RecipeDownload,
            RecipeUpload,
            RecipeSave,
            RecipeRestore,
            NumericDisplay,
            NumericEntry,
            NumericIncrDecr,
            StringDisplay,
            StringEntry,
            MultistateIndicator,
            ListIndicator,
            ListSelector,
            ScreenSelector,
            DataSetSelector,
            RecipeSelector,
            RecipeTable,
            AlarmList,
            AlarmMessage,
            AlertMessage,
            BarGraph,
            AnalogGauge,
            LinearScale,
            CircularScale,
            Trend,
            Text,
            Image,
            Border,
            Rectangle,
            RoundedRectangle,
            Ellipse,
            Arc,
            Wedge,
            MOPolygon,
            MOStraightLineFilled,
            MOPolyLineFilled,
            MOFreeHandDrawingFilled,
        }

        /// <summary>
        /// Every device is registered with this same bitmap resource name.
        /// </summary>
        private const string BitmapName = "JALROTIX.PanelDeviceLibrary.Resources.Device.png";

        /// <summary>
        /// Filled once, when the class is first used.
        /// </summary>
        public static Dictionary<EnumPanelDeviceType, JALROTIX.PanelDeviceLibrary.PanelDeviceInfo> PanelDeviceInfo = Build();

        private static Dictionary<EnumPanelDeviceType, JALROTIX.PanelDeviceLibrary.PanelDeviceInfo> Build()
        {
            var list = new Dictionary<EnumPanelDeviceType, JALROTIX.PanelDeviceLibrary.PanelDeviceInfo>();
            // The display name comes from the resource named after the MetaObject type, falling
            // back to the enum name. The enum name is passed unchanged and also with an "Mv"
            // prefix. For example, NumericEntry passes "NumericEntry" and "MvNumericEntry" and
            // looks up the resource "MONumericEntry".
            Action<EnumPanelDeviceType, string, Type> add = (e, category, type) =>
            {
                string name = e.ToString();
                // Without a culture argument the current UI culture is used. A missing resource
                // gives null, which triggers the fallback.
                string display = PVcPanelDeviceLibStrRes.ResourceManager.GetString(type.Name) ?? name;
                // Dictionary.Add throws on a repeated key, so each enum value may be added only
                // once.
                list.Add(e, new JALROTIX.PanelDeviceLibrary.PanelDeviceInfo(display, category, e, BitmapName, name, "Mv" + name, type));
            };
            add(EnumPanelDeviceType.MomentaryPushButton, "Push Buttons", typeof(MOMomentaryPushButton));
            add(EnumPanelDeviceType.MaintainedPushButton, "Push Buttons", typeof(MOMaintainedPushButton));
            add(EnumPanelDeviceType.LatchedPushButton, "Push Buttons", typeof(MOLatchedPushButton));
            add(EnumPanelDeviceType.MultistatePushButton, "Push Buttons", typeof(MOMultistatePushButton));
            add(EnumPanelDeviceType.EnableSecurity, "Security", typeof(MOEnableSecurity));
            add(EnumPanelDeviceType.Key, "Keys", typeof(MOKey));
            add(EnumPanelDeviceType.GotoScreen, "Navigation", typeof(MOGotoScreen));
            add(EnumPanelDeviceType.NextScreen, "Navigation", typeof(MONextScreen));
            add(EnumPanelDeviceType.PrevScreen, "Navigation", typeof(MOPrevScreen));
            add(EnumPanelDeviceType.Close, "Navigation", typeof(MOClose));
            add(EnumPanelDeviceType.GotoConfig, "Navigation", typeof(MOGotoConfig));
            add(EnumPanelDeviceType.Login, "Security", typeof(MOLogin));
            add(EnumPanelDeviceType.Logout, "Security", typeof(MOLogout));
            add(EnumPanelDeviceType.ChangePassword, "Security", typeof(MOChangePassword));
            add(EnumPanelDeviceType.ResetPassword, "Security", typeof(MOResetPassword));
            add(EnumPanelDeviceType.Ack, "Alarms", typeof(MOAck));
            add(EnumPanelDeviceType.AckAll, "Alarms", typeof(MOAckAll));
            add(EnumPanelDeviceType.Clear, "Alarms", typeof(MOClear));
            add(EnumPanelDeviceType.ClearAllAlarms, "Alarms", typeof(MOClearAllAlarms));
            add(EnumPanelDeviceType.ClearAllAlerts, "Alarms", typeof(MOClearAllAlerts));
            add(EnumPanelDeviceType.OK, "Keys", typeof(MOOK));
            add(EnumPanelDeviceType.RecipeDownload, "Recipes", typeof(MORecipeDownload));
            add(EnumPanelDeviceType.RecipeUpload, "Recipes", typeof(MORecipeUpload));
            add(EnumPanelDeviceType.RecipeSave, "Recipes", typeof(MORecipeSave));
            add(EnumPanelDeviceType.RecipeRestore, "Recipes", typeof(MORecipeRestore));
            add(EnumPanelDeviceType.NumericDisplay, "Numeric and String", typeof(MONumericDisplay));
            add(EnumPanelDeviceType.NumericEntry, "Numeric and String", typeof(MONumericEntry));
            add(EnumPanelDeviceType.NumericIncrDecr, "Numeric and String", typeof(MONumericIncrDecr));
            add(EnumPanelDeviceType.StringDisplay, "Numeric and String", typeof(MOStringDisplay));
            add(EnumPanelDeviceType.StringEntry, "Numeric and String", typeof(MOStringEntry));
            add(EnumPanelDeviceType.MultistateIndicator, "Indicators", typeof(MOMultistateIndicator));
            add(EnumPanelDeviceType.ListIndicator, "Indicators", typeof(MOListIndicator));
            add(EnumPanelDeviceType.ListSelector, "Selectors", typeof(MOListSelector));
            add(EnumPanelDeviceType.ScreenSelector, "Selectors", typeof(MOScreenSelector));
            add(EnumPanelDeviceType.DataSetSelector, "Recipes", typeof(MODataSetSelector));
            add(EnumPanelDeviceType.RecipeSelector, "Recipes", typeof(MORecipeSelector));
            add(EnumPanelDeviceType.RecipeTable, "Recipes", typeof(MORecipeTable));
            add(EnumPanelDeviceType.AlarmList, "Alarms", typeof(MOAlarmList));
            add(EnumPanelDeviceType.AlarmMessage, "Alarms", typeof(MOAlarmMessage));
            add(EnumPanelDeviceType.AlertMessage, "Alarms", typeof(MOAlertMessage));
            add(EnumPanelDeviceType.BarGraph, "Gauges and Graphs", typeof(MOBarGraph));
            add(EnumPanelDeviceType.AnalogGauge, "Gauges and Graphs", typeof(MOAnalogGauge));
            add(EnumPanelDeviceType.LinearScale, "Gauges and Graphs", typeof(MOLinearScale));
            add(EnumPanelDeviceType.CircularScale, "Gauges and Graphs", typeof(MOCircularScale));
            add(EnumPanelDeviceType.Trend, "Trending", typeof(MOTrend));
            add(EnumPanelDeviceType.Text, "Drawing", typeof(MOText));
            add(EnumPanelDeviceType.Image, "Drawing", typeof(MOImage));
            add(EnumPanelDeviceType.Border, "Drawing", typeof(MOBorder));
            add(EnumPanelDeviceType.Rectangle, "Drawing", typeof(MORectangle));
            add(EnumPanelDeviceType.RoundedRectangle, "Drawing", typeof(MORoundedRectangle));
            add(EnumPanelDeviceType.Ellipse, "Drawing", typeof(MOEllipse));
            add(EnumPanelDeviceType.Arc, "Drawing", typeof(MOArc));
            add(EnumPanelDeviceType.Wedge, "Drawing", typeof(MOWedge));
            // For these four the enum name differs from the type name. MOStraightLineFilled, for
            // example, looks up its display name under "MOLine" but passes "MOStraightLineFilled"
            // and "MvMOStraightLineFilled".
            add(EnumPanelDeviceType.MOPolygon, "Drawing", typeof(MOPolygon));
            add(EnumPanelDeviceType.MOStraightLineFilled, "Drawing", typeof(MOLine));
            add(EnumPanelDeviceType.MOPolyLineFilled, "Drawing", typeof(MOPolyline));
            add(EnumPanelDeviceType.MOFreeHandDrawingFilled, "Drawing", typeof(MOFreeForm));
            // The constructor does not take this flag, so it is set after all adds. Only these
            // four devices have it.
            foreach (var e in new[] { EnumPanelDeviceType.MOPolygon, EnumPanelDeviceType.MOStraightLineFilled, EnumPanelDeviceType.MOPolyLineFilled, EnumPanelDeviceType.MOFreeHandDrawingFilled })
                list[e].MultiPointDevice = true;
            return list;
        }

        public static JALROTIX.PanelDeviceLibrary.PanelDeviceInfo FindPanelDeviceInfoByDeviceEnum(EnumPanelDeviceType deviceEnum)
        {
            JALROTIX.PanelDeviceLibrary.PanelDeviceInfo info;
            // Null for a value with no entry, such as an integer cast to the enum.
            return PanelDeviceInfo.TryGetValue(deviceEnum, out info) ? info : null;
        }

        public static JALROTIX.PanelDeviceLibrary.PanelDeviceInfo FindPanelDeviceInfoByDeviceType(string deviceType)
        {
            // Linear search over all entries. Each DeviceType is "Mv" plus a distinct enum name,
            // so at most one entry matches; null when none does.
            return PanelDeviceInfo.Values.FirstOrDefault(x => x.DeviceType == deviceType);
        }

        public static JALROTIX.PanelDeviceLibrary.PanelDeviceInfo FindPanelDeviceInfoByDesignTimeType(Type designTimeType)
        {
            // Linear search over all entries. Each MetaObject type is added once, so the match is
            // unique; null when the type is not registered.
            return PanelDeviceInfo.Values.FirstOrDefault(x => x.DesignTimeType == designTimeType);
        }
    }
}
