/*
 * Exception for a refused controller connection permission; the parameterless form takes its
 * message from a localized resource, while the other forms pass the caller's message and inner
 * exception straight to the base Exception.
 */
namespace SELDALOR.CommsUtility
{
    using System;
    using SELDALOR.Micro800.Globalization;

    public class CCWControllerConnectionPermissionException : Exception 
    {
        public CCWControllerConnectionPermissionException()
            : base(GeneralUtilitesRes.ControllerConnectionPermissionExceptionMessage)
        {
        }

        public CCWControllerConnectionPermissionException(string message)
            : base(message)
        {
        }

        public CCWControllerConnectionPermissionException(string message, Exception innerException)
            : base(message, innerException)
        {
        }
    }
}
