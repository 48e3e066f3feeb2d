/*
 * Validates that a DateTime property is strictly earlier than another property of the same object,
 * whose name is given to the constructor and whose value is read by reflection.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.Reflection;

namespace Melvanex.Application.CustomValidation
{
    public class DateLessThanAttribute : ValidationAttribute
    {
        private string _errorMessage;
        private string _dependentProperty;

        public DateLessThanAttribute(string dependentproperty,string errorMessage):base(errorMessage)
        {
            _errorMessage = errorMessage;
            _dependentProperty = dependentproperty;
        }

        protected override ValidationResult IsValid(object value, ValidationContext validationContext)
        {
            // A null value or a null compared property passes, so the check applies only when both
            // dates are present.
            if (value == null)
            {
                return ValidationResult.Success;
            }
         
            var property = validationContext.ObjectType.GetProperty(_dependentProperty);
            // A property name that cannot be found fails validation with an unknown property
            // message instead of throwing.
            if (property == null)
            {
                return new ValidationResult(string.Format("unknown property {0}", _dependentProperty));
            }
         
            var dependentValue = property.GetValue(validationContext.ObjectInstance, null);
            if (dependentValue == null)
            {
                return ValidationResult.Success;
            }
         
            DateTime lessMax = (DateTime)value;
            DateTime max = (DateTime)dependentValue;
            // The comparison is strict: equal dates fail and return the message given to the
            // constructor, with no member names attached.
            if (lessMax < max)
            {
                return ValidationResult.Success;
            }
            return new ValidationResult(_errorMessage);
        }
    }
}
