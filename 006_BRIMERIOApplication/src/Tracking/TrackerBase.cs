using System.ComponentModel;
using System.Globalization;
using BRIMERIO.PublicModels.Notification;

namespace BRIMERIO.Application.Tracking;

/// <summary>
/// Records the properties of a tracking model that change between StartTracking and
/// StopTracking: each change puts the property name and its new value into SignalREvent.Changes,
/// so a property changed twice holds its last value.
/// </summary>
public abstract class TrackerBase
{
    private readonly INotifyPropertyChanged _model;

    protected TrackerBase(INotifyPropertyChanged model)
    {
        _model = model;
    }

    public SignalREvent SignalREvent { get; protected set; } = null!;

    public void StartTracking()
    {
        _model.PropertyChanged -= OnPropertyChanged;
        _model.PropertyChanged += OnPropertyChanged;
    }

    public void StopTracking()
    {
        _model.PropertyChanged -= OnPropertyChanged;
    }

    private void OnPropertyChanged(object? sender, PropertyChangedEventArgs e)
    {
        if (string.IsNullOrEmpty(e.PropertyName))
            return;
        var value = sender?.GetType().GetProperty(e.PropertyName)?.GetValue(sender);
        SignalREvent.Changes[e.PropertyName] = Convert.ToString(value, CultureInfo.InvariantCulture) ?? string.Empty;
    }
}
