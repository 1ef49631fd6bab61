// Stand-in for the Steamworks.NET SteamManager script: the Steam client is taken as running.
using UnityEngine;

public class SteamManager : MonoBehaviour
{
    /// <summary>True: the stand-in client always runs. Tests may set it false to play without Steam.</summary>
    public static bool Initialized { get; set; } = true;

    static SteamManager()
    {
        Engine.ResetHooks += ResetStatics;
    }

    internal static void ResetStatics()
    {
        Initialized = true;
    }
}
