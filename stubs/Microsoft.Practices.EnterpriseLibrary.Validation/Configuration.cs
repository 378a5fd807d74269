// Stand-in for the Enterprise Library configuration of validators (namespaces Microsoft.Practices.EnterpriseLibrary
// .Common.Configuration and .Validation.Configuration), which no package registry serves: the "validation" section
// of the program's configuration file names, for each type and rule set, the validators to run:
//   <section name="validation" type="Microsoft.Practices.EnterpriseLibrary.Validation.Configuration.ValidationSettings, Microsoft.Practices.EnterpriseLibrary.Validation" />
//   <validation>
//     <type name="Ns.Target" assemblyName="Asm" defaultRuleset="Default">
//       <ruleset name="Default"><validator type="Ns.TargetValidator, Asm" name="Target" /></ruleset>
//     </type>
//   </validation>
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Configuration;
using System.Reflection;
using System.Xml;
using Microsoft.Practices.EnterpriseLibrary.Common.Configuration;

namespace Microsoft.Practices.EnterpriseLibrary.Common.Configuration
{
    /// <summary>Names the configuration data class that builds the class it marks.</summary>
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Interface)]
    public sealed class ConfigurationElementTypeAttribute : Attribute
    {
        public ConfigurationElementTypeAttribute(Type configurationType)
        {
            ConfigurationType = configurationType;
        }

        public Type ConfigurationType { get; private set; }
    }
}

namespace Microsoft.Practices.EnterpriseLibrary.Validation.Configuration
{
    /// <summary>A custom validator's configuration: built through its constructor taking the element's other attributes.</summary>
    public class CustomValidatorData
    {
        public CustomValidatorData(string name, Type type)
        {
            Name = name;
            Type = type;
            Attributes = new NameValueCollection();
        }

        public string Name { get; set; }

        public Type Type { get; set; }

        public NameValueCollection Attributes { get; private set; }

        public Validator CreateValidator()
        {
            return (Validator)Activator.CreateInstance(Type, Attributes);
        }
    }

    /// <summary>The "validation" section: the validators of each type, by rule set.</summary>
    public class ValidationSettings : IConfigurationSectionHandler
    {
        public const string SectionName = "validation";

        private static readonly ValidationSettings Empty = new ValidationSettings();

        private readonly List<XmlElement> types = new List<XmlElement>();

        /// <summary>The section of the program's configuration file, or no validators when it has none.</summary>
        internal static ValidationSettings Current
        {
            get { return ConfigurationManager.GetSection(SectionName) as ValidationSettings ?? Empty; }
        }

        public object Create(object parent, object configContext, XmlNode section)
        {
            ValidationSettings settings = new ValidationSettings();
            foreach (XmlNode node in section.ChildNodes)
            {
                XmlElement type = node as XmlElement;
                if (type != null && type.Name == "type")
                {
                    settings.types.Add(type);
                }
            }

            return settings;
        }

        /// <summary>Builds the validators configured for the type in the rule set (the type's default rule set when empty).</summary>
        internal IEnumerable<Validator> CreateValidators(Type targetType, string ruleset)
        {
            foreach (XmlElement type in types)
            {
                string assemblyName = type.GetAttribute("assemblyName");
                if (type.GetAttribute("name") != targetType.FullName
                    || (assemblyName.Length > 0 && new AssemblyName(assemblyName).Name != targetType.Assembly.GetName().Name))
                {
                    continue;
                }

                string rulesetName = string.IsNullOrEmpty(ruleset) ? type.GetAttribute("defaultRuleset") : ruleset;
                foreach (XmlNode rulesetNode in type.ChildNodes)
                {
                    XmlElement rulesetElement = rulesetNode as XmlElement;
                    if (rulesetElement == null || rulesetElement.Name != "ruleset" || rulesetElement.GetAttribute("name") != rulesetName)
                    {
                        continue;
                    }

                    foreach (XmlNode validatorNode in rulesetElement.ChildNodes)
                    {
                        XmlElement validatorElement = validatorNode as XmlElement;
                        if (validatorElement != null && validatorElement.Name == "validator")
                        {
                            yield return CreateValidator(validatorElement);
                        }
                    }
                }
            }
        }

        private static Validator CreateValidator(XmlElement element)
        {
            Type validatorType = Type.GetType(element.GetAttribute("type"), true);
            ConfigurationElementTypeAttribute elementType =
                (ConfigurationElementTypeAttribute)Attribute.GetCustomAttribute(validatorType, typeof(ConfigurationElementTypeAttribute));
            if (elementType == null || elementType.ConfigurationType != typeof(CustomValidatorData))
            {
                throw new ConfigurationErrorsException(string.Format("The validator {0} is not a custom validator.", validatorType.FullName), element);
            }

            CustomValidatorData data = new CustomValidatorData(element.GetAttribute("name"), validatorType);
            foreach (XmlAttribute attribute in element.Attributes)
            {
                if (attribute.Name != "type" && attribute.Name != "name")
                {
                    data.Attributes.Add(attribute.Name, attribute.Value);
                }
            }

            return data.CreateValidator();
        }
    }
}
