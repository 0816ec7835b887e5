/*
 * Validation attribute that passes only when the validated DateTime is strictly earlier than
 * another DateTime property on the same object.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace SolsaTec.Client.Shared.Validation
{
    public class CompareDateAttribute : ValidationAttribute
    {
        /// <summary>
        /// Looked up by reflection on the runtime type of the object being validated.
        /// </summary>
        public string CompareToDateTimeProperty;
        public CompareDateAttribute(string compareToPropertyName)
        {
            CompareToDateTimeProperty = compareToPropertyName;
        }

        protected override ValidationResult IsValid(object value, ValidationContext validationContext)
        {
            // Finding CompareToDate Property
            var vv = validationContext.ObjectInstance;
            var property = vv.GetType().GetProperty(CompareToDateTimeProperty);

            // Converting CurrentDate Value
            DateTime? currentDate = (DateTime?)value;


            // Converting CompareToDate Value
            DateTime? compareDate = (DateTime?)property?.GetValue(vv);

            // The lifted comparison is false when either side is null, so a missing property, a
            // null date or equal dates all fail.
            bool isValid = currentDate < compareDate;

            if (!isValid)
            {
                return new ValidationResult(ErrorMessage);
            }

            // Return success
            return ValidationResult.Success;
        }
    }
}
