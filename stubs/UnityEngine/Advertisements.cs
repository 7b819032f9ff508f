// Stands in for Unity Ads (UnityEngine.Advertisements): there is no ad to show, so Show answers ShowResult.Failed.
using System;

namespace UnityEngine.Advertisements
{
	/// <summary>
	/// How an ad view ended.
	/// </summary>
	public enum ShowResult
	{
		Failed,
		Skipped,
		Finished
	}

	/// <summary>
	/// Options of one Show call.
	/// </summary>
	public class ShowOptions
	{
		/// <summary>
		/// Called with how the view ended.
		/// </summary>
		public Action<ShowResult> resultCallback { get; set; }
	}

	/// <summary>
	/// The ad service. Nothing is shown: Show calls back at once with ShowResult.Failed (no ad in stock).
	/// </summary>
	public static class Advertisement
	{
		/// <summary>
		/// Host hook: the result Show reports instead of Failed. Only a test sets it.
		/// </summary>
		public static ShowResult? testResult;

		public static void Initialize(string gameId)
		{
		}

		public static void Show(string placementId, ShowOptions showOptions)
		{
			if (showOptions != null && showOptions.resultCallback != null)
			{
				showOptions.resultCallback(testResult ?? ShowResult.Failed);
			}
		}
	}
}
