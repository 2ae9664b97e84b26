#region Using Directives

using System.ComponentModel;

#endregion

namespace IxdeRio.Wpf.Common.Mvvm.ViewModel;

/// <summary>
/// Base class of the view models: raises PropertyChanged.
/// </summary>
public class ViewModelBase : INotifyPropertyChanged
{
    public event PropertyChangedEventHandler PropertyChanged;

    protected virtual void OnPropertyChanged(string propertyName) =>
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
}
