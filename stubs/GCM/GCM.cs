/*
 * Stand-in for the GCM push plugin. Register hands back a registration id through the registered
 * callback; a message reaches the message callback, on the main thread at the next frame, only
 * when a sender (the purchase backend stand-in) calls Send with this device's registration id.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public static class GCM
{
    static Action<string> s_Error;
    static Action<Dictionary<string, object>> s_Message;
    static Action<string> s_Registered;
    static Action<string> s_Unregistered;
    static Action<int> s_DeleteMessages;
    static string s_RegistrationId;

    public static void Initialize() { }

    public static void SetErrorCallback(Action<string> callback) { s_Error = callback; }

    public static void SetMessageCallback(Action<Dictionary<string, object>> callback) { s_Message = callback; }

    public static void SetRegisteredCallback(Action<string> callback) { s_Registered = callback; }

    public static void SetUnregisteredCallback(Action<string> callback) { s_Unregistered = callback; }

    public static void SetDeleteMessagesCallback(Action<int> callback) { s_DeleteMessages = callback; }

    public static void Register(params string[] senderIds)
    {
        if (s_RegistrationId == null) s_RegistrationId = "gcm-" + Guid.NewGuid().ToString("N");
        if (s_Registered != null) s_Registered(s_RegistrationId);
    }

    /// <summary>Sends a push message to a registration id, from any thread; only this device's id receives it.</summary>
    public static bool Send(string registrationId, Dictionary<string, object> data)
    {
        if (registrationId == null || registrationId != s_RegistrationId) return false;
        Engine.Post(() => { if (s_Message != null) s_Message(data); });
        return true;
    }
}
