/*
 * A WPF validation rule that checks the Offset stored on the analog input or analog output behind
 * a binding. It uses the firmware-dependent offset range check in EmbeddedIOValidators820. The
 * rule reads the item from a BindingExpression, so it only checks anything when WPF passes the
 * binding expression instead of the raw value.
 */
using System.Windows;
using System.Windows.Controls;

using TorvaZa.ConnectedComponentsWorkbench.DeviceConfigurationPresenterInterface.EmbeddedIO;



namespace TorvaZa.ConnectedComponentsWorkbench.DeviceConfigurationPresenterInterface.EmbeddedIO
{
    public class AnalogInputOffsetValidateRule820 :ValidationRule
    {
        #region Implementaion of ValidationRule
        public override System.Windows.Controls.ValidationResult Validate(object value, System.Globalization.CultureInfo cultureInfo)
        {
            System.Windows.Data.BindingExpression bindingExpression = value as System.Windows.Data.BindingExpression;
            if (bindingExpression != null)
            {
				AnalogIOInput analogInputElement = bindingExpression.DataItem as AnalogIOInput;
				if (analogInputElement != null)
				{
					// The item's stored Offset is checked, not the incoming value, so the edit
					// must already be written to the item.
					string errorMsg = EmbeddedIOValidators820.ValidateAnalogInputOffset(analogInputElement.Offset);
					if (!string.IsNullOrEmpty(errorMsg))
					{
						return new System.Windows.Controls.ValidationResult(false, errorMsg);
					}
				}
			 	else if (bindingExpression.DataItem is AnalogOutput)
				{
					// Analog outputs reuse the input-offset range check.
					string errorMsg = EmbeddedIOValidators820.ValidateAnalogInputOffset((bindingExpression.DataItem as AnalogOutput).Offset);
					if (!string.IsNullOrEmpty(errorMsg))
					{
						return new System.Windows.Controls.ValidationResult(false, errorMsg);
					}
				}
			}
            // Any other data item, a null item, or a value that is not a binding expression
            // passes.
            return System.Windows.Controls.ValidationResult.ValidResult;
        }
        #endregion Implementaion of ValidationRule
    }
}
