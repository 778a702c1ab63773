/*
 * Validates text input as an integer or a double within an inclusive Min to Max range, returning a
 * WPF ValidationResult and also copying each failure message onto the shared static IRule.
 */
using System;
using System.Globalization;
using System.Windows.Controls;
using BelleLix.HomePopup.LocalResources;
using BelleLix.HomePopup.Properties;
using BelleLix.Utilities;

namespace BelleLix.HomePopup
{
    public class NumberRangeRule : ValidationRule
    {
        /// <summary>
        /// Shared by all instances; while it is null every value fails with the internal error
        /// message, before any parsing is tried.
        /// </summary>
        public static IRule IRule { get; set; }

        /// <summary>
        /// Infinite defaults mean an unset bound never rejects a value.
        /// </summary>
        private double min = double.NegativeInfinity;
        private double max = double.PositiveInfinity;

        public bool IsInteger { get; set; }

        public string StringFormat { get; set; }

        public string UnitString { get; set; }

        public double Min
        {
            get { return min; }
            set { min = value; }
        }

        public double Max
        {
            get { return max; }
            set { max = value; }
        }



        public override ValidationResult Validate(object value, CultureInfo cultureInfo)
        {
            var internalError = LocalResources.WallDrawingPopup.PopupInternalError;
            if (IRule == null)
            {
                return new ValidationResult(false, internalError);
            }
            double doubleVal;
            var invalidFormat = Properties.HomePopup.InvalidFormat;
            if (IsInteger)
            {
                int intVal;
                // With IsInteger set, text such as "3.5" fails here as a format error rather than
                // being rounded.
                if (!int.TryParse((string)value, out intVal))
                {
                    IRule.ErrorMessage = invalidFormat;
                    return new ValidationResult(false, invalidFormat);
                }
                doubleVal = intVal;
            }
            else
            {
                if (!double.TryParse((string)value, out doubleVal))
                {
                    IRule.ErrorMessage = invalidFormat;
                    return new ValidationResult(false, invalidFormat);
                }
            }
            // Both bounds are inclusive: with Min 0 and Max 100, "100" passes while "150" gets a
            // message built from both bounds formatted with StringFormat plus UnitString.
            if (doubleVal < min || doubleVal > max)
            {
                var errorFormat = Properties.HomePopup.DataErrorFormatString;
                var error = String.Format(errorFormat, Min.ToString(StringFormat), Max.ToString(StringFormat), UnitString);
                IRule.ErrorMessage = error;
                return new ValidationResult(false, error);
            }
            // A success leaves IRule.ErrorMessage as the last failure set it.
            return ValidationResult.ValidResult;
        }
    }
}
