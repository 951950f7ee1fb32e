// Stand-in for Prime31's Google Cloud Messaging plug-in: registration answers with a local token (or, by setting, an error) on the next frame; no notifications arrive.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Prime31
{
    public static class GoogleCloudMessaging
    {
        // The token registration hands out, and the sender ids it was asked with.
        public static string token = "local-gcm-token";
        public static readonly List<string> registrations = new List<string>();
        // When set, registration fails with this error instead.
        public static string failure;

        public static void register(string senderId)
        {
            registrations.Add(senderId);
            if (failure != null) EngineHost.Post(() => GoogleCloudMessagingManager.RegistrationFailed(failure));
            else EngineHost.Post(() => GoogleCloudMessagingManager.RegistrationSucceeded(token));
        }

        public static void checkForNotifications() { }
    }

    public static class GoogleCloudMessagingManager
    {
        public static event Action<Dictionary<string, object>> notificationReceivedEvent;
        public static event Action<string> registrationSucceededEvent;
        public static event Action<string> registrationFailedEvent;
        public static event Action unregistrationSucceededEvent;
        public static event Action<string> unregistrationFailedEvent;

        internal static void RegistrationSucceeded(string token) { if (registrationSucceededEvent != null) registrationSucceededEvent(token); }
        internal static void RegistrationFailed(string error) { if (registrationFailedEvent != null) registrationFailedEvent(error); }
    }
}
