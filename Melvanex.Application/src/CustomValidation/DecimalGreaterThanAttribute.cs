/*
 * Validates that a decimal property is strictly greater than another property of the same object,
 * whose name is given to the constructor and whose value is read by reflection.
 */
using System.ComponentModel.DataAnnotations;
using System.Reflection;

namespace Melvanex.Application.CustomValidation
{
    public class DecimalGreaterThanAttribute : ValidationAttribute
    {
        private string _errorMessage;
        private string _dependentProperty;

        public DecimalGreaterThanAttribute(string dependentproperty,string errorMessage):base(errorMessage)
        {
            _errorMessage = errorMessage;
            _dependentProperty = dependentproperty;
        }

        protected override ValidationResult IsValid(object value, ValidationContext validationContext)
        {
            // Passes when either value is null, so the rule applies only when both decimals are
            // present.
            if (value == null)
            {
                return ValidationResult.Success;
            }
         
            var property = validationContext.ObjectType.GetProperty(_dependentProperty);
            if (property == null)
            {
                return new ValidationResult(string.Format("unknown property {0}", _dependentProperty));
            }
         
            var dependentValue = property.GetValue(validationContext.ObjectInstance, null);
            if (dependentValue == null)
            {
                return ValidationResult.Success;
            }
         
            // Both values are unboxed as decimal, so both properties must be decimal or decimal?.
            // Any other numeric type throws InvalidCastException.
            decimal greaterMin = (decimal)value;
            decimal min = (decimal)dependentValue;
            // The comparison is strict: with a minimum of 5, a value of 5 fails and 5.01 passes.
            if (greaterMin > min)
            {
                return ValidationResult.Success;
            }
            return new ValidationResult(_errorMessage);
        }
    }
}
