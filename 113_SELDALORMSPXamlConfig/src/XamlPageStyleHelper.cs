/*
 * Adjusts a loaded feature page for validation and input masking by walking the logical tree below
 * the page. Each TextBox gets the numeric error tooltip style from a resource dictionary. It also
 * gets a CCWMaskTextBox mask chosen from the type code of the data source its Text binding points
 * at, and a copy of that binding with validation turned on and explicit source updates. Each
 * ComboBox gets a copy of its SelectedItem binding with data-error validation. The default
 * dictionary is loaded once, in the static constructor, from a pack URI.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;

using SELDALOR.MSP.XamlConfig.ViewModel;
using SELDALOR.MSP.XamlConfig.Base;

using SELDALOR.UIHelper;

namespace SELDALOR.MSP.XamlConfig
{
    internal static class XamlPageStyleHelper
    {
        public const string ResDictionaryUri = "pack://application:,,,/SELDALOR.UI.Framework,PublicKeyToken=null;component/Themes/Generic.xaml";

        public const string NumericTextBoxErrorToolTipStyle = "NumericTextBoxErrorToolTipStyle";

        private static readonly ResourceDictionary ResDictionary;

        /// <summary>
        /// Runs once before first use of the type; if the dictionary cannot be loaded from its URI,
        /// the exception surfaces as a TypeInitializationException on that use.
        /// </summary>
        static XamlPageStyleHelper()
        {
            ResDictionary = new ResourceDictionary()
                                {
                                    Source = new Uri(ResDictionaryUri, UriKind.Absolute)
                                };
        }

        public static void UpdateXamlPageStyle(object root, IXamlMainViewModel viewModel, IDictionary resDictionary = null)
        {
            if (root == null)
            {
                return;
            }

            // A dictionary passed by the caller replaces the shared one.
            IDictionary dictionary = resDictionary ?? ResDictionary;

            // Update TextBox
            Style textBoxErrorStyle = LoadResource(dictionary, NumericTextBoxErrorToolTipStyle) as Style;
            // If the style key is absent, textBoxErrorStyle is null and text boxes keep their
            // current style.
            UpdateXamlPageStyle<TextBox>(root, viewModel, textBoxErrorStyle, TextBox.TextProperty, (binding) => {
                binding.NotifyOnTargetUpdated = true;
                binding.NotifyOnValidationError = true;
                binding.ValidatesOnDataErrors = true;
                binding.ValidatesOnExceptions = true;
                // Explicit means the bound source is written only when UpdateSource is called on
                // the binding expression, not as the user types.
                binding.UpdateSourceTrigger = UpdateSourceTrigger.Explicit;
            });

            // Update ComboBox
            UpdateXamlPageStyle<ComboBox>(root, viewModel, null, Selector.SelectedItemProperty, (binding) =>
            {
                binding.ValidatesOnDataErrors = true;
            });
        }

        private static void UpdateXamlPageStyle<T>(object root, IXamlMainViewModel viewModel, Style style, DependencyProperty property, Action<Binding> updateBindingAction) where T : FrameworkElement
        {
            var rootObj = root as DependencyObject;
            if (rootObj == null)
            {
                return;
            }

            // The root itself is not part of this set, so a root that is itself a TextBox or
            // ComboBox is left unchanged.
            IEnumerable<DependencyObject> dependencyObjects = rootObj.GetDependencyObjects();
            IEnumerable<T> targets = dependencyObjects.OfType<T>();

            foreach (T frameworkElem in targets)
            {
                UpdateStyle(frameworkElem, style);
                UpdateMaskProperty(frameworkElem, viewModel);
                UpdateBinding(frameworkElem, property, updateBindingAction);
            }
        }

        private static object LoadResource(IDictionary resDictionary, string resourceName)
        {
            if (!resDictionary.Contains(resourceName))
            {
                return null;
            }

            return resDictionary[resourceName];
        }

        private static void UpdateStyle(FrameworkElement frameworkElem, Style style)
        {
            if (frameworkElem == null || style == null)
            {
                return;
            }

            frameworkElem.Style = style;
        }

        private static void UpdateMaskProperty(FrameworkElement frameworkElem, IXamlMainViewModel viewModel)
        {
            if (frameworkElem == null)
            {
                return;
            }

            var targetElem = frameworkElem as TextBox;
            if (targetElem == null)
            {
                return;
            }

            // Only text boxes whose Text binding path names a known data source get a mask; others
            // are not touched here.
            IXamlDataSource dataSource = GetBindingTarget(frameworkElem, viewModel);
            if (dataSource == null)
            {
                return;
            }

            TypeCode targetType = dataSource.DataTypeCode;
            MaskType mask = GetMaskType(targetType);

            targetElem.SetValue(CCWMaskTextBox.MaskProperty, mask);
        }

        private static IXamlDataSource GetBindingTarget(FrameworkElement frameworkElem, IXamlMainViewModel viewModel)
        {
            if (viewModel == null)
            {
                return null;
            }

            Binding binding = BindingOperations.GetBinding(frameworkElem, TextBox.TextProperty);
            if (binding == null || binding.Path == null)
            {
                return null;
            }

            // The pattern is anchored only at the start, so "DataSource[Speed].Value" and also
            // "DataSource[Speed].Value.Length" yield the key Speed. Keys with characters outside
            // \w, such as a hyphen, never match.
            var regex = new Regex("^DataSource\\[(?<bindingTarget>\\w+)\\].Value");
            Match match = regex.Match(binding.Path.Path);
            if (match.Success)
            {
                string bindingTarget = match.Groups["bindingTarget"].Value;
                // A key missing from the view model's data sources gives null instead of a
                // KeyNotFoundException from the indexer.
                if (!viewModel.DataSource.Keys.Contains(bindingTarget))
                {
                    return null;
                }

                return viewModel.DataSource[bindingTarget];
            }

            return null;
        }

        private static MaskType GetMaskType(TypeCode typeCode)
        {
            // Type codes without a case, such as Boolean, String or Decimal, fall through and keep
            // Hex; for example, UInt16 maps to Udint.
            MaskType result = MaskType.Hex;
            switch (typeCode)
            {
                case TypeCode.SByte:
                    result = MaskType.Sext;
                    break;
                case TypeCode.Byte:
                    result = MaskType.Uext;
                    break;
                case TypeCode.Int16:
                    result = MaskType.Dint;
                    break;
                case TypeCode.UInt16:
                    result = MaskType.Udint;
                    break;
                case TypeCode.Int32:
                    result = MaskType.Decimal;
                    break;
                case TypeCode.UInt32:
                    result = MaskType.Uint;
                    break;
                case TypeCode.Int64:
                    result = MaskType.Lint;
                    break;
                case TypeCode.UInt64:
                    result = MaskType.Ulint;
                    break;
                case TypeCode.Single:
                    result = MaskType.Real;
                    break;
                case TypeCode.Double:
                    result = MaskType.Lreal;
                    break;
            }

            return result;
        }

        private static void UpdateBinding(FrameworkElement frameworkElem, DependencyProperty property, Action<Binding> updateBindingAction)
        {
            if (frameworkElem == null || property == null || updateBindingAction == null)
            {
                return;
            }

            // An element whose property has no binding is left as it is.
            Binding oldBinding = BindingOperations.GetBinding(frameworkElem, property);
            if (oldBinding == null)
            {
                return;
            }

            // A binding already in use cannot be changed, so the copy is modified and set, which
            // replaces the old binding expression on the element.
            Binding newBinding = oldBinding.Clone();
            updateBindingAction(newBinding);
            frameworkElem.SetBinding(property, newBinding);
        }
    }
}
