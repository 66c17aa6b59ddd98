using System;
using System.IO;
using System.Runtime.CompilerServices;
using Xunit;

//the program keeps static state (singletons, the open task): one test at a time
[assembly: CollectionBehavior(DisableTestParallelization = true)]

internal static class TestData
{
	//the settings and PlayerPrefs of this test run, apart from the user's
	[ModuleInitializer]
	internal static void Initialize()
	{
		// The process ID in the folder name keeps two test runs going at once from sharing
		// settings.
		Environment.SetEnvironmentVariable("UNITY_DATA", Path.Combine(Path.GetTempPath(), "rplustask-tests-" + Environment.ProcessId));
	}
}
