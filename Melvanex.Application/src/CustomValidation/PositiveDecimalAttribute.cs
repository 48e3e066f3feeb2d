/*
 * Validates that a decimal value is positive and lets null through. Zero is accepted only when the
 * constructor flag is true.
 */
using System.ComponentModel.DataAnnotations;
using Melvanex.Application.DTO.AssetAgg;

namespace Melvanex.Application.CustomValidation
{
    public class PositiveDecimalAttribute : ValidationAttribute
    {
        private bool _isIncludeZero;

        public PositiveDecimalAttribute(bool isIncludeZero)
        {
            _isIncludeZero = isIncludeZero;
        }

        public PositiveDecimalAttribute()
        {
            _isIncludeZero = false;
        }

        public override bool IsValid(object value)
        {
            if (value == null)
            {
                return true;
            }

            var positiveValue = (decimal)value;
            // With the default constructor, 0 fails; with true, it passes. -0.01 fails either way.
            return _isIncludeZero ? positiveValue >= 0 : positiveValue > 0;
        }
    }
}
