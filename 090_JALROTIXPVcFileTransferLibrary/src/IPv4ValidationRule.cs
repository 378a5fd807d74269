namespace JALROTIX.PVcFileTransferLibrary
{
    using System;
    using System.Globalization;
    using System.Windows.Controls;

    /// <summary>
    /// IPv4ValidationRule is a custom Validation <see cref="ValidationRule"/> to validate the IP address format. It
    /// validates whether the IP address is valid IPv4 format.
    /// </summary>
    public class IPv4ValidationRule : ValidationRule
    {
        /// <summary>
        /// Method to handle the validation of the IP address format.
        /// </summary>
        /// <param name="value">The IP address of the Controller.</param>
        /// <param name="cultureInfo">The <see cref="CultureInfo"/>.</param>
        /// <returns>Returns the <see cref="ValidationRule"/>.</returns>
        public override ValidationResult Validate(object value, CultureInfo cultureInfo)
        {
            // Get the ip address from the XAML textbox
            string deviceIpAddress = value as string;

            // Null or empty string check on ip address
            if (string.IsNullOrEmpty(deviceIpAddress))
            {
                // Reported before splitting, so empty input gets its own message instead of the
                // octet count error.
                return new ValidationResult(false, PVcFileTransferLibrary.IPAddressEmpty);
            }

            // "1.2.3" or "1.2.3.4.5" fail the count check; "1..2.3" passes it with an empty octet
            // that then fails the number check.
            string[] splittedValues = deviceIpAddress.Split('.');
            if (splittedValues.Length != 4)
            {
                return new ValidationResult(false, PVcFileTransferLibrary.IPAddressShouldBeFourOctets);
            }

            int parsedValue;
            foreach (String stringValue in splittedValues)
            {
                // Each octet should be usigned integer
                if (!Int32.TryParse(stringValue, NumberStyles.Integer, cultureInfo.NumberFormat, out parsedValue))
                {
                    return new ValidationResult(false, PVcFileTransferLibrary.IPAddressShouldBeNumber);
                }

                // Each octet should between 0 and 255
                if (parsedValue < 0 || parsedValue > 255)
                {
                    return new ValidationResult(false, PVcFileTransferLibrary.EachOctetShouldRange);
                }
            }

            return new ValidationResult(true, null);
        }
    }
}
