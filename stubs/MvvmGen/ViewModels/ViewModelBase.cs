// Stand-in for MvvmGen.ViewModels.ViewModelBase (MvvmGen is not served here): property change
// notification only.
using System.ComponentModel;

namespace MvvmGen.ViewModels;

public class ViewModelBase : INotifyPropertyChanged
{
    public event PropertyChangedEventHandler? PropertyChanged;

    protected virtual void OnPropertyChanged(string propertyName) =>
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
}
