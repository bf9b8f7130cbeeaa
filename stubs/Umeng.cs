// Stand-in for the Umeng analytics service, which is not rebuilt: it prints the session and each event.
using System;

namespace Umeng
{
	public static class Analytics
	{
		public static void Start(string appKey, string channel) { Console.WriteLine("Analytics session: app key " + appKey + ", channel " + channel); }
		public static void Event(string eventId) { Console.WriteLine("Analytics event: " + eventId); }
	}
}
