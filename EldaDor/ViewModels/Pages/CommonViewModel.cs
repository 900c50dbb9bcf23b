/*
 * Base for page view models: each instance subscribes to the App's NFC-read and sleep messages and
 * forwards them to overridable hooks that do nothing by default, and it keeps a busy flag with an
 * inverse for binding.
 */
using EldaDor.Interfaces;
using CommunityToolkit.Mvvm.ComponentModel;
using Xamarin.Essentials;
using Xamarin.Forms;


namespace EldaDor.ViewModels.Pages
{
    public abstract class CommonViewModel : ObservableRecipient
    {
        /// <summary>
        /// Starts true, so IsBusy reports busy until code sets it false.
        /// </summary>
        private bool _isBusy = true;

        protected CommonViewModel()
        {
            MessagingCenter.Subscribe<App>(this, LifetimeEvent.NfcRead.ToString(), sender =>
            {
                OnLifetimeNfcRead();
            });
            
            
            MessagingCenter.Subscribe<App>(this, LifetimeEvent.Sleep.ToString(), sender =>
            {
                OnLifetimeSleep();
            });
        }

        protected virtual void OnLifetimeSleep()
        {
        }

        protected virtual void OnLifetimeNfcRead()
        {
        }

    
        public bool IsBusy
        {
            get => _isBusy;
            set
            {
                SetProperty(ref _isBusy, value);
                // IsNotBusy has no backing field, so its change is raised here by hand, even when
                // SetProperty saw no change.
                OnPropertyChanged(nameof(IsNotBusy));
            }
        }

        public bool IsNotBusy => !IsBusy;
    }
}
