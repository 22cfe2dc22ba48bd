// Stand-in for Unity Ads: initialize with a game id, then rewarded videos report Finished on the next frame.
using System;

namespace UnityEngine.Advertisements
{
	public enum ShowResult { Failed, Skipped, Finished }

	public class ShowOptions
	{
		public Action<ShowResult> resultCallback;
	}

	public static class Advertisement
	{
		static string gameId;

		public static void Initialize(string appId, bool testMode = false)
		{
			gameId = appId;
		}

		public static bool IsReady(string placementId = null)
		{
			return !string.IsNullOrEmpty(gameId);
		}

		public static void Show(string placementId, ShowOptions showOptions)
		{
			ShowResult result = IsReady(placementId) ? ShowResult.Finished : ShowResult.Failed;
			if (showOptions != null && showOptions.resultCallback != null)
				Engine.Later(() => showOptions.resultCallback(result));
		}

		public static void Reset()
		{
			gameId = null;
		}
	}
}
