namespace Calrafen.BuildLab.Core.Model
{
    /// <summary>
    /// The values equal the build store's BuildStatusId, which TeamBuild casts to this type;
    /// Any matches every status in a retention policy.
    /// </summary>
    public enum BuildStatus
    {
        Any = 0,
        InProgress = 1,
        Succeeded = 2,
        Failed = 3,
        Stopped = 4
    }
}
