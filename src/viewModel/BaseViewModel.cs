/*
 * Base for view models: OnPropertyChanged raises PropertyChanged for the named property so
 * bindings refresh, and CanExcuted answers true for every argument.
 */
using System.ComponentModel;

namespace milaZa.viewModel
{
    public class BaseViewModel : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        public void OnPropertyChanged(string name)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }

        public bool CanExcuted(object obj)
        {
            return true;
        }
    }
}
