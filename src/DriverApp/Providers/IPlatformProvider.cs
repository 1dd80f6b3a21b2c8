/*
 * Platform queries: simulator check, app version and build, database path.
 */
namespace DriverApp.Providers
{
    public interface IPlatformProvider
    {
        bool Simulator();
        string AppVersion();
        string AppBuild();

        string DBPath();
    }
}
