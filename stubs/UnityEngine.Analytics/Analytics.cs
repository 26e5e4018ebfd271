// Stand-in for UnityEngine.Analytics (legacy Unity Analytics): custom events are printed, not sent.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.Analytics
{
	public enum AnalyticsResult
	{
		Ok,
		NotInitialized,
		AnalyticsDisabled,
		TooManyItems,
		SizeLimitReached,
		TooManyRequests,
		InvalidData,
		UnsupportedPlatform
	}

	public static class Analytics
	{
		public static AnalyticsResult CustomEvent(string customEventName)
		{
			return CustomEvent(customEventName, null);
		}

		public static AnalyticsResult CustomEvent(string customEventName, IDictionary<string, object> eventData)
		{
			string data = eventData == null ? "" : string.Join(", ", eventData.Select(p => p.Key + "=" + p.Value));
			Debug.Log("Analytics.CustomEvent: " + customEventName + " {" + data + "}");
			// Always Ok here; Unity can return other results, such as TooManyItems.
			return AnalyticsResult.Ok;
		}
	}
}
