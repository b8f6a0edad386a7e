/*
 * Declares Prism pub/sub event types whose payload is a single bool or int. Code that publishes
 * and code that subscribes get the same event object through Prism's event aggregator by its type,
 * and pass the new value through it.
 */
using Prism.Events;

namespace JALMERA.GlobalResources.Events
{
    public sealed class UseMetricUnitsChangedEvent : PubSubEvent<bool> { }

    public sealed class UseLiveDataChangedEvent : PubSubEvent<bool> { }

    public sealed class UseTrackMapChangedEvent : PubSubEvent<bool> { }

    public sealed class TimingScreenFontSizeChangedEvent : PubSubEvent<int> { }

    public sealed class TimingScreenRowSpacingChangedEvent : PubSubEvent<int> { }

    /// <summary>
    /// Each overlay coordinate and size has its own event, so a subscriber receives one int per
    /// change, not a combined rectangle.
    /// </summary>
    public sealed class OverlayXChangedEvent : PubSubEvent<int> { }

    public sealed class OverlayYChangedEvent : PubSubEvent<int> { }

    public sealed class OverlayWidthChangedEvent : PubSubEvent<int> { }

    public sealed class OverlayHeightChangedEvent : PubSubEvent<int> { }

    public sealed class ShowOverlayAreaChangedEvent : PubSubEvent<bool> { }
}
