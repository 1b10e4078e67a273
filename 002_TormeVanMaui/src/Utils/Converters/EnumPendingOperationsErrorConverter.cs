/*
 * Turns a PendingOperationResult into a localized message from ResourceStrings for display, and
 * ConvertBack returns the value unchanged.
 */
using System;

namespace TormeVan.Maui.Utils.Converters
{
    using System;
    using System.Globalization;
    using Microsoft.Maui.Graphics;
    using Microsoft.Maui.Controls;
    using TormeVan.Common;
    using TormeVan.Farm.PendingOperations;

    public class EnumPendingOperationsErrorConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Anything other than a PendingOperationResult, and any enum member without a case
            // below, falls through to the literal "default message" instead of a resource string.
            if (value is PendingOperationResult)
            {
                switch ((PendingOperationResult)value)
                {
                    case PendingOperationResult.Fail:
                        return ResourceStrings.PendingOperationFail;

                    case PendingOperationResult.FailListFull:
                        return ResourceStrings.PendingOperationFailListFull;

                    case PendingOperationResult.FailIDNotFound:
                        return ResourceStrings.PendingOperationFailIDNotFound;

                    case PendingOperationResult.FailIDFound:
                        return ResourceStrings.PendingOperationFailIDFound;

                    // Some resource names differ from the member names. FailIncorrectCommandFormat
                    // uses PendingOperationIncorrectFormat, FailValueOverflow uses
                    // PendingOperationValueOverflow, and FailGenericLocal uses
                    // PendingOperationError.
                    case PendingOperationResult.FailIncorrectCommandFormat:
                        return ResourceStrings.PendingOperationIncorrectFormat;
                    case PendingOperationResult.FailValueOverflow:
                        return ResourceStrings.PendingOperationValueOverflow;
                    case PendingOperationResult.FailGenericLocal:
                        return ResourceStrings.PendingOperationError;
                }
            } 
            return "default message";
        }
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value;
        }

    }
}
