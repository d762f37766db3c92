/*
 * Static logging and profiling entry points whose bodies are all empty, so every call made through
 * them has no effect.
 */
using System;
using UnityEngine;

public class GTDebug
{
    public static void Log(object message)
    {
    }

    public static void LogWarning(object message)
    {
    }

    public static void LogWarning(object message, UnityEngine.Object context)
    {
    }

    public static void LogError(object message)
    {
    }

    public static void LogError(object message, UnityEngine.Object context)
    {
    }

	public static void TestingLog(object message)
	{

	}

    public static void BeginSample(string name)
    {
    }

    public static void EndSample()
    {
    }
}
