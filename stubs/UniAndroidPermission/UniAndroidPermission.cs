/*
 * Stand-in for the UniAndroidPermission plugin; there is no Android. A plain device: no permission
 * is granted at the start; a request is recorded (Requested), granted, and calls back granted at the
 * next frame. Engine.Reset starts it again, as a new install.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public enum AndroidPermission
{
    WRITE_EXTERNAL_STORAGE
}

public static class UniAndroidPermission
{
    static readonly HashSet<AndroidPermission> s_Granted = new HashSet<AndroidPermission>();

    /// <summary>Not in the plugin: the permissions asked for, in order.</summary>
    public static readonly List<AndroidPermission> Requested = new List<AndroidPermission>();

    public static bool IsPermitted(AndroidPermission permission) { return s_Granted.Contains(permission); }

    public static void RequestPremission(AndroidPermission permission, Action onAllow, Action onDeny)
    {
        Requested.Add(permission);
        s_Granted.Add(permission);
        if (onAllow != null) Engine.Post(onAllow);
    }

    internal static void Forget()
    {
        s_Granted.Clear();
        Requested.Clear();
    }
}
