using System.ComponentModel;

namespace SydaRex.AudioCore
{
    public abstract class NotifyProperty : INotifyPropertyChanged
    {
        #region Implementation of INotifyPropertyChanged

        public event PropertyChangedEventHandler PropertyChanged;


        /// <summary>
        /// Notifies all Bindings attached to our object that a property has been changed.
        /// </summary>
        /// <param name="property"></param>
        public void RaisePropertyChanged(string property)
        {
            // Copying the delegate through ?. means a handler removed concurrently cannot cause a
            // null call; with no subscribers nothing is raised.
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(property));
        }


        #endregion
    }
}
