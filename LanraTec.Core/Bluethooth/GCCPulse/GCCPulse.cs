/*
 * Runs command exchanges with a GCCPulse device over Bluetooth LE. Each public Try* method turns
 * its optional token into a CancellationToken and hands one worker to ScanAndConnectToSendCommand,
 * which scans with the identifier filter, connects, and then runs the worker. Each worker looks up
 * the service and its TX/RX characteristics, subscribes to RX notifications and sends commands
 * through SendCommand, which writes to TX and spins until the RX handler has stored a reply in
 * currentdata. The fields device, service, RX, TX, currentdata, waitingForData and AbortAwaiters
 * are shared by these steps, and PrepareNextAction resets them at the end of each worker path.
 * Failures come back as response objects built from a message, not as exceptions, because the Try*
 * methods catch what escapes.
 */
using Acr.UserDialogs;
using MvvmCross;
using Plugin.BLE;
using Plugin.BLE.Abstractions;
using Plugin.BLE.Abstractions.Contracts;
using Plugin.BLE.Abstractions.EventArgs;
using LanraTec.Core.Bluethooth.GCCPulse.Interfaces;
using LanraTec.Core.Bluethooth.GCCPulse.Models;
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace LanraTec.Core.Bluethooth.GCCPulse
{
    public class GCCPulse
    {
        public const string DescriptorRx = "0002902-0000-1000-8000-00805F9b34FB";
        public const string CharacteristicRX = "00005303-0000-0041-4C50-574953450000";
        public const string CharacteristicTX = "00005302-0000-0041-4C50-574953450000";
        /// <summary>
        /// Every scan passes this as its only service UUID, and PrepareServicesAndCharacteristics
        /// looks it up on the connected device before fetching the TX and RX characteristics.
        /// </summary>
        public const string Service = "00005301-0000-0041-4C50-574953450000";
        IAdapter adapter;
        IBluetoothLE ble;
        IDevice device;
        IGCCPulseDeviceCommonsInterface commons;
        ICharacteristic RX;
        ICharacteristic TX;
        IService service;
        /// <summary>
        /// Set by SendCommand just before writing and cleared once the wait ends, so RX
        /// notifications that arrive outside that window are dropped.
        /// </summary>
        bool waitingForData;
        /// <summary>
        /// Set by PrepareNextAction to make a running WaitUntil spin stop early and return false.
        /// WaitUntil clears it when a wait starts and again after it has seen it.
        /// </summary>
        bool AbortAwaiters;

        public System.Action<IDevice> OnDiscoveredDevice;
        /// <summary>
        /// The last RX payload. SendCommand's wait ends when this becomes non-null, and SendCommand
        /// resets it after parsing so the next command waits for a fresh reply.
        /// </summary>
        byte[] currentdata;
        /// <summary>
        /// When non-empty, discovered devices become the target instead of being reported to
        /// OnDiscoveredDevice. Connect overwrites it with the identifier of the device it has just
        /// connected to.
        /// </summary>
        public string DeviceIdentifier = "";
        public Action OnDeviceConnectedtoSendData;
        public Action OnFirstCommandSent;
        /// <summary>
        /// Arguments are the fraction done, the current step and the total steps, where each
        /// requested day counts as 25 steps.
        /// </summary>
        public Action<float, int, int> OnDataProgressChange;

        /// <summary>
        /// Milliseconds that SendCommand waits for a reply to one command.
        /// </summary>
        int DataTimeout = 10000;
        /// <summary>
        /// Write-only. A device set here makes ScanWithfilter skip scanning, until
        /// PrepareNextAction sets device back to null.
        /// </summary>
        public IDevice SetDevice
        {
            set
            {
                device = value;
            }
        }

        private void RXCharacteristicUpdated(object? obj, CharacteristicUpdatedEventArgs args)
        {
            if (waitingForData)
            {
                currentdata = args.Characteristic.Value;
            }
        }

        /// <summary>
        /// One-shot handler attached by ScanFordevices. It detaches itself and, while device is
        /// still null, starts ScanFordevices again, which attaches it again, so scanning repeats
        /// until a device is stored or AbortScan detaches the handler.
        /// </summary>
        private void OnScanTimeOutElapsed(object? obj, EventArgs args)
        {
            adapter.ScanTimeoutElapsed -= OnScanTimeOutElapsed;
            if (device == null)
            {
                ScanFordevices();
                return;
            }
        }
        /// <summary>
        /// Unlike OnScanTimeOutElapsed, this stays attached and restarts the filtered scan on each
        /// timeout while device is null. It detaches itself only once a device is stored, and
        /// ScanWithfilter also detaches it after its wait.
        /// </summary>
        private void OnScanTimeOutTryConnectElapsed(object? obj, EventArgs args)
        {
            if (device == null)
                adapter.StartScanningForDevicesAsync(new Guid[] { new Guid(Service) }, (x) => { return DeviceFilterFunction(x); });
            else
            {
                adapter.ScanTimeoutElapsed -= OnScanTimeOutTryConnectElapsed;
            }
        }

        /// <summary>
        /// During ScanWithfilter the adapter reports only devices that pass DeviceFilterFunction,
        /// so with an identifier set the first report becomes the target and ends ScanWithfilter's
        /// wait. Without an identifier, devices are only passed on to the caller.
        /// </summary>
        private void OnDeviceDiscovered(object? obj, DeviceEventArgs args)
        {

            if (!string.IsNullOrEmpty(this.DeviceIdentifier))
            {
                device = args.Device;
            }
            else
            {
                OnDiscoveredDevice?.Invoke(args.Device);
            }

        }

        /// <summary>
        /// The IGCCPulseDeviceCommonsInterface singleton must already be registered in the
        /// MvvmCross IoC container. Each instance attaches its own DeviceDiscovered handler to the
        /// shared adapter.
        /// </summary>
        public GCCPulse(string DeviceIdentifier = null)
        {
            this.DeviceIdentifier = DeviceIdentifier;
            ble = CrossBluetoothLE.Current;
            adapter = CrossBluetoothLE.Current.Adapter;
            commons = Mvx.IoCProvider.GetSingleton<IGCCPulseDeviceCommonsInterface>();
            adapter.DeviceDiscovered += OnDeviceDiscovered;

            // Default progress handler, which logs to the console. Callers can add their own
            // handlers with +=.
            this.OnDataProgressChange += (p, cur, max) =>
            {
                Console.WriteLine($"Executando: {p * 100}% Concluido {cur}/{max}{Environment.NewLine}");
            };

        }

        /// <summary>
        /// Procura por dispositivos GCCPULSE
        /// </summary>
        /// <returns></returns>
        public async Task ScanFordevices()
        {
            // The handler is attached before scanning starts so the timeout of this scan already
            // reaches it.
            adapter.ScanTimeoutElapsed += OnScanTimeOutElapsed;


            await adapter.StartScanningForDevicesAsync(new Guid[] { new Guid(Service) });
        }

        /// <summary>
        /// Aborta processo de busca
        /// </summary>
        /// <returns></returns>
        public async Task AbortScan()
        {
            // The handlers are detached only when a scan is running, so they stay attached if the
            // adapter has already stopped.
            if (adapter.IsScanning)
            {
                await adapter.StopScanningForDevicesAsync();
                adapter.ScanTimeoutElapsed -= OnScanTimeOutTryConnectElapsed;
                adapter.ScanTimeoutElapsed -= OnScanTimeOutElapsed;
            }
        }


        /// <summary>
        /// Filtra dispositivo GCCPULSE por um identificador unico
        /// </summary>
        /// <param name="device"></param>
        /// <returns></returns>
        private bool DeviceFilterFunction(IDevice device)
        {
            // An empty identifier accepts every device. Otherwise the platform-specific commons
            // service decides by comparing the identifier with the native device.
            return string.IsNullOrEmpty(DeviceIdentifier) || commons.FilterDevicebyIdentifier(this.DeviceIdentifier, device.NativeDevice);
        }

        /// <summary>
        /// prepara servicos e caractrisiticas necessarias para comunciacao com o dispositivo
        /// </summary>
        /// <returns></returns>
        private async Task<bool> PrepareServicesAndCharacteristics()
        {
            // Returns true only when the service and both characteristics were found and RX
            // updates have started. If a piece is missing, it tears everything down through
            // PrepareNextAction. If an exception is thrown, it only logs it, and the calling
            // worker then runs PrepareNextAction itself.
            try
            {
                service = await device.GetServiceAsync(new Guid(Service));
                if (service != null)
                {
                    this.TX = await service.GetCharacteristicAsync(new Guid(CharacteristicTX));
                    this.RX = await service.GetCharacteristicAsync(new Guid(CharacteristicRX));

                    if (TX != null && RX != null)
                    {
                        // The handler is attached before StartUpdatesAsync, so the first
                        // notification already has a handler to receive it.
                        this.RX.ValueUpdated += RXCharacteristicUpdated;
                        await this.RX.StartUpdatesAsync();
                        return true;
                    }
                    else
                    {
                        await PrepareNextAction();
                        return false;
                    }
                }
                else
                {
                    await PrepareNextAction();
                    return false;
                }

            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
                return false;
            }

        }

        /// <summary>
        /// tenta limpar dados de comunicação pra comandos futuros, com ou sem erro.
        /// </summary>
        /// <returns></returns>
        private async Task<bool> PrepareNextAction()
        {
            // Order matters. AbortAwaiters is set first so any pending WaitUntil returns false,
            // then scanning stops, RX updates stop and the handler is detached, and finally the
            // service and device are released. An exception returns false and skips the remaining
            // steps.
            try
            {
                this.AbortAwaiters = true;
                if (adapter.IsScanning)
                {
                    await adapter.StopScanningForDevicesAsync();
                }

                if (this.RX != null)
                {
                    await this.RX.StopUpdatesAsync();
                    this.RX.ValueUpdated -= RXCharacteristicUpdated;
                    this.RX = null;
                }

                this.TX = null;



                if (service != null)
                {
                    service.Dispose();
                    service = null;
                }

                if (device != null)
                {
                    // A device that is not connected is only disposed.
                    if (adapter.ConnectedDevices.Contains(device))
                        await adapter.DisconnectDeviceAsync(device);
                    device.Dispose();
                    // With device null, the next ScanAndConnectToSendCommand has to scan again,
                    // even for a device that was supplied through SetDevice.
                    device = null;
                }
                return true;
            }
            catch (Exception ex)
            {
                return false;
            }

        }

        /// <summary>
        /// Sends only the reset-time command. PrepareNextAction runs on both the success path and
        /// the failure path before the response is returned.
        /// </summary>
        private async Task<GCCPulseBLEResetTimeResponse> ChangeMode()
        {

            GCCPulseBLEResetTimeResponse? timeResetresponse = default;
            if (await PrepareServicesAndCharacteristics())
            {
                timeResetresponse = await SendCommand<GCCPulseBLEResetTimeResponse>(GCCPulseCommandBuilder.ResetBLETime());
            }
            else
            {
                timeResetresponse = new GCCPulseBLEResetTimeResponse("Erro ao tentar obter Serviços e caractrísticas do dispositivo!");
            }

            await PrepareNextAction();

            return timeResetresponse;
        }
        /// <summary>
        /// Sends reset-time, then the summary, then intensity requests until the report says it is
        /// done. Every exit, whether success, a failed step or an exception, runs PrepareNextAction
        /// before returning.
        /// </summary>
        private async Task<GCCPulseBLEDeviceIntensityDataReport> GetDeviceIntensityData()
        {

            if (await PrepareServicesAndCharacteristics())
            {

                var timeResetresponse = await SendCommand<GCCPulseBLEResetTimeResponse>(GCCPulseCommandBuilder.ResetBLETime());

                if (timeResetresponse != default && timeResetresponse.Sucess)
                {
                    var bleresponse = await SendCommand<GCCPulseBLEGetSummaryResponse>(GCCPulseCommandBuilder.GetSummary());
                    // A summary with zero days produces the summary error, so no intensity request
                    // is made for an empty device.
                    if (bleresponse != null && bleresponse.Sucess && bleresponse.NumberofDays > 0)
                    {

                        GCCPulseBLEDeviceIntensityDataReport reportData = new GCCPulseBLEDeviceIntensityDataReport(bleresponse);

                        // Raised once, just before the first intensity request.
                        this.OnFirstCommandSent?.Invoke();
                        while (reportData.HasCommand())
                        {
                            try
                            {
                                var stepData = await SendCommand<GCCPulseBLEResponseIntensityRecord>(reportData.GetNextCommand());
                                if (stepData != null && stepData.Sucess)
                                {
                                    reportData.ParseContent(stepData);
                                    // The values are read after ParseContent has advanced the
                                    // counters. For example, with RequiredDayCount 2,
                                    // NumberOfRequiredDays 1 and CurrentHourRequest 10, done is
                                    // (2−1)*25+10 = 35, the total is 2*25 = 50, and the fraction
                                    // is 0.7.
                                    this.OnDataProgressChange?.Invoke(((float)(((reportData.RequiredDayCount - reportData.NumberOfRequiredDays) * 25) + reportData.CurrentHourRequest)) / (reportData.RequiredDayCount * 25), (reportData.RequiredDayCount - reportData.NumberOfRequiredDays) * 25 + reportData.CurrentHourRequest, (reportData.RequiredDayCount * 25));
                                }
                                else
                                {
                                    await PrepareNextAction();
                                    return new GCCPulseBLEDeviceIntensityDataReport("Erro ao tentar Obter Dados do Dispositivo!");
                                }
                            }
                            catch (Exception exc)
                            {
                                await PrepareNextAction();
                                return new GCCPulseBLEDeviceIntensityDataReport("Erro ao tentar Obter Dados do Dispositivo!", exc);
                            }
                        }
                        await PrepareNextAction();
                        return reportData;
                    }
                    else
                    {
                        await PrepareNextAction();
                        return new GCCPulseBLEDeviceIntensityDataReport("Erro ao tentar Obter summary do Dispositivo!");
                    }
                }
                else
                {
                    await PrepareNextAction();
                    return new GCCPulseBLEDeviceIntensityDataReport("Erro ao tentar Inicializar comunicação com o dispositivo!");
                }
            }
            else
            {
                await PrepareNextAction();
                return new GCCPulseBLEDeviceIntensityDataReport("Erro ao tentar obter Serviços e caractrísticas do dispositivo!");
            }

        }

        /// <summary>
        /// Sends reset-time, then the summary, then one steps page at index NumberofDays−1, so a
        /// summary of 3 days requests index 2. The NumberofDays &gt; 0 check keeps the byte cast
        /// from wrapping a negative index.
        /// </summary>
        private async Task<GCCPulseBLEGetStepsPageResponse> RunDeviceDataExtraction()
        {
            if (await PrepareServicesAndCharacteristics())
            {
                var timeResetresponse = await SendCommand<GCCPulseBLEResetTimeResponse>(GCCPulseCommandBuilder.ResetBLETime());

                if (timeResetresponse != default && timeResetresponse.Sucess)
                {
                    var bleresponse = await SendCommand<GCCPulseBLEGetSummaryResponse>(GCCPulseCommandBuilder.GetSummary());
                    if (bleresponse != null && bleresponse.Sucess && bleresponse.NumberofDays > 0)
                    {
                        var steps = await SendCommand<GCCPulseBLEGetStepsPageResponse>(GCCPulseCommandBuilder.GetStepsByindex((byte)(bleresponse.NumberofDays - 1)));
                        if (steps != null && steps.Sucess)
                        {
                            await PrepareNextAction();
                            return steps;
                        }
                        else
                        {
                            await PrepareNextAction();
                            return new GCCPulseBLEGetStepsPageResponse("Erro ao tentar Obter Dados do Dispositivo!");
                        }
                    }
                    else
                    {
                        await PrepareNextAction();
                        return new GCCPulseBLEGetStepsPageResponse("Erro ao tentar Obter summary do Dispositivo!");
                    }
                }
                else
                {
                    await PrepareNextAction();
                    return new GCCPulseBLEGetStepsPageResponse("Erro ao tentar Inicializar comunicação com o dispositivo!");
                }
            }
            else
            {
                await PrepareNextAction();
                return new GCCPulseBLEGetStepsPageResponse("Erro ao tentar obter Serviços e caractrísticas do dispositivo!");
            }

        }

        /// <summary>
        /// Processa data de acordo com o timeout.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="command">comando que ira ser enviado ao dispositivo</param>
        /// <returns>dados recebidos em formato de modelo</returns>
        public async Task<T> SendCommand<T>(byte[] command) where T : GCCPulseBLEResponse
        {
            // waitingForData is set before the write so a reply that arrives quickly is still
            // captured. A timeout, an abort or an exception all produce a T built from its
            // (string, Exception) constructor, so every T used here needs one.
            try
            {
                waitingForData = true;
                await TX.WriteAsync(command);

                // False means either the DataTimeout elapsed or PrepareNextAction set
                // AbortAwaiters, for example after cancellation.
                if (await WaitUntil(() => currentdata != null, DataTimeout))
                {
                    waitingForData = false;
                    // Parsing is done by T's byte[] constructor, through
                    // GCCPulseDataReceiver.ReadData.
                    T readdata = GCCPulseDataReceiver.ReadData<T>(currentdata);
                    // Reset so the next command's wait does not end on this reply.
                    this.currentdata = default;
                    return readdata;
                }
                else
                {
                    waitingForData = false;
                    return (T)Activator.CreateInstance(typeof(T), "Erro ao Enviar Comando!", null);
                }
            }
            catch (Exception ex)
            {
                waitingForData = false;
                return (T)Activator.CreateInstance(typeof(T), "Erro ao Enviar Comando!", ex);
            }
        }

        ///<summary>
        /// Aguarda enquanto o predicado for false, por padrao, aguarda 5 segundos
        /// </summary>
        private async Task<bool> WaitUntil(Func<bool> predicate, int millisecondsTimeout = 5000)
        {
            // SpinWait.SpinUntil runs on a separate task, so the awaiting caller's thread is not
            // blocked. The result is the predicate outcome within the timeout, but it is false
            // whenever AbortAwaiters became true, and the flag is cleared after an abort.
            return await Task.Factory.StartNew(() =>
            {
                this.AbortAwaiters = false;

                bool result = (SpinWait.SpinUntil(() =>
                {
                    return predicate.Invoke() || this.AbortAwaiters;
                }, millisecondsTimeout));

                if (this.AbortAwaiters)
                {
                    this.AbortAwaiters = false;
                    return false;
                }

                return result;

            }).ConfigureAwait(false);
        }

        /// <summary>
        /// Returns true when the device is already connected, or when a new connection shows up in
        /// ConnectedDevices. It returns false for a null device or any exception. The device
        /// identifier is recorded only after a new connection.
        /// </summary>
        private async Task<bool> Connect()
        {
            try
            {
                if (device != null)
                {
                    if (!adapter.ConnectedDevices.Contains(device))
                    {
                        await adapter.ConnectToDeviceAsync(device);

                        if (adapter.ConnectedDevices.Contains(device))
                        {
                            this.DeviceIdentifier = this.commons.GetDeviceIdentifier(device.NativeDevice);
                            return true;
                        }
                        else
                        {
                            return false;
                        }
                    }

                    return true;
                }
                else
                {
                    return false;
                }

            }
            catch (Exception ex)
            {
                return false;
            }
        }

        /// <summary>
        /// Without a stored device, it runs a filtered scan whose timeout handler restarts the
        /// scan, and it waits up to 20000 ms for OnDeviceDiscovered to store a device. It then
        /// stops scanning and detaches the handler whatever the outcome.
        /// </summary>
        private async Task<bool> ScanWithfilter()
        {

            try
            {
                if (device == null)
                {
                    adapter.ScanTimeoutElapsed += OnScanTimeOutTryConnectElapsed;
                    await adapter.StartScanningForDevicesAsync(new Guid[] { new Guid(Service) }, (x) => { return DeviceFilterFunction(x); });

                    bool result = await WaitUntil(() =>
                    {
                        return device != null;
                    }, 20000);


                    await adapter.StopScanningForDevicesAsync();
                    adapter.ScanTimeoutElapsed -= OnScanTimeOutTryConnectElapsed;
                    return result;
                }
                else
                {
                    return true;
                }
            }
            catch (Exception ex)
            {
                System.Console.WriteLine(ex.Message);
                return false;
            }
        }



        /// <summary>
        /// Tenta conectar ao dispositovo e solita intensidade de passos
        /// </summary>
        /// <returns></returns>
        public async Task<GCCPulseBLEDeviceIntensityDataReport> TryGetIntensity(object? token = null)
        {
            // Only a CancellationToken is used. Any other value, or null, leaves the default
            // token, which never cancels.
            CancellationToken cancellationToken = default;
            if (token is CancellationToken tokenc)
            {
                cancellationToken = tokenc;
            }

            try
            {
                return await ScanAndConnectToSendCommand(GetDeviceIntensityData, cancellationToken);
            }
            catch (Exception ex)
            {
                await PrepareNextAction();
                return new GCCPulseBLEDeviceIntensityDataReport("Erro ao Tentar comunicar com dipositivo!", ex);
            }

        }
        /// <summary>
        /// Raises OnDeviceConnectedtoSendData right before the worker runs. After that the worker
        /// does its own cleanup, while the scan and connect failure paths clean up here and build T
        /// from its (string, Exception) constructor.
        /// </summary>
        async Task<T> ScanAndConnectToSendCommand<T>(Func<Task<T>> task, CancellationToken Token) where T : GCCPulseBLEResponse
        {
            // On cancellation, PrepareNextAction sets AbortAwaiters and releases the device, so a
            // pending wait returns false and the worker ends with an error response.
            Token.Register(() => { PrepareNextAction(); });
            if (await ScanWithfilter())
            {
                if (await Connect())
                {
                    this.OnDeviceConnectedtoSendData?.Invoke();
                    return await task.Invoke().ConfigureAwait(false);
                }
                else
                {
                    await PrepareNextAction();
                    return (T)Activator.CreateInstance(typeof(T), "Erro ao tentar Conectar ao dispositivo!", null);
                }
            }
            else
            {
                await PrepareNextAction();
                return (T)Activator.CreateInstance(typeof(T), "Dispositivo não encontrado!", null);
            }

        }


        /// <summary>
        /// Tenta conectar ao dispositovo e solita leitura de passos
        /// </summary>
        /// <returns></returns>
        public async Task<GCCPulseBLEGetStepsPageResponse> TryConnectAndExtractDataAsync(object? token = null)
        {
            // Same token handling as TryGetIntensity.
            CancellationToken cancellationToken = default;
            if (token is CancellationToken tokenc)
            {
                cancellationToken = tokenc;
            }

            try
            {
                return await ScanAndConnectToSendCommand(RunDeviceDataExtraction, cancellationToken);
            }
            catch (Exception ex)
            {
                await PrepareNextAction();
                return new GCCPulseBLEGetStepsPageResponse("Erro ao Tentar comunicar com dipositivo!");
            }

        }

        /// <summary>
        /// Tenta mudar o modo de uso do equipamento, limpando todos os dados incluindo SDC.
        /// </summary>
        /// <returns></returns>
        public async Task<GCCPulseBLEResetTimeResponse> TryConnectAndChangemode(object? token = null)
        {
            // Same token handling as TryGetIntensity. The worker sends only the reset-time
            // command.
            CancellationToken cancellationToken = default;
            if (token is CancellationToken tokenc)
            {
                cancellationToken = tokenc;
            }

            try
            {
                return await ScanAndConnectToSendCommand(ChangeMode, cancellationToken);
            }
            catch (Exception ex)
            {
                await PrepareNextAction();
                return new GCCPulseBLEResetTimeResponse("Erro ao Tentar comunicar com dipositivo!");
            }

        }


    }
}
