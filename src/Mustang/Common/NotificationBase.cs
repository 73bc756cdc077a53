using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace NORVOLOR.Mustang.Common
{
    /// <summary>
    /// Base for classes that tell listeners when one of their properties changes.
    /// </summary>
    public abstract class NotificationBase : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Raises PropertyChanged for the given property, by default the calling member.
        /// </summary>
        protected void RaisePropertyChanged([CallerMemberName] string propertyName = null)
        {
            this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
