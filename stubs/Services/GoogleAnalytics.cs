// Stands in for the Google Analytics plugin: each event is printed as one line.
using UnityEngine;

public class GoogleAnalytics : MonoBehaviour
{
	public static GoogleAnalytics Instance;

	void Awake()
	{
		Instance = this;
	}

	public void LogEvent(string Category, string Action)
	{
		Debug.Log("Analytics: " + Category + " | " + Action);
	}

	public void LogEvent(string Category, string Action, string Label)
	{
		Debug.Log("Analytics: " + Category + " | " + Action + " | " + Label);
	}

	public void LogEvent(string Category, string Action, string Label, long Value)
	{
		Debug.Log("Analytics: " + Category + " | " + Action + " | " + Label + " | " + Value);
	}

	public void LogError(string Message)
	{
		Debug.Log("Analytics error: " + Message);
	}

	public void IASLogEvent(string Category, string Action, string Label, long Value)
	{
		Debug.Log("Analytics (IAS): " + Category + " | " + Action + " | " + Label + " | " + Value);
	}
}
