/*
 * Lists Bluetooth LE devices found by the shared GCCPulse scanner so the user can pick one. The
 * constructor subscribes to the scanner's discovery event and to adapter state changes;
 * ViewAppeared starts a scan on a background task, and each discovery adds a device once by Id.
 * Selection lives as an IsSelected flag on each list item. The next-step command stops the scan,
 * stores the chosen device and its identifier in GlobalConfiguration, and navigates to
 * confirmation.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using SyraDor.MVVM.Core.Models;
using SyraDor.MVVM.Core.ViewModels;
using MvvmCross.Commands;
using MvvmCross.Logging;
using MvvmCross.ViewModels;
using Plugin.BLE;
using Plugin.BLE.Abstractions;
using Plugin.BLE.Abstractions.Contracts;
using Plugin.BLE.Abstractions.EventArgs;
using LanraTec.Core.Bluethooth.GCCPulse.Interfaces;
using LanraTec.Core.Configurations;

namespace LanraTec.Core.ViewModels
{
    public class PairDeviceViewModel : BaseViewModel
    {
        public MvxObservableCollection<SelectableModel<IDevice>> Devices
        {
            get => _devices;
            set => SetProperty(ref _devices, value);
        }

        /// <summary>
        /// Derived from the list rather than stored, so it follows whichever item
        /// DeviceSelectedCommand last flagged; null when nothing is flagged.
        /// </summary>
        public IDevice DeviceSelected
        {
            get
            {
                var devices = Devices;
                if (devices == null)
                    return null;

                return devices.FirstOrDefault(d => d.IsSelected)?.Model;
            }
        }
        public bool IsBluetoothOn
        {
            get => _isBluetoothOn;
            set => SetProperty(ref _isBluetoothOn, value);
        }
        public bool DevicesFound
        {
            get => _devicesFound;
            set => SetProperty(ref _devicesFound, value);
        }

        public IMvxCommand<SelectableModel<IDevice>> DeviceSelectedCommand { get; private set; }
        public IMvxAsyncCommand GoToNextStepCommand { get; private set; }

        private readonly IBluetoothLE _ble;
        /// <summary>
        /// Starts as an empty collection so discovery events that arrive before any binding can
        /// still add to it.
        /// </summary>
        private MvxObservableCollection<SelectableModel<IDevice>> _devices = new MvxObservableCollection<SelectableModel<IDevice>>();
        private bool _isBluetoothOn;
        private bool _devicesFound;
        private readonly IGCCPulseDeviceCommonsInterface _gccPulseDeviceCommon;

        public PairDeviceViewModel()
        {
            _ble = CrossBluetoothLE.Current;
            _gccPulseDeviceCommon = MvvmCross.Mvx.IoCProvider.GetSingleton<IGCCPulseDeviceCommonsInterface>();

            DeviceSelectedCommand = new MvxCommand<SelectableModel<IDevice>>(DeviceSelectedCommandExecute);
            GoToNextStepCommand = new MvxAsyncCommand(GoToNextStepCommandExecute);

            GlobalConfiguration.GCCPulse.OnDiscoveredDevice += OnDiscoveredDevice;

            // The current state is read first because StateChanged reports only later changes.
            IsBluetoothOn = _ble.State == BluetoothState.On;
            _ble.StateChanged += BluetoothStateChanged;
        }

        public override void ViewAppeared()
        {
            base.ViewAppeared();

            // The scan is started without being awaited, so the view appears without waiting for
            // it.
            Task.Factory.StartNew(ScanDevices);
        }

        public override void ViewDestroy(bool viewFinishing = true)
        {
            base.ViewDestroy(viewFinishing);

            // Handlers are removed only when the view is finishing; otherwise the subscriptions
            // stay for when the view returns.
            if (viewFinishing)
            {
                GlobalConfiguration.GCCPulse.OnDiscoveredDevice -= OnDiscoveredDevice;
                _ble.StateChanged -= BluetoothStateChanged;
            }
        }

        private void DeviceSelectedCommandExecute(SelectableModel<IDevice> device)
        {
            // Clearing every flag first keeps at most one device selected, which DeviceSelected
            // relies on.
            foreach (var d in Devices)
            {
                d.IsSelected = false;
            }

            device.IsSelected = true;
        }

        private async Task GoToNextStepCommandExecute()
        {
            if (DeviceSelected != null)
            {
                await GlobalConfiguration.GCCPulse.AbortScan();

                var deviceIdentifier = _gccPulseDeviceCommon.GetDeviceIdentifier(DeviceSelected.NativeDevice);
                GlobalConfiguration.GCCPulse.DeviceIdentifier = deviceIdentifier;
                GlobalConfiguration.GCCPulse.SetDevice = DeviceSelected;

                await NavigationService.Navigate<ConfirmDeviceViewModel, string>(deviceIdentifier);
            }
            else
            {
                await UserDialogs.AlertAsync("Selecione um dispositivo.", "Atenção");
            }
        }

        private async Task ScanDevices()
        {
            // Clears any previously stored identifier before a new scan begins.
            GlobalConfiguration.GCCPulse.DeviceIdentifier = string.Empty;
            await GlobalConfiguration.GCCPulse.ScanFordevices();
        }

        public async Task SkipPairDeviceCommandExecute()
        {
            // Skipping stores a DeviceModel built from null and false rather than leaving Device
            // null.
            GlobalConfiguration.Device = new Models.DeviceModel(null, false);
            await NavigationService.Navigate<MainViewModel>();
        }

        private void OnDiscoveredDevice(IDevice device)
        {
            // Matching on Id drops repeated reports of the same device; DevicesFound turns true on
            // the first new one and is not reset in this class.
            var exists = Devices.Any(d => d.Model.Id == device.Id);
            if (!exists)
            {
                var selectableDevice = new SelectableModel<IDevice>(device, false);
                Devices.Add(selectableDevice);
                DevicesFound = true;
            }
        }

        private void BluetoothStateChanged(object sender, BluetoothStateChangedArgs e)
        {
            IsBluetoothOn = e.NewState == BluetoothState.On;
        }
    }
}
