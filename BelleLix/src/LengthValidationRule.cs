/*
 * Accepts text that parses as a number no smaller than Min. It returns InvalidDataFormatMessage
 * when parsing fails and ValueTooSmallMessage when the number is below Min.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Globalization;

namespace BelleLix
{
    public class LengthValidationRule : ValidationRule
    {
        public double Min
        {
            get;
            set;
        }

        public string InvalidDataFormatMessage
        {
            get;
            set;
        }

        public string ValueTooSmallMessage
        {
            get;
            set;
        }

        public override ValidationResult Validate(object value, CultureInfo cultureInfo)
        {
            double dataVal;

            // The value is cast to string, so the bound value must be text. Parsing uses the
            // current thread culture rather than the cultureInfo argument.
            if (!Double.TryParse((string)value, out dataVal))
            {
                return new ValidationResult(false, InvalidDataFormatMessage);
            }

            // Min defaults to 0, so "-1" fails unless Min is set lower.
            if (dataVal < Min)
            {
                return new ValidationResult(false, ValueTooSmallMessage);
            }

            return ValidationResult.ValidResult;
        }
    }
}
