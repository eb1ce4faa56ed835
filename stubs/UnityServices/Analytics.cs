// Stand-in for Unity Analytics: every custom event is logged, nothing is sent.
using System;
using System.Collections.Generic;

namespace UnityEngine.Analytics
{
	public enum AnalyticsResult
	{
		Ok,
	}

	public static class Analytics
	{
		public static AnalyticsResult CustomEvent(string customEventName)
		{
			Console.WriteLine("Analytics: " + customEventName);
			return AnalyticsResult.Ok;
		}

		public static AnalyticsResult CustomEvent(string customEventName, IDictionary<string, object> eventData)
		{
			Console.WriteLine("Analytics: " + customEventName + " " + string.Join(", ", eventData));
			return AnalyticsResult.Ok;
		}
	}
}
