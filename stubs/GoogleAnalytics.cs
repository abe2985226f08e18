// Stand-in for the Google Analytics v3 plug-in: each hit is written to the log.
using UnityEngine;

public class GoogleAnalyticsV3 : MonoBehaviour
{
	public void LogEvent(EventHitBuilder builder) { Debug.Log("Analytics event " + builder.category + "/" + builder.action + "/" + builder.label); }
	public void LogScreen(string title) { Debug.Log("Analytics screen " + title); }
}

public class EventHitBuilder
{
	internal string category, action, label;
	public EventHitBuilder SetEventCategory(string value) { category = value; return this; }
	public EventHitBuilder SetEventAction(string value) { action = value; return this; }
	public EventHitBuilder SetEventLabel(string value) { label = value; return this; }
}
