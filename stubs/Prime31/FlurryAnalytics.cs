// Stand-in for the Prime31 Flurry plugin (FlurryAnalytics): events are printed, not sent.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Prime31
{
	public static class FlurryAnalytics
	{
		/// <summary>
		/// Ignores both arguments, which the real plugin uses to start a Flurry session.
		/// </summary>
		public static void startSession(string apiKey, bool enableCrashReporting)
		{
			Debug.Log("Flurry startSession");
		}

		public static void logEvent(string eventName, Dictionary<string, string> parameters, bool isTimed)
		{
			Debug.Log("Flurry logEvent: " + eventName + Format(parameters) + (isTimed ? " (timed)" : ""));
		}

		public static void endTimedEvent(string eventName, Dictionary<string, string> parameters = null)
		{
			Debug.Log("Flurry endTimedEvent: " + eventName + Format(parameters));
		}

		static string Format(Dictionary<string, string> parameters)
		{
			if (parameters == null || parameters.Count == 0)
				return "";
			return " {" + string.Join(", ", parameters.Select(p => p.Key + "=" + p.Value)) + "}";
		}
	}
}
