/*
 * Maps a build quality display string to the BuildQuality enum, which TeamBuild uses when it reads
 * build data.
 */
namespace Calrafen.BuildLab.Core.Model
{
    public static class EnumConverter
    {
        public static BuildQuality ConvertToBuildQuality(string s)
        {
            switch (s)
            {
                case "Unexamined":
                    return BuildQuality.Unexamined;
                case "Under Investigation":
                    return BuildQuality.UnderInvestigation;
                case "Released":
                    return BuildQuality.Released;
                case "Rejected":
                    return BuildQuality.Rejected;
                case "Ready for Initial Test":
                    return BuildQuality.ReadyforInitialTest;
                case "Ready for Deployment":
                    return BuildQuality.ReadyforDeployment;
                case "Initial Test Passed":
                    return BuildQuality.InitialTestPassed;
                case "Lab Test Passed":
                    return BuildQuality.LabTestPassed;
                case "UAT Passed":
                    return BuildQuality.UserAcceptanceTestsPassed;
                // Matching is exact and case-sensitive, and null or any other string lands here.
                // Such a build then passes only a retention policy whose quality is Any.
                default:
                    return BuildQuality.Any;
            }
        }
    }
}
