using System.IO;
using lordaTia;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Brings every test to the same start: no per-machine copy of the settings file.
/// </summary>
static class Stage
{
    static Stage()
    {
        File.Delete(Path.Combine(ApplicationSettings.RoamingUserConfigPath, ApplicationSettings.ConfigFilename));
    }

    public static void Ready() { }
}
