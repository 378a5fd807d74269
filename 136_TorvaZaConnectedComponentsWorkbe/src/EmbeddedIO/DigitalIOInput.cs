/*
 * Wraps an input-debounce configuration element for data binding and supplies WPF validation rules
 * for analog calibration values. DigitalIOInput reads and writes the element's debounce code
 * through Filter. It also finds that code in a caller-supplied list of choices, so a selector can
 * show the matching row. The three rules take the BindingExpression they are given and pull the
 * bound AnalogIOInput or AnalogOutput from it. They pass its multiplier or offset to a validator:
 * an empty or null message means valid, and any other text becomes the error shown.
 */
using static TorvaZa.ConnectedComponentsWorkbench.DeviceConfigurationPresenterInterface.ConfigPresenter;
using TorvaZa.ConnectedComponentsWorkbench.Micro800DeviceDetailsDataModel;
using TorvaZa.ConnectedComponentsWorkbench.Utilities;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Windows.Controls;

namespace TorvaZa.ConnectedComponentsWorkbench.DeviceConfigurationPresenterInterface.EmbeddedIO
{
    public class DigitalIOInput : IOInputBase
    {
        /// <summary>
        /// The debounce element shared with the data model; every change made through Filter is
        /// written straight into it.
        /// </summary>
        private TorvaZa.ConnectedComponentsWorkbench.Micro800DeviceDetailsDataModel.InputDebounceConfigurationElement Model;

        public DigitalIOInput(EmbeddedIOViewModel parent, TorvaZa.ConnectedComponentsWorkbench.Micro800DeviceDetailsDataModel.InputDebounceConfigurationElement model)
            : base(parent)
        {
            this.Model = model;
        }

        public string Group { get; set; }

        #region Data Binding Properties

        /// <summary>
        /// Assigning the code already stored does nothing, so PropertyChanged fires only on real
        /// changes.
        /// </summary>
        public byte Filter
        {
            get
            {
                return this.Model.InputDebounce;
            }
            set
            {
                if (value != this.Model.InputDebounce)
                {
                    this.Model.InputDebounce = value;
                    NotifyPropertyChanged("Filter");
                }
            }
        }

        /// <summary>
        /// Assigned by the owning view model; ValueIndex expects it to be set before it is read.
        /// </summary>
        public IList<InputDebounceColumnValue> ValueRange { get; set; }

        /// <summary>
        /// Position of the first choice whose Value equals Filter, found by a linear scan. With
        /// choices coded 0, 4, 5, 6 and Filter 5 the result is 2. A code absent from the list
        /// yields 0, the first row.
        /// </summary>
        public int ValueIndex
        {
            get
            {
                int index = 0;
                foreach (InputDebounceColumnValue ItemElement in this.ValueRange)
                {
                    if (ItemElement.Value == Filter)
                    {
                        return index;
                    }
                    index++;
                }
                return 0;
            }
        }

        #endregion
    }

    /// <summary>
    /// Checks the gain of either an analog input or an analog output against the limits in
    /// EmbeddedIOValidators.
    /// </summary>
    public class AnalogInputMultiplierValidateRule : ValidationRule
    {
        public override ValidationResult Validate(Object value,
            System.Globalization.CultureInfo cultureInfo)
        {
            // Any value that is not a BindingExpression, and any bound item of another type, is
            // accepted as valid.
            System.Windows.Data.BindingExpression BExpResult = value as System.Windows.Data.BindingExpression;
            if (BExpResult != null)
            {
                string
                    Result = string.Empty;

                if (BExpResult.DataItem is AnalogIOInput)
                {
                    AnalogIOInput
                        input = BExpResult.DataItem as AnalogIOInput;
                    if (input != null)
                    {
                        Result = EmbeddedIOValidators.ValidateAnalogInputGain(input.Multiplier);
                    }
                }
                else if (BExpResult.DataItem is AnalogOutput)
                {
                    AnalogOutput
                        AnalogOutput = BExpResult.DataItem as AnalogOutput;
                    if (AnalogOutput != null)
                    {
                        Result = EmbeddedIOValidators.ValidateAnalogInputGain(AnalogOutput.Multiplier);
                    }
                }

                if (!string.IsNullOrEmpty(Result))
                {
                    return new ValidationResult(false, Result);
                }
            }

            return ValidationResult.ValidResult;
        }

    }

    /// <summary>
    /// Only analog inputs are checked here; a bound AnalogOutput, or any other item, passes
    /// unchecked.
    /// </summary>
    public class AnalogInputOffsetValidateRule : ValidationRule
    {
        public override ValidationResult Validate(Object value,
            System.Globalization.CultureInfo cultureInfo)
        {
            System.Windows.Data.BindingExpression BExpResult = value as System.Windows.Data.BindingExpression;

            if (BExpResult != null)
            {
                AnalogIOInput input = BExpResult.DataItem as AnalogIOInput;
                if (input != null)
                {
                    string Result = EmbeddedIOValidators.ValidateAnalogInputOffset(input.Offset);
                    if (!string.IsNullOrEmpty(Result))
                    {
                        return new ValidationResult(false, Result);
                    }
                }
            }
            return ValidationResult.ValidResult;
        }
    }

    /// <summary>
    /// Same dispatch as AnalogInputMultiplierValidateRule, but the gain limits come from
    /// EmbeddedIOValidators820.
    /// </summary>
    public class AnalogInputMultiplierValidateRule820 : ValidationRule
    {
        public override ValidationResult Validate(Object value,
            System.Globalization.CultureInfo cultureInfo)
        {
            System.Windows.Data.BindingExpression BExpResult = value as System.Windows.Data.BindingExpression;
            if (BExpResult != null)
            {
                string
                    Result = string.Empty;

                if (BExpResult.DataItem is AnalogIOInput)
                {
                    AnalogIOInput
                        input = BExpResult.DataItem as AnalogIOInput;
                    if (input != null)
                    {
                        Result = EmbeddedIOValidators820.ValidateAnalogInputGain(input.Multiplier);
                    }
                }
                else if (BExpResult.DataItem is AnalogOutput)
                {
                    AnalogOutput
                        AnalogOutput = BExpResult.DataItem as AnalogOutput;
                    if (AnalogOutput != null)
                    {
                        Result = EmbeddedIOValidators820.ValidateAnalogInputGain(AnalogOutput.Multiplier);
                    }
                }

                if (!string.IsNullOrEmpty(Result))
                {
                    return new ValidationResult(false, Result);
                }
            }

            return ValidationResult.ValidResult;
        }
    }
}
