using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Xml.Serialization;
using SELDALOR.CCWShellUtilities;
using ZalveLia.Acf.Control;

namespace TorvaZa.ConnectedComponentsWorkbench.DeviceConfigurationPresenterInterface
{
    /// <summary>The workbench commands that the pages run: save the project and build it.</summary>
    public static class DTECommandsUtility
    {
        public static void ExecuteSave()
        {
            CCWShellUtilities.Instance.ExecuteSave();
        }

        public static void ExecuteBuild()
        {
            CCWShellUtilities.Instance.ExecuteBuild();
        }
    }

    /// <summary>The columns of the variable windows that the user has chosen to show.</summary>
    public static class ConfigPresenterUtilities
    {
        /// <summary>Key of the choice among the values shared through CCWBridgeManager (a bool[2]); both shown when unset.</summary>
        public const string ColumnVisibilityKey = "VariableColumnVisibility";

        public static void GetColumnVisibility(out bool first, out bool second)
        {
            bool[] visible = TorvaZa.ConnectedComponentsWorkbench.CCWSingletons.CCWBridgeManager.Instance.GetValue(ColumnVisibilityKey) as bool[];
            first = visible == null || visible[0];
            second = visible == null || visible[1];
        }
    }

    /// <summary>What the controller does when a configured module is missing.</summary>
    public enum ModuleMissingBehavior
    {
        Fault,
        DoNotFault,
        NotApplicable,
    }

    /// <summary>The expansion page's name for <see cref="ModuleMissingBehavior"/>.</summary>
    public enum ModuleMissingBehaviorValue
    {
        Fault = ModuleMissingBehavior.Fault,
        DoNotFault = ModuleMissingBehavior.DoNotFault,
        NotApplicable = ModuleMissingBehavior.NotApplicable,
    }

    /// <summary>Data sets of the datalog and recipe pages saved to and read from an XML file.</summary>
    public static class ImportExportHelper
    {
        public static void SaveToXml<T>(IEnumerable<T> dataSets, string fileName, string elementName)
        {
            XmlSerializer serializer = new XmlSerializer(typeof(List<T>), new XmlRootAttribute(elementName));
            using (var stream = File.Create(fileName))
            {
                serializer.Serialize(stream, dataSets.ToList());
            }
        }

        /// <summary>Adds the data sets of the file to the list.</summary>
        public static void ImportDatalogRecipeDataSet<T>(ICollection<T> dataSets, string fileName, string elementName)
        {
            XmlSerializer serializer = new XmlSerializer(typeof(List<T>), new XmlRootAttribute(elementName));
            using (var stream = File.OpenRead(fileName))
            {
                foreach (T set in (List<T>)serializer.Deserialize(stream))
                {
                    dataSets.Add(set);
                }
            }
        }
    }

    /// <summary>Variables of the resource by name, down to a member of a structure (a.b).</summary>
    public static class VariableUtility
    {
        public static IAcfVariable GetMemberLevelAcfVariable(IAcfResource resource, string name)
        {
            return CCWShellUtilities.Instance.GetAnyAcfVariable(resource, name);
        }
    }

    /// <summary>The project revision that a target (controller model) name ends with, e.g. "...V12" gives 12.</summary>
    public static class Micro800FirmwareUtility
    {
        public static int GetProjectRevisionFromTargetName(string targetName)
        {
            string digits = new string(targetName.Reverse().TakeWhile(char.IsDigit).Reverse().ToArray());
            int revision;
            return int.TryParse(digits, out revision) ? revision : 0;
        }
    }

    /// <summary>The controller's hardware series, from its boot code revision: series A below revision 2, B from 2, ...</summary>
    public static class ControllerSeries
    {
        // The rule above is chosen here: no file gives it, and the assigned name does not change it.
        public static string GetSeriesByAssignedNameBootRevision(string assignedName, double bootRevision)
        {
            int index = Math.Max(0, (int)Math.Floor(bootRevision) - 1);
            return ((char)('A' + Math.Min(index, 25))).ToString();
        }
    }

    /// <summary>The features of the device tree that a controller does not support.</summary>
    public class FeatureStrategyManager
    {
        private static readonly FeatureStrategyManager instance = new FeatureStrategyManager();

        public static FeatureStrategyManager Instance
        {
            get { return instance; }
        }

        /// <summary>No file lists a feature that a controller lacks: every feature of the tree counts as supported.</summary>
        public bool IsFeatureFoundUnsupported(string feature, string uniqueKey)
        {
            return false;
        }
    }
}

namespace TorvaZa.ConnectedComponentsWorkbench.DeviceConfigurationPresenterInterface.Helpers
{
    /// <summary>Results of a memory module (backup, restore) request.</summary>
    public static class MemoryModuleConstants
    {
        public enum ErrorCode
        {
            AD_NO_ERROR,
            AD_NO_SERVICE,
            AD_TRANSACTION_IN_PROGRESS,
        }
    }

    /// <summary>State of a controller operation request.</summary>
    public enum COIStatus
    {
        Ok,
        InProgress,
    }
}

namespace TorvaZa.ConnectedComponentsWorkbench.DeviceConfigurationPresenterInterface.SDCard
{
    /// <summary>The localized text of an enum value (its LocalizableDescription), or its name.</summary>
    public static class EnumExtender
    {
        public static string GetLocalizedDescription(Enum value)
        {
            var field = value.GetType().GetField(value.ToString());
            var description = field == null ? null : field.GetCustomAttributes(typeof(DescriptionAttribute), false).OfType<DescriptionAttribute>().FirstOrDefault();
            return description != null ? description.Description : value.ToString();
        }
    }
}

namespace TorvaZa.ConnectedComponentsWorkbench.DeviceConfigurationPresenterInterface
{
    using System.Linq;
    using SELDALOR.IOFramework;

    /// <summary>The expansion pages' slot check, which names no module revision: any revision (0).</summary>
    public static class IOModuleManagerExtensions
    {
        public static bool IsSupportedSlot(this IIOModuleManager manager, ushort? upModuleID, ushort vendorID, ushort prodType, ushort prodCode, ushort slot, out string errMsg)
        {
            return manager.IsSupportedSlot(upModuleID, vendorID, prodType, prodCode, 0, slot, out errMsg);
        }

        /// <summary>The catalog's revisions of the plug-in module of the physical and vendor id, from the plug-in modules of every slot.</summary>
        public static System.Collections.Generic.List<IIOModule> GetUPIOModules(this IIOModuleManager manager, ushort physicalID, ushort vendorID)
        {
            // 16 slots are chosen here: the manager keeps no slot count, and no controller has more plug-in slots.
            return System.Linq.Enumerable.Range(0, 16)
                .SelectMany(slot => manager.QueryFrameworkModules(Categories.UPM, slot))
                .Where(m => m.UpModuleID == physicalID && m.VendorID == vendorID)
                .Distinct()
                .ToList();
        }
    }
}
