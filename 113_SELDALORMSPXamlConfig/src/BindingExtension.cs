/*
 * Produces a new WPF Binding that carries over the settings of an existing one. The caller can
 * then change the copy and attach it in place of a binding that WPF no longer lets be modified
 * once it has been used. Reference-typed settings such as Converter, ConverterParameter, Path and
 * RelativeSource are assigned, not deep-copied, so both bindings share those objects.
 */
using System;
using System.Windows.Controls;
using System.Windows.Data;

namespace SELDALOR.MSP.XamlConfig
{
    public static class BindingExtension
    {
        public static Binding Clone(this Binding binding)
        {
            // A null input yields null rather than an exception.
            if (binding == null)
            {
                return null;
            }

            // Settings not listed in this initializer keep the defaults of a freshly constructed
            // Binding.
            var newBinding = new Binding()
                                 {
                                     IsAsync = binding.IsAsync,
                                     AsyncState = binding.AsyncState,
                                     BindingGroupName = binding.BindingGroupName,
                                     BindsDirectlyToSource = binding.BindsDirectlyToSource,
                                     Converter = binding.Converter,
                                     ConverterCulture = binding.ConverterCulture,
                                     ConverterParameter = binding.ConverterParameter,
                                     FallbackValue = binding.FallbackValue,
                                     Mode = binding.Mode,
                                     Path = binding.Path,
                                     NotifyOnSourceUpdated = binding.NotifyOnSourceUpdated,
                                     NotifyOnTargetUpdated = binding.NotifyOnTargetUpdated,
                                     NotifyOnValidationError = binding.NotifyOnValidationError,
                                     RelativeSource = binding.RelativeSource,
                                     StringFormat = binding.StringFormat,
                                     TargetNullValue = binding.TargetNullValue,
                                     UpdateSourceExceptionFilter = binding.UpdateSourceExceptionFilter,
                                     UpdateSourceTrigger = binding.UpdateSourceTrigger,
                                     ValidatesOnDataErrors = binding.ValidatesOnDataErrors,
                                     ValidatesOnExceptions = binding.ValidatesOnExceptions,
                                 };

            // Add ValidationRules
            newBinding.ValidationRules.Clear();
            // Each rule instance is added to the new binding's collection, so the original and the
            // copy hold the same rule objects.
            foreach (ValidationRule rule in binding.ValidationRules)
            {
                newBinding.ValidationRules.Add(rule);
            }

            newBinding.XPath = binding.XPath;

            return newBinding;
        }
    }
}
