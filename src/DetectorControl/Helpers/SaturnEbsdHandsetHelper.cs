using NORVOLOR.Mustang.Acquisition.CommonData.Saturn.DetectorControl;
using NORVOLOR.Mustang.Acquisition.CommonData.Saturn.Ebsd;
using NORVOLOR.Mustang.Acquisition.CommonData.Saturn.PropertyBag;
using NORVOLOR.Mustang.Acquisition.CommonData.Saturn.SystemControl.Io;

using System;

namespace NORVOLOR.Mustang.Acquisition.Interfaces.Saturn.DetectorControl.Helpers
{
    /// <summary>
    /// Helper Class to interface with the Ebsd Handset
    /// </summary>
    public class SaturnEbsdHandsetHelper : IDisposable
    {
        private static readonly PropertyPath handsetPath = PropertyPath.Create<string>("Handset");
        private SaturnDetectorControlClient detectorControlClient;

        public SaturnEbsdHandsetHelper(SaturnDetectorControlClient detectorControlClient)
        {
            this.detectorControlClient = detectorControlClient;
        }

        /// <summary>
        /// Gets a value indicating whether a handset has been paired with the xBot
        /// </summary>
        public bool HasHandset
        {
            get
            {
                // A handset counts only when it is paired and the detector is not being driven by
                // the xBot.
                return detectorControlClient.PropertyBag.GetValue<DetectorControlPropertyId, bool>(DetectorControlPropertyId.HandsetPaired)
                    && ! detectorControlClient.PropertyBag.GetValue<DetectorControlPropertyId, bool>(DetectorControlPropertyId.DetectorDrivenByXbot);
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether insertion is allowed by the handset
        /// </summary>
        public bool HandsetInsertionAllowed
        {
            get
            {
                return detectorControlClient.PropertyBag.GetValue<EbsdHandsetPropertyId, bool>(handsetPath, EbsdHandsetPropertyId.HandsetDnInsertionRequest);
            }

            set
            {
                detectorControlClient.PropertyBag.SetValue(handsetPath, EbsdHandsetPropertyId.HandsetDnInsertionRequest, value);
            }
        }

        /// <summary>
        /// Gets or sets the power state of the handset
        /// </summary>
        public IoState HandsetPower
        {
            get
            {
                // Bags without the power property read as Low instead of failing.
                if (!HasHandsetPower)
                {
                    return IoState.Low;
                }

                return detectorControlClient.PropertyBag.GetValue<EbsdHandsetPropertyId, IoState>(handsetPath, EbsdHandsetPropertyId.ProtocolHandsetPowerEnable);
            }
            set
            {
                // Writing is refused when the power property is not present, unlike the getter,
                // which falls back to Low.
                if (!HasHandsetPower)
                {
                    throw new InvalidOperationException("Cannot control handset power");
                }

                detectorControlClient.PropertyBag.SetValue(handsetPath, EbsdHandsetPropertyId.ProtocolHandsetPowerEnable, value);
            }
        }

        /// <summary>
        /// Gets a value indicating whether the handset power can be controlled
        /// </summary>
        public bool HasHandsetPower
        {
            get
            {
                return detectorControlClient.PropertyBag.Contains(PropertyPath.Create<EbsdHandsetPropertyId>(handsetPath, EbsdHandsetPropertyId.ProtocolHandsetPowerEnable));
            }
        }

        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Only drops the reference; the client is owned by the caller and is not disposed
                // here, and any member used after this throws.
                detectorControlClient = null;
            }
        }

        #region IDisposable Support

        /// <summary>
        /// Disposes the current IDisposable object
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        #endregion
    }
}
