/*
 * Base view model that keeps CanUseBluetoothLe in step with the platform's IExternal check,
 * refreshing it on each BLE adapter state change and whenever a BLE page calls OnBlePageAppearing.
 */
using Plugin.BLE.Abstractions.EventArgs;
using Logging;
using Plugin.BLE;
using Plugin.BLE.Abstractions.Contracts;
using EldaDor.PlatformInterfaces;

namespace EldaDor.ViewModels.Pages
{
    public class CommonBleViewModel : CommonViewModel
    {
        private readonly IExternal _external;

        protected CommonBleViewModel()
        {
            _external = App.GetService<IExternal>();

            //--BLE
            {
                IBluetoothLE ble = CrossBluetoothLE.Current;
                // The state handler is attached only when the adapter reports IsAvailable;
                // otherwise the flag changes only through OnBlePageAppearing.
                if (ble.IsAvailable)
                {
                    ble.StateChanged += OnBluetoothStateChanged;
                }
            }
        }

        //--BLE
        private bool _canUseBluetoothLe;
        public bool CanUseBluetoothLe
        {
            set => SetProperty(ref _canUseBluetoothLe, value);
            get => _canUseBluetoothLe;
        }

        //--BLE
        private void OnBluetoothStateChanged(object sender, BluetoothStateChangedArgs eventArgs)
        {
            CanUseBluetoothLe = _external.CanUseBluetoothLe();
        }

        protected void OnBlePageAppearing()
        {
            CanUseBluetoothLe = _external.CanUseBluetoothLe();
        }
    }
}
