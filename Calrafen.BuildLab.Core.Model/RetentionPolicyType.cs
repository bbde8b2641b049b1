namespace Calrafen.BuildLab.Core.Model
{
    /// <summary>
    /// Builds keeps the newest RetentionQuantity builds; Days keeps the builds of the last
    /// RetentionQuantity days.
    /// </summary>
    public enum RetentionPolicyType
    {
        Builds,
        Days
    }
}
