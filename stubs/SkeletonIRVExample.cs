// Replacement for SkeletonIRVExample's internet check, outside code that can't be had here: the device's network state.
using UnityEngine;

public class SkeletonIRVExample
{
    public static bool HasInternet() => Application.internetReachability != NetworkReachability.NotReachable;
}
