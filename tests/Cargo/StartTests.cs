using System;
using System.Collections.Generic;
using System.IO;
using FormsStandIn;
using Xunit;

namespace DriverApp.Tests.Cargo
{
    // The cargo app's start on the stand-in Forms host: the splash until OnStart, then the login page with the installed version.
    [Collection("cargo")]
    public class StartTests : CargoTests
    {
        public StartTests(CargoGateway gateway) : base(gateway)
        {
        }

        [Fact]
        public void StartShowsSplashThenLoginWithVersion()
        {
            // Only DBPath is given. The version and build passed to the host appear as "Version
            // 2.1 (57)".
            var host = new FormsHost(new Dictionary<string, object> { ["DBPath"] = Path.Combine(_folder, "DriverApp.db3") }, appVersion: "2.1", appBuild: "57");

            host.Create(() => new App());
            // Until Start runs, the screen shows only the splash page, which has an empty title.
            Assert.Equal("page SplashPage: ", host.Screen());

            Assert.Equal("", host.Start());
            Assert.Equal(new[] { "page LoginPage: Login", "  zalradex_logo.png", "  Version 2.1 (57)", "  [Start Shift]" },
                host.Screen().Split(Environment.NewLine));
            Assert.Empty(host.Errors);
        }
    }
}
