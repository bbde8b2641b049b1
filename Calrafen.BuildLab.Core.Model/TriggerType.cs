namespace Calrafen.BuildLab.Core.Model
{
    /// <summary>
    /// Stored by name in the database and parsed back with Enum.Parse.
    /// </summary>
    public enum TriggerType
    {
        CheckinInclude,
        CheckinExclude,
        Schedule
    }
}
