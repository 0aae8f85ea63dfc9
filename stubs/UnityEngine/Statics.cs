// Stand-in of the Unity engine: Time, Random, Screen, Application, SystemInfo and Debug.
using System;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Text;

namespace UnityEngine
{
    /// <summary>Set by EngineLoop.Frame: real time between frames, capped at 1/3 s as Unity's maximumDeltaTime.</summary>
    public static class Time
    {
        public static float deltaTime { get; internal set; }
        public static float time { get; internal set; }
        public static int frameCount { get; internal set; }
    }

    public static class Random
    {
        private static readonly System.Random rng = new System.Random();
        /// <summary>min inclusive, max exclusive.</summary>
        public static int Range(int min, int max) { return max <= min ? min : rng.Next(min, max); }
        /// <summary>Both ends inclusive.</summary>
        public static float Range(float min, float max) { return min + (float)rng.NextDouble() * (max - min); }
        public static float value { get { return (float)rng.NextDouble(); } }
    }

    /// <summary>The design resolution of the game's canvases.</summary>
    public static class Screen
    {
        public static int width { get { return 750; } }
        public static int height { get { return 1334; } }
    }

    public static class Application
    {
        public static void OpenURL(string url) { Debug.Log("Application.OpenURL: " + url); }
        /// <summary>Ends the player loop at once.</summary>
        public static void Quit() { EngineLoop.quit = true; }
    }

    public static class SystemInfo
    {
        /// <summary>Stable per machine and user.</summary>
        public static string deviceUniqueIdentifier
        {
            get { return Convert.ToHexString(SHA1.HashData(Encoding.UTF8.GetBytes(Environment.MachineName + "/" + Environment.UserName))).ToLowerInvariant(); }
        }
        public static string operatingSystem { get { return RuntimeInformation.OSDescription; } }
        public static string deviceModel { get { return "PC"; } }
    }

    /// <summary>Writes to stderr; errors and exceptions are also kept in EngineLoop.Errors.</summary>
    public static class Debug
    {
        public static void Log(object message) { Console.Error.WriteLine(message); }
        public static void LogWarning(object message) { Console.Error.WriteLine("warning: " + message); }
        public static void LogError(object message) { Keep("error: " + message); }
        public static void LogException(Exception exception) { Keep("exception: " + exception); }

        private static void Keep(string text)
        {
            Console.Error.WriteLine(text);
            lock (EngineLoop.Errors) EngineLoop.Errors.Add(text);
        }
    }
}
