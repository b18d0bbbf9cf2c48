// Device stand-in for Plugin.BLE: an adapter that advertises simulated GCCPulse pedometers read from the
// JSON file named by LANRATEC_PEDOMETERS (see pedometers.json beside this file). Each pedometer exposes the
// GCCPulse service with its TX and RX characteristics and answers the GCCPulse commands on RX.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Plugin.BLE.Abstractions;
using Plugin.BLE.Abstractions.Contracts;
using Plugin.BLE.Abstractions.EventArgs;

namespace Plugin.BLE
{
    public static class CrossBluetoothLE
    {
        public static IBluetoothLE Current { get; } = new SimulatedBluetoothLE();
    }

    public class SimulatedBluetoothLE : IBluetoothLE
    {
        public event EventHandler<BluetoothStateChangedArgs> StateChanged;
        /// <summary>
        /// The state is fixed at On and StateChanged is never raised, whereas Plugin.BLE reports
        /// the adapter's real state and raises the event when it changes.
        /// </summary>
        public BluetoothState State => BluetoothState.On;
        public IAdapter Adapter { get; } = new SimulatedAdapter();
    }

    public class SimulatedDay
    {
        /// <summary>0 is today.</summary>
        public int DaysAgo { get; set; }

        /// <summary>Quarter hour of the day (0 to 95) -> [steps, active minutes]; a quarter left out has no data.</summary>
        public Dictionary<int, int[]> Quarters { get; set; } = new Dictionary<int, int[]>();

        public DateTime Date => DateTime.Today.AddDays(-DaysAgo);
    }

    public class SimulatedPedometer
    {
        public const string ServiceUuid = "00005301-0000-0041-4C50-574953450000";
        public const string TxUuid = "00005302-0000-0041-4C50-574953450000";
        public const string RxUuid = "00005303-0000-0041-4C50-574953450000";

        public string Address { get; set; }
        public string Name { get; set; } = "GCCPulse";
        public int Rssi { get; set; }
        public int Battery { get; set; }
        public List<SimulatedDay> Days { get; set; } = new List<SimulatedDay>();

        public static List<SimulatedPedometer> Load()
        {
            var file = Environment.GetEnvironmentVariable("LANRATEC_PEDOMETERS");
            return string.IsNullOrEmpty(file) || !File.Exists(file)
                ? new List<SimulatedPedometer>()
                : JsonConvert.DeserializeObject<List<SimulatedPedometer>>(File.ReadAllText(file));
        }

        /// <summary>The answer to one GCCPulse command; day index 0 is the oldest day held.</summary>
        public byte[] Answer(byte[] command)
        {
            var days = Days.OrderByDescending(d => d.DaysAgo).ToList();
            if (command.Length > 0 && command[0] == 0x31)
                return new byte[] { 0x91 };
            if (command.Length < 4 || command[0] != 0x34)
                return new byte[] { 0x90 };
            if (command[1] == 0x00)
                return new byte[] { 0x81, (byte)Battery, (byte)days.Count, (byte)days.Count };

            var index = command[2];
            if (index >= days.Count || (command[1] != 0x01 && command[1] != 0x03) || command[3] > 24)
                return new byte[] { 0x90 };
            var day = days[index];
            var date = new byte[] { (byte)day.Date.Day, (byte)day.Date.Month, (byte)(day.Date.Year % 100) };

            if (command[1] == 0x01)
            {
                var total = day.Quarters.Values.Sum(q => q[0]);
                return new byte[] { 0x82, index }.Concat(date).Concat(new[] { (byte)total, (byte)(total >> 8), (byte)(total >> 16) }).ToArray();
            }
            if (command[3] == 0)
                return new byte[] { 0x85, index }.Concat(date).ToArray();

            var answer = new List<byte> { 0x86, index, command[3] };
            for (int quarter = (command[3] - 1) * 4; quarter < command[3] * 4; quarter++)
            {
                answer.AddRange(day.Quarters.TryGetValue(quarter, out var q)
                    ? new[] { (byte)q[0], (byte)(q[0] >> 8), (byte)q[1] }
                    : new byte[] { 0xFF, 0xFF, 0 });
            }
            return answer.ToArray();
        }
    }

    public class SimulatedAdapter : IAdapter
    {
        private readonly List<IDevice> _connectedDevices = new List<IDevice>();
        private CancellationTokenSource _scan;

        public event EventHandler<DeviceEventArgs> DeviceDiscovered;
        public event EventHandler ScanTimeoutElapsed;

        public bool IsScanning { get; private set; }
        public int ScanTimeout { get; set; } = 2000;
        public IReadOnlyList<IDevice> ConnectedDevices
        {
            get { lock (_connectedDevices) return _connectedDevices.ToList(); }
        }

        public async Task StartScanningForDevicesAsync(Guid[] serviceUuids = null, Func<IDevice, bool> deviceFilter = null, bool allowDuplicatesKey = false, CancellationToken cancellationToken = default)
        {
            if (IsScanning)
                return;
            IsScanning = true;
            var scan = _scan = CancellationTokenSource.CreateLinkedTokenSource(cancellationToken);

            if (serviceUuids == null || serviceUuids.Contains(new Guid(SimulatedPedometer.ServiceUuid)))
            {
                // Every scan reads the JSON file again and reports all matching pedometers at
                // once, before the timeout wait, rather than as advertisements arrive;
                // allowDuplicatesKey is ignored.
                foreach (var device in SimulatedPedometer.Load().Select(p => new SimulatedDevice(p)).Where(d => deviceFilter == null || deviceFilter(d)))
                    DeviceDiscovered?.Invoke(this, new DeviceEventArgs { Device = device });
            }

            try
            {
                await Task.Delay(ScanTimeout, scan.Token);
            }
            catch (TaskCanceledException)
            {
                return;
            }
            IsScanning = false;
            ScanTimeoutElapsed?.Invoke(this, System.EventArgs.Empty);
        }

        public Task StopScanningForDevicesAsync()
        {
            IsScanning = false;
            _scan?.Cancel();
            return Task.CompletedTask;
        }

        /// <summary>
        /// Only records the device: no link is made, the call never fails, no DeviceConnected event
        /// exists to raise, and a device connected twice is listed twice, unlike Plugin.BLE, which
        /// connects and raises DeviceConnected.
        /// </summary>
        public Task ConnectToDeviceAsync(IDevice device, CancellationToken cancellationToken = default)
        {
            lock (_connectedDevices)
                _connectedDevices.Add(device);
            return Task.CompletedTask;
        }

        public Task DisconnectDeviceAsync(IDevice device)
        {
            lock (_connectedDevices)
                _connectedDevices.Remove(device);
            return Task.CompletedTask;
        }
    }

    public class SimulatedDevice : IDevice
    {
        private readonly SimulatedPedometer _pedometer;

        public SimulatedDevice(SimulatedPedometer pedometer)
        {
            _pedometer = pedometer;
            Id = new Guid("00000000-0000-0000-0000-" + pedometer.Address.Replace(":", "").PadLeft(12, '0'));
        }

        public Guid Id { get; }
        public string Name => _pedometer.Name;
        public int Rssi => _pedometer.Rssi;
        /// <summary>
        /// This is the SimulatedPedometer itself rather than a platform device object;
        /// ConsolePedometerCommons reads its Address from it.
        /// </summary>
        public object NativeDevice => _pedometer;

        public Task<IService> GetServiceAsync(Guid id, CancellationToken cancellationToken = default)
            => Task.FromResult<IService>(id == new Guid(SimulatedPedometer.ServiceUuid) ? new SimulatedService(_pedometer) : null);

        public void Dispose() { }
    }

    public class SimulatedService : IService
    {
        private readonly SimulatedCharacteristic _rx;
        private readonly SimulatedCharacteristic _tx;

        public SimulatedService(SimulatedPedometer pedometer)
        {
            _rx = new SimulatedCharacteristic(new Guid(SimulatedPedometer.RxUuid), null);
            _tx = new SimulatedCharacteristic(new Guid(SimulatedPedometer.TxUuid), command => _rx.Notify(pedometer.Answer(command)));
        }

        public Guid Id => new Guid(SimulatedPedometer.ServiceUuid);

        public Task<ICharacteristic> GetCharacteristicAsync(Guid id)
            => Task.FromResult<ICharacteristic>(id == _rx.Id ? _rx : id == _tx.Id ? _tx : null);

        public void Dispose() { }
    }

    public class SimulatedCharacteristic : ICharacteristic
    {
        private readonly Action<byte[]> _onWrite;
        private bool _notifying;

        public SimulatedCharacteristic(Guid id, Action<byte[]> onWrite)
        {
            Id = id;
            _onWrite = onWrite;
        }

        public event EventHandler<CharacteristicUpdatedEventArgs> ValueUpdated;

        public Guid Id { get; }
        public byte[] Value { get; private set; }

        public Task StartUpdatesAsync()
        {
            _notifying = true;
            return Task.CompletedTask;
        }

        public Task StopUpdatesAsync()
        {
            _notifying = false;
            return Task.CompletedTask;
        }

        public Task<bool> WriteAsync(byte[] data, CancellationToken cancellationToken = default)
        {
            // Nothing goes over a link: writing to TX calls the pedometer's Answer and pushes the
            // reply onto RX synchronously, before the returned task is handed back, and RX has no
            // handler, so writing to it gives false.
            _onWrite?.Invoke(data);
            return Task.FromResult(_onWrite != null);
        }

        public void Notify(byte[] value)
        {
            // Value is replaced even while updates are off and only the event depends on
            // StartUpdatesAsync, whereas in Plugin.BLE a reply would not reach the characteristic
            // without notifications.
            Value = value;
            if (_notifying)
                ValueUpdated?.Invoke(this, new CharacteristicUpdatedEventArgs(this));
        }
    }
}
