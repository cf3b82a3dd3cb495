// Stand-in for MvvmGen.Events (MvvmGen is not served here): an in-process publish/subscribe hub.
// A registered subscriber receives every published event whose type it subscribes to through
// IEventSubscriber<TEvent>.
namespace MvvmGen.Events;

public interface IEventSubscriber<in TEvent>
{
    void OnEvent(TEvent eventData);
}

public interface IEventAggregator
{
    void Publish<TEvent>(TEvent eventToPublish);
    void RegisterSubscriber<TSubscriber>(TSubscriber subscriber) where TSubscriber : notnull;
    void UnregisterSubscriber<TSubscriber>(TSubscriber subscriber) where TSubscriber : notnull;
}

public class EventAggregator : IEventAggregator
{
    private readonly List<object> _subscribers = [];

    public void Publish<TEvent>(TEvent eventToPublish)
    {
        IEventSubscriber<TEvent>[] receivers;
        lock (_subscribers)
        {
            receivers = _subscribers.OfType<IEventSubscriber<TEvent>>().ToArray();
        }

        foreach (var receiver in receivers)
        {
            receiver.OnEvent(eventToPublish);
        }
    }

    public void RegisterSubscriber<TSubscriber>(TSubscriber subscriber) where TSubscriber : notnull
    {
        lock (_subscribers)
        {
            if (!_subscribers.Contains(subscriber))
            {
                _subscribers.Add(subscriber);
            }
        }
    }

    public void UnregisterSubscriber<TSubscriber>(TSubscriber subscriber) where TSubscriber : notnull
    {
        lock (_subscribers)
        {
            _subscribers.Remove(subscriber);
        }
    }
}
