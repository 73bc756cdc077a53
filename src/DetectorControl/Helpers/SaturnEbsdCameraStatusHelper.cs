using NORVOLOR.Mustang.Acquisition.CommonData.Saturn.PropertyBag;
using NORVOLOR.Mustang.Acquisition.Interfaces.Saturn.Common;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace NORVOLOR.Mustang.Acquisition.Interfaces.Saturn.DetectorControl.Helpers
{
    public sealed class SaturnEbsdCameraStatusHelper : IDisposable
    {
        private SaturnDetectorControlClient detectorControlClient;
        private readonly Dictionary<SaturnPropertyAsString, PropertyObjectInfo> properties;

        public SaturnEbsdCameraStatusHelper(SaturnDetectorControlClient detectorControlClient)
        {
            this.detectorControlClient = detectorControlClient ?? throw new ArgumentNullException(nameof(detectorControlClient));

            this.properties = new Dictionary<SaturnPropertyAsString, PropertyObjectInfo>();

            // Picks non-streaming properties whose root is "Camera" and whose child path starts
            // with "Status", matched ignoring case.
            var cameraStatusProperties = this.detectorControlClient.PropertyBag.GetAvailableObjects()
                .Where(p => p.FullPath.RootPath.Equals("Camera", StringComparison.OrdinalIgnoreCase) 
                    && p.FullPath.ChildPath.StartsWith("Status", StringComparison.OrdinalIgnoreCase) 
                    && p.RetrivalType != PropertyObjectStorageType.Streaming);

            foreach (PropertyObjectInfo i in cameraStatusProperties)
            {
                // Hands each entry this helper's formatter, so its value is read from the bag on
                // demand instead of being cached.
                this.properties.Add(new SaturnPropertyAsString(i.DisplayName, (string)i.FullPath, i.Units, GetPropertyValueAsString), i);
            }

            this.detectorControlClient.PropertyBag.PropertyChanged += DetectorControlPropertyBag_PropertyChanged;
        }

        private void DetectorControlPropertyBag_PropertyChanged(object sender, PropertyObjectChangedEventArgs e)
        {
            // Paths that match no key give a default pair with a null Key, so changes to other
            // properties are ignored.
            var pair = this.properties.SingleOrDefault(p => p.Key.FullPath == e.FullPath);
            pair.Key?.OnPropertyChanged();
        }

        private void Dispose(bool disposing)
        {
            if(disposing && this.detectorControlClient != null)
            {
                this.detectorControlClient.PropertyBag.PropertyChanged -= DetectorControlPropertyBag_PropertyChanged;
                this.detectorControlClient = null;
            }
        }

        private string GetPropertyValueAsString(SaturnPropertyAsString saturnPropertyAsString)
        {
            if(saturnPropertyAsString == null)
            {
                throw new ArgumentNullException(nameof(saturnPropertyAsString));
            }

            var client = this.detectorControlClient;
            // After Dispose the client is null, so values read as empty text instead of throwing.
            if(client == null)    
            {
                return string.Empty;
            }

            object value = client.PropertyBag.GetValue<object>(new PropertyPath(saturnPropertyAsString.FullPath));
            if(value == null)
            {
                return string.Empty;
            }

            var formatValue = value as System.IFormattable;
            if(formatValue != null)
            {
                var propInfo = this.properties[saturnPropertyAsString];
                var prefix = string.Empty;
                // Hexadecimal formats ("X", "x2" and so on) get a "0x" prefix; for example 255
                // with "X4" gives "0x00FF".
                if (!string.IsNullOrWhiteSpace(propInfo.FormatString) && propInfo.FormatString.StartsWith("X", StringComparison.OrdinalIgnoreCase))
                {
                    prefix = "0x";
                }

                return prefix + formatValue.ToString(propInfo.FormatString, null);
            }

            return value.ToString();
        }

        /// <summary>
        /// Returns a new snapshot list on every call.
        /// </summary>
        public ReadOnlyCollection<SaturnPropertyAsString> Properties { get => this.properties.Keys.ToList().AsReadOnly(); }

        #region IDisposable Support

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        #endregion
    }
}
