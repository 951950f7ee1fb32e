/*
 * Checks the start-up side effects and platform callbacks: push registration and its token, the
 * three daily-spin reminders, the native token receiver, the rate prompt, and the transaction
 * analytics. Static fields on the plug-in classes capture what was called or scheduled. Messages
 * are sent to scene objects the way the platform would send them. Settings that must shape
 * start-up, like a failing registration, are set before Start.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Prime31;
using Unibill;
using UnityEngine;
using Xunit;

// Push registration, daily-spin reminders, the native push token, the rate prompt, analytics.
public class G_NotificationTests : G_Base
{
    // G15: the start registers and schedules the three reminders; an update reschedules them.
    [Fact]
    public void StartRegistersForPushAndSchedulesReminders()
    {
        Start();

        // Start registers once and stores the returned token with the Android: prefix, both
        // locally and in the user prefs.
        Assert.Equal(new[] { "YOUR_GCM_SENDER_ID" }, GoogleCloudMessaging.registrations);
        Assert.Equal("Android:local-gcm-token", PlayerPrefs.GetString("DeviceToken"));
        Assert.Equal("Android:local-gcm-token", NordeRen.UserPrefs.GetString("DeviceToken"));
        // The three delays, sorted, must be one, three and seven days. NearDelay allows 5 seconds
        // for time passing during start.
        List<long> delays = EtceteraAndroid.scheduledNotifications.Values.Select(n => n.secondsFromNow).OrderBy(d => d).ToList();
        Assert.Equal(new long[] { CustomUtility.DAY, 3 * CustomUtility.DAY, 7 * CustomUtility.DAY }, delays, new NearDelay());
        Assert.All(EtceteraAndroid.scheduledNotifications.Values, n => Assert.Equal("monochrome_ball", n.smallIcon));
        // Rescheduling must replace the ids: there are still three, the old first id is gone, and
        // the newly stored id is scheduled.
        int first = PlayerPrefs.GetInt("Spinner1NotificationID");

        Postmaster.GetInstance().SendMessage(PMMessageType.PM_UPDATE_NOTIFICATIONS);

        Assert.Equal(3, EtceteraAndroid.scheduledNotifications.Count);
        Assert.DoesNotContain(first, EtceteraAndroid.scheduledNotifications.Keys);
        Assert.Contains(PlayerPrefs.GetInt("Spinner1NotificationID"), EtceteraAndroid.scheduledNotifications.Keys);
    }

    // G15: a failed registration stores no token and is retried on resume; notifications off
    // schedule nothing. G16: the native plug-in's token calls.
    [Fact]
    public void FailedRegistrationIsRetriedOnResume()
    {
        // Set before Start, so the first registration fails and notifications are off. The token
        // becomes Android:NoToken and nothing is scheduled.
        GoogleCloudMessaging.failure = "SERVICE_NOT_AVAILABLE";
        PlayerPrefs.SetInt("AllowNotifications", 0);
        Start();
        Assert.Equal("Android:NoToken", PlayerPrefs.GetString("DeviceToken"));
        Assert.Empty(EtceteraAndroid.scheduledNotifications);

        GoogleCloudMessaging.failure = null;
        GameObject manager = GameObject.Find("PushNotificationManager");
        // A resume after the failure registers a second time and stores the token. A further
        // resume does not register again.
        manager.SendMessage("OnApplicationPause", false);
        EngineHost.Step();
        Assert.Equal(2, GoogleCloudMessaging.registrations.Count);
        Assert.Equal("Android:local-gcm-token", PlayerPrefs.GetString("DeviceToken"));
        manager.SendMessage("OnApplicationPause", false);
        Assert.Equal(2, GoogleCloudMessaging.registrations.Count);

        // Tokens from the native receiver are stored without the platform prefix, and a failure
        // stores NoToken.
        Scene.PushTokenReceiver.SendMessage("RemotePushToken", "native-token");
        Assert.Equal("native-token", PlayerPrefs.GetString("DeviceToken"));
        Scene.PushTokenReceiver.SendMessage("RemotePushTokenFail", "no service");
        Assert.Equal("NoToken", PlayerPrefs.GetString("DeviceToken"));
    }

    // G17: the prompt shows the rate popup, or queues it behind an open popup; answers close it.
    [Fact]
    public void RatePromptShowsOrQueuesThePopup()
    {
        Start();
        GameObject rate = Scene.RateReceiver;
        // With no popup open, the rate popup shows after one step, and trying to rate closes it
        // within 30 steps.
        rate.SendMessage("PromptedForRating");
        EngineHost.Step();
        Assert.True(Shown(PopUpScreen.PUS_RATE_OUR_GAME));
        rate.SendMessage("UserAttemptToRate");
        EngineHost.Run(30);
        Assert.False(Shown(PopUpScreen.PUS_RATE_OUR_GAME));

        // While the no-coins popup is open, the prompt is held back. The rate popup appears only
        // after that popup is hidden.
        Postmaster.GetInstance().SendMessage(PMMessageType.PM_GUI_SHOW_POP_UP, PopUpScreen.PUS_NO_COINS);
        EngineHost.Step();
        rate.SendMessage("PromptedForRating");
        EngineHost.Step();
        Assert.False(Shown(PopUpScreen.PUS_RATE_OUR_GAME));
        Postmaster.GetInstance().SendMessage(PMMessageType.PM_GUI_HIDE_POP_UP, PopUpScreen.PUS_NO_COINS);
        Until(() => Shown(PopUpScreen.PUS_RATE_OUR_GAME), 60);
        // Asking for a reminder also closes it.
        rate.SendMessage("UserWantReminderToRate");
        EngineHost.Run(30);
        Assert.False(Shown(PopUpScreen.PUS_RATE_OUR_GAME));
    }

    // G18: the start stamps the app version; a purchase is posted with its US price from the
    // server prefs (the product id's store prefix cut off) and counted.
    [Fact]
    public void TransactionIsPostedWithItsUsPrice()
    {
        Start();
        Assert.Equal(CurrentBundleVersion.version, Countly.Instance.AppVersion);
        // The store prefix is a private static field read by reflection, and the server price key
        // is the product id without that prefix.
        string prefix = (string)typeof(UnibillIAPManager).GetField("prefix", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
        PurchasableItem item = Unibiller.AllPurchasableItems.First(i => i.Id.StartsWith(prefix));
        NordeRen.ServerPrefs.SetString(item.Id.Substring(prefix.Length), "2.99");

        // The same item is logged twice. The first event carries the 2.99 sum and the product id,
        // and the second carries the running total 2, which is also kept in the user prefs.
        MixPanelHelper.LogTransaction(item, true);
        MixPanelHelper.LogTransaction(item, false);

        List<CountlyEvent> posted = Countly.Instance.PostedEvents.FindAll(e => e.Key == "Transaction");
        Assert.Equal(2.99, posted[0].Sum.Value, 3);
        Assert.Equal(item.Id, posted[0].Segmentation["ProductID"]);
        Assert.Equal("2", posted[1].Segmentation["TotalTransactions"]);
        Assert.Equal(2, NordeRen.UserPrefs.GetInt("Total_Transactions", 0));
    }

    /// <summary>
    /// Treats delays within 5 seconds as equal. GetHashCode returns 0 for every value, so
    /// hash-based use can never separate values that Equals treats as near.
    /// </summary>
    class NearDelay : IEqualityComparer<long>
    {
        public bool Equals(long a, long b) { return System.Math.Abs(a - b) <= 5; }
        public int GetHashCode(long a) { return 0; }
    }
}
