/*
 * Stand-in for the UniAndroidPermission plugin; there is no Android. This machine grants every
 * permission: IsPermitted answers true and a request calls back granted at the next frame.
 */
using System;
using UnityEngine;

public enum AndroidPermission
{
    WRITE_EXTERNAL_STORAGE
}

public static class UniAndroidPermission
{
    public static bool IsPermitted(AndroidPermission permission) { return true; }

    public static void RequestPremission(AndroidPermission permission, Action onAllow, Action onDeny)
    {
        if (onAllow != null) Engine.Post(onAllow);
    }
}
