using Prism.Events;

namespace TorviTix.GradskoOko.Mobile.Core.Events
{
    /// <summary>
    /// Carries whether the device has internet access after a change.
    /// </summary>
    public class ConnectivityChanged : PubSubEvent<bool>
    {
    }

    /// <summary>
    /// Raised when the comments of the open case were loaded or re-measured.
    /// </summary>
    public class CommentsReloaded : PubSubEvent
    {
    }
}
