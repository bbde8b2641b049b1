namespace Calrafen.BuildLab.Core.Model
{
    /// <summary>
    /// The events written to the build log and sent to subscribers.
    /// </summary>
    public enum EventType
    {
        Delete,
        Checkin,
        BuildCompletion,
        Queued,
        BuildStarted,
        BuildStartFailed
    }
}
