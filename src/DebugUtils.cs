/*
 * Development checks. Assert logs the message as an error when the condition is false and never
 * throws, so the caller carries on after a failed check.
 */
using UnityEngine;

public static class DebugUtils
{
	public static void Assert(bool aCondition, string aMessage)
	{
		if (!aCondition)
		{
			Debug.LogError("Assert failed: " + aMessage);
		}
	}
}
