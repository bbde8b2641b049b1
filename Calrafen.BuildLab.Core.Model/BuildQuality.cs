namespace Calrafen.BuildLab.Core.Model
{
    /// <summary>
    /// Build qualities as EnumConverter maps them; Any matches every quality.
    /// </summary>
    public enum BuildQuality
    {
        Any,
        Unexamined,
        UnderInvestigation,
        Released,
        Rejected,
        ReadyforInitialTest,
        ReadyforDeployment,
        InitialTestPassed,
        LabTestPassed,
        UserAcceptanceTestsPassed
    }
}
