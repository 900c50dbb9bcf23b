using CommunityToolkit.Mvvm.ComponentModel;

namespace EldaDor.Helpers
{
    /// <summary>
    /// A value bound from an entry with the validity a behaviour sets for it.
    /// </summary>
    public class ValidatableObject<T> : ObservableObject
    {
        private T _value;
        private bool _isValid = true;

        public T Value
        {
            get => _value;
            set => SetProperty(ref _value, value);
        }

        public bool IsValid
        {
            get => _isValid;
            set => SetProperty(ref _isValid, value);
        }
    }
}
