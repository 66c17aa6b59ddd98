using System.Diagnostics;
using System.IO;

//Asks the updater program beside the application whether a newer version exists: asked with "check", it exits
//with 1 when there is one and 0 when there is none. Without the updater nothing can be asked.
public class UpdateCheck
{
	public enum UpdateCondition
	{
		UpdateAvailable,
		NoUpdate,
		NotExistUpdator,
	}

	private static readonly UpdateCheck _instance = new UpdateCheck();
	public static UpdateCheck Instance
	{
		get { return _instance; }
	}

	private UpdateCondition _updateState = UpdateCondition.NoUpdate;
	public UpdateCondition UpdateState
	{
		get { return _updateState; }
		private set { _updateState = value; }
	}

	private static string UpdatorPath
	{
		get { return Path.Combine(RPlusPath.AppRoot, PlatformPluginsManager.IsWindows ? "Updater.exe" : "Updater"); }
	}

	public void CheckUpdate()
	{
		if (!File.Exists(UpdatorPath))
		{
			UpdateState = UpdateCondition.NotExistUpdator;
			return;
		}
		// WaitForExit blocks the calling thread until the updater exits.
		using (Process updater = Process.Start(UpdatorPath, "check"))
		{
			updater.WaitForExit();
			// Any exit code but 1, including a failure, counts as no update.
			UpdateState = updater.ExitCode == 1 ? UpdateCondition.UpdateAvailable : UpdateCondition.NoUpdate;
		}
	}

	//starts the updater, which updates the application
	public void ExecuteUpdate()
	{
		if (File.Exists(UpdatorPath))
			using (Process.Start(UpdatorPath)) { }
	}
}
