using UnityEngine;

// DESC: The game's log line, written through Unity's log
public static class Trace
{
	public static void Log(string message)
	{
		Debug.Log(message);
	}
}
