// Stand-in for the Android device's launcher: starts driverApp.MainActivity and passes it the lines a person types.
using System;
using System.Threading;
using Android.Runtime;

static class Program
{
	static int Main (string[] args)
	{
		var runner = Runner.FromArgs (args, Console.Out);
		new Thread (() => { runner.Ended.WaitOne (); Environment.Exit (runner.ExitCode); }) { IsBackground = true }.Start ();
		runner.Start (typeof (driverApp.MainActivity));
		string line;
		while ((line = Console.ReadLine ()) != null && runner.Run (line))
		{
		}
		runner.Run ("quit");
		return runner.ExitCode;
	}
}
