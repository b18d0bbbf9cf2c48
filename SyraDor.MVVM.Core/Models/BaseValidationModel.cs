/*
 * Holds one value of type T and, when a Validation delegate is set, re-validates it on every
 * assignment. The result is exposed through IsValid and through an ErrorText that stays empty
 * while the value is valid.
 */
using MvvmCross.ViewModels;

namespace SyraDor.MVVM.Core.Models
{
    public abstract class BaseValidationModel<T> : BaseMVVMModel
    {

        public delegate bool Validator(T input);
        public Validator Validation;

        protected string _errorText = "";
        /// <summary>
        /// Returns _errorText only while invalid; e.g. with Validation = s =&gt; s.Length &gt; 3,
        /// setting Value = "ab" gives IsValid false and the stored text.
        /// </summary>
        public virtual string ErrorText => IsValid ? "" : _errorText;

        protected bool _isValid = true;
        public virtual bool IsValid
        {
            get { return _isValid; }
            set
            {
                SetProperty(ref _isValid, value);
                RaisePropertyChanged(nameof(ErrorText));
            }
        }

        protected T _value;
        public virtual T Value
        {
            get { return _value; }
            set
            {
                SetProperty(ref _value, value);
                if (Validation != null)
                {
                    IsValid = Validation(value);
                    RaisePropertyChanged(nameof(IsValid));
                }
            }
        }
    }
}
