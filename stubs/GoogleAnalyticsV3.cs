// Stand-in for the Google Analytics v3 plug-in: events are printed, not sent.
using System;

public class GoogleAnalyticsV3
{
	static readonly GoogleAnalyticsV3 instance = new GoogleAnalyticsV3();

	public static GoogleAnalyticsV3 getInstance()
	{
		return instance;
	}

	public void LogEvent(string eventCategory, string eventAction, string eventLabel, long value)
	{
		Console.WriteLine("analytics: {0} / {1} / {2} / {3}", eventCategory, eventAction, eventLabel, value);
	}
}
