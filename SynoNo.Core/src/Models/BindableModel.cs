/*
 * Base class that lets binding listeners observe property changes through INotifyPropertyChanged.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace SynoNo.Core.Models
{
    public abstract class BindableModel : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// CallerMemberName supplies the calling property's name when a setter calls this with no
        /// argument.
        /// </summary>
        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
