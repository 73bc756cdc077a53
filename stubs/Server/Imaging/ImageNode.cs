// Part of the stand-in acquisition server (stubs/Server), which plays the hardware box for the
// library's clients. It is not the product's server.
using System;
using System.Collections.Generic;
using System.Linq;
using NORVOLOR.Mustang.Acquisition.CommonData.Saturn.Acquisition;
using NORVOLOR.Mustang.Acquisition.Interfaces.Saturn.Imaging;
using NORVOLOR.Mustang.Acquisition.StandIn.Core;

namespace NORVOLOR.Mustang.Acquisition.StandIn.Imaging
{
    /// <summary>
    /// A node that acquires images, one acquisition at a time, and sends them through the data
    /// connection of the session that started it. Its acquisition state follows the acquisition.
    /// </summary>
    public abstract class ImageNode : Node
    {
        private readonly object syncObject = new object();
        private readonly List<string> dataClients = new List<string>();
        private ImageAcquisition acquisition;

        /// <summary>
        /// The ids that clients gave when their data connection connected.
        /// </summary>
        public IReadOnlyList<string> DataClients
        {
            get
            {
                lock (this.dataClients)
                {
                    return this.dataClients.ToList();
                }
            }
        }

        /// <summary>
        /// The number of frames an image acquisition takes.
        /// </summary>
        public int Frames { get; set; } = 2;

        protected abstract AcquisitionStates State { get; set; }

        /// <summary>
        /// Starts an acquisition with the settings in force; ignored while one runs.
        /// </summary>
        public void StartAcquisition(ImagingServerProxy proxy)
        {
            lock (this.syncObject)
            {
                if (this.State.HasFlag(AcquisitionStates.Acquiring))
                {
                    return;
                }

                this.State = AcquisitionStates.Acquiring;
                this.acquisition = this.NewAcquisition(proxy, this.Ended);
                this.acquisition?.Start();
            }
        }

        public void StopAcquisition()
        {
            ImageAcquisition running;
            lock (this.syncObject)
            {
                running = this.acquisition;
            }

            running?.Stop();
        }

        public bool TryPauseAcquisition() => this.Running(a => a.TryPause());

        public bool TryResumeAcquisition() => this.Running(a => a.TryResume());

        internal void AddDataClient(string clientId)
        {
            lock (this.dataClients)
            {
                this.dataClients.Add(clientId);
            }
        }

        /// <summary>
        /// The image acquisition to run with the settings in force, or null when the node acquires
        /// otherwise and sets its state back itself.
        /// </summary>
        protected abstract ImageAcquisition NewAcquisition(ImagingServerProxy proxy, Action ending);

        private void Ended()
        {
            lock (this.syncObject)
            {
                this.acquisition = null;
                this.State = AcquisitionStates.None;
            }
        }

        private bool Running(Func<ImageAcquisition, bool> request)
        {
            lock (this.syncObject)
            {
                return this.acquisition != null && request(this.acquisition);
            }
        }
    }
}
