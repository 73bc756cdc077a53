// Part of the stand-in acquisition server (stubs/Server), which plays the hardware box for the
// library's clients. It is not the product's server.
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.ServiceModel;
using NORVOLOR.Mustang.Acquisition.CommonData.Saturn.Ed;
using NORVOLOR.Mustang.Acquisition.CommonData.Saturn.Stream.FileSystem;
using NORVOLOR.Mustang.Acquisition.Interfaces.Saturn.Ed;
using NORVOLOR.Mustang.Acquisition.StandIn.Core;

namespace NORVOLOR.Mustang.Acquisition.StandIn.Ed
{
    /// <summary>
    /// One client session of the ED box: its data connection with the EdServerProxy that writes
    /// to it, and its acquisition. A new start ends the session's running acquisition. Requests
    /// the box cannot carry out are refused without a fault (Mono's clients cannot read typed
    /// faults): reading a missing calibration file gives null, stopping when nothing runs and
    /// deleting a missing file do nothing, pausing and resuming answer false, and reads and writes
    /// of the detector data segment are cut at its end.
    /// </summary>
    public sealed class EdService : PropertyBagService<EdNode>, IEdControl
    {
        private readonly object syncObject = new object();
        private EdServerProxy proxy;
        private EdAcquisition acquisition;

        public EdService()
        {
            OperationContext.Current.Channel.Closed += (sender, e) => this.Close();
            OperationContext.Current.Channel.Faulted += (sender, e) => this.Close();
        }

        public Uri FetchServerConnectionUri()
        {
            lock (this.syncObject)
            {
                var connection = NewDataConnection(OperationContext.Current.SessionId);
                this.proxy?.Dispose();
                this.proxy = new EdServerProxy(connection);
                return connection.ConnectionInfo.Uri;
            }
        }

        public void InitializeSerializer(byte version) => EdSerializerServerFactory.InitialiseSerializerInstance(version);

        public void ListenForPing()
        {
            // The data connection answers pings by itself.
        }

        public void StartAcquisition(EdSynchronizationMode synchronizationMode) => this.Start(() => EdAcquisition.StartSpectrum(this.Node, this.proxy));

        public void StartAdcSampleAcquisition(EdAdcSampleSelectMode adcSampleSelectMode, EdAdcSamplePeriod adcSamplePeriod, int numberOfSampleSets)
        {
            this.Start(() => EdAcquisition.StartAdcSamples(this.Node, this.proxy, adcSampleSelectMode, adcSamplePeriod, numberOfSampleSets));
        }

        public void StopAcquisition(EdStopMode stopMode)
        {
            lock (this.syncObject)
            {
                this.acquisition?.Stop();
            }
        }

        public bool TryPauseAcquisition()
        {
            lock (this.syncObject)
            {
                return this.acquisition?.TryPause() ?? false;
            }
        }

        public bool TryResumeAcquisition()
        {
            lock (this.syncObject)
            {
                return this.acquisition?.TryResume() ?? false;
            }
        }

        public Collection<string> ListCalibrationFiles() => this.Node.ListCalibrationFiles();

        public byte[] ReadCalibrationData(string fileName) => this.Node.ReadCalibrationFile(fileName);

        public void WriteCalibrationData(string fileName, byte[] data) => this.Node.WriteCalibrationFile(fileName, data);

        public void DeleteCalibrationData(string fileName) => this.Node.DeleteCalibrationFile(fileName);

        public DetectorDataStorageInfo GetDetectorDataStorageInfo() => this.Node.DetectorDataStorageInfo;

        public byte[] ReadDetectorData(uint startOffset, uint lengthBytes)
        {
            var store = this.Node.DetectorData;
            lock (store)
            {
                var start = (int)Math.Min(startOffset, (uint)store.Length);
                return store.Skip(start).Take((int)Math.Min(lengthBytes, (uint)(store.Length - start))).ToArray();
            }
        }

        public void WriteDetectorData(uint startOffset, byte[] data)
        {
            var store = this.Node.DetectorData;
            lock (store)
            {
                var start = (int)Math.Min(startOffset, (uint)store.Length);
                Array.Copy(data, 0, store, start, Math.Min(data.Length, store.Length - start));
            }
        }

        private void Start(Func<EdAcquisition> start)
        {
            lock (this.syncObject)
            {
                if (this.proxy == null)
                {
                    return;
                }

                this.acquisition?.Stop();
                this.acquisition = start();
            }
        }

        private void Close()
        {
            lock (this.syncObject)
            {
                this.acquisition?.Stop();
                this.proxy?.Dispose();
                this.proxy = null;
            }
        }
    }
}
