/*
 * Wraps a bindable value with a list of rules and the error messages from the last check. Validate
 * runs each rule against the current Value with the same args and gathers the message of each
 * failing rule in list order. It then publishes the new Errors and IsValid through property-change
 * notifications. Setting Value alone does not revalidate.
 */
namespace Module.Core.Validations
{
    using Module.Core.ViewModels.Base;
    using System.Collections.Generic;
    using System.Linq;

    public class ValidatableObject<T> : ExtendedBindableObject, IValidity
    {
        private List<string> _errors;
        private bool _isValid;
        private T _value;

        public ValidatableObject()
        {
            // An object that has never been checked reports valid with no errors.
            _isValid = true;
            _errors = new List<string>();
            Validations = new List<IValidationRule<T>>();
        }

        public List<IValidationRule<T>> Validations { get; }

        public List<string> Errors
        {
            get
            { return _errors; }

            set
            {
                _errors = value;

                RaisePropertyChanged(() => Errors);
            }
        }

        public T Value
        {
            get { return _value; }

            set
            {
                _value = value;
                RaisePropertyChanged(() => Value);
            }
        }

        public bool IsValid
        {
            get
            { return _isValid; }

            set
            {
                _isValid = value;

                RaisePropertyChanged(() => IsValid);

            }
        }

        public bool Validate(object args = null)
        {
            Errors.Clear();

            // This query is lazy and runs once, at ToList. With no rules, or with all of them
            // passing, the list is empty and IsValid becomes true; two failing rules with the same
            // message give two entries.
            var errors = Validations
                .Where(v => !v.Check(Value, args))
                .Select(v => v.ValidationMessage);

            Errors = errors.ToList();
            IsValid = !Errors.Any();
            return IsValid;
        }
    }
}
