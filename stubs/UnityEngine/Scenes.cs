// Stand-in for Unity's UnityEngine.SceneManagement and UnityEngine.Advertisements.
using System;

namespace UnityEngine.SceneManagement
{
	public static class SceneManager
	{
		public static void LoadScene(int sceneBuildIndex) => Engine.LoadScene(sceneBuildIndex);
	}
}

namespace UnityEngine.Advertisements
{
	public enum ShowResult { Failed, Skipped, Finished }

	public class ShowOptions { public Action<ShowResult> resultCallback; }

	/// <summary>Always ready; a shown ad is printed and reports NextResult (Finished unless a test sets another).</summary>
	public static class Advertisement
	{
		public static ShowResult NextResult { get; set; } = ShowResult.Finished;
		public static bool IsReady(string placementId = null) => true;
		public static void Show(string placementId = null, ShowOptions options = null)
		{
			Console.WriteLine("Ad shown" + (placementId == null ? "" : ": " + placementId));
			options?.resultCallback?.Invoke(NextResult);
		}
	}
}
