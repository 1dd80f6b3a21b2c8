// Stand-in for the cargo app's Android launcher: creates DriverApp.App on the stand-in Forms host and takes a user's commands.
using FormsStandIn;

namespace FormsRunner
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            return FormsHost.Main(args, () => new DriverApp.App());
        }
    }
}
