/*
 * Schedules local daily-spinner reminders and registers the device for Google Cloud Messaging.
 * Awake loads the localized default texts, hooks the GCM events and starts registration. If
 * AllowNotifications is 1 (the default), it also calls SetupNotifications, and the same
 * rescheduling runs whenever a PM_UPDATE_NOTIFICATIONS message arrives. SetupNotifications cancels
 * the earlier reminders by their stored IDs, computes each delay from the DailySpinTimeStamp, lets
 * BratazoHelper strings override delays, texts and titles, and saves the new IDs. A successful
 * registration stores the token, prefixed with "Android:", in both PlayerPrefs and
 * NordeRen.UserPrefs.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using Prime31;

public class PushNotificationManager : MonoBehaviour
{
	/// <summary>
	/// Written in place of a real token when registration fails.
	/// </summary>
	private string myToken = "NoToken";
	private bool myIsRegisteringOnUrban;

	private string myPattern = "yyyy-MM-dd-HH-mm-ss";

	private string mySpinnerNotificationMsg;
	private string mySpinnerNotificationMsg2;
	private string mySpinnerNotificationMsg3;
	private string myActionMsg;

	private DateTime myNextPlayerOfTheWeekNotification;
	private string myPlayerOfTheWeekTitle;
	private string mySpinnerTitle;

	/// <summary>
	/// Sender ID passed to every GoogleCloudMessaging.register call.
	/// </summary>
	private string myGcmSenderID = "YOUR_GCM_SENDER_ID";
	
	/// <summary>
	/// Set only by the success handler and cleared by the failure handler; it decides whether
	/// resuming the app retries registration.
	/// </summary>
	bool myDidRegister = false;

	void Awake()
	{
		UpdateLanguage();

		GoogleCloudMessagingManager.notificationReceivedEvent += NotificationReceivedEvent;
		GoogleCloudMessagingManager.registrationSucceededEvent += RemoteRegistrationSucceededEvent;
		GoogleCloudMessagingManager.registrationFailedEvent += RegistrationFailedEvent;
		GoogleCloudMessagingManager.unregistrationFailedEvent += UnregistrationFailedEvent;
		GoogleCloudMessagingManager.unregistrationSucceededEvent += UnregistrationSuccededEvent;

		
		GoogleCloudMessaging.register(myGcmSenderID);
		
		// Notifications count as allowed unless the AllowNotifications key holds a value other
		// than 1.
		int allowNotifications = PlayerPrefs.GetInt("AllowNotifications", 1);
		if (allowNotifications == 1)
		{
			if (CheckPlayerOfTheWeekDate() == true)
			{
				SetupNotifications();
			}
		}

		// Subscribed here and removed in OnDestroy, so rescheduling on request only happens while
		// this component exists.
		Postmaster.GetInstance().AddSubsriber(ReceiveMessage, PMMessageType.PM_UPDATE_NOTIFICATIONS);
	}

	void Start()
	{
		GoogleCloudMessaging.checkForNotifications();
	}
	
	
	void OnApplicationPause( bool pauseStatus )
	{
		// pauseStatus is false when the app resumes, so registration is retried on every resume
		// until one succeeds.
		if (!pauseStatus && !myDidRegister)
		{
			GoogleCloudMessaging.register(myGcmSenderID);
		}
	}
	
	void RemoteRegistrationSucceededEvent(string deviceToken)
	{
		myDidRegister = true;

		PlayerPrefs.SetString("DeviceToken", "Android:" + deviceToken);
		NordeRen.UserPrefs.SetString("DeviceToken", "Android:" + deviceToken);
		MixPanelHelper.LogAndroidGCMToken (deviceToken);
	}
	
	void NotificationReceivedEvent(Dictionary<string, object> data)
	{
		CustomUtility.Log("NotificationReceivedEvent:");
	}
	
	void RegistrationFailedEvent(string error)
	{
		myDidRegister = false;
		
		CustomUtility.Log("RegistrationFailedEvent: " + error);
		PlayerPrefs.SetString("DeviceToken", "Android:" + (myToken));
		NordeRen.UserPrefs.SetString("DeviceToken", "Android:" + myToken);
	}
	
	void UnregistrationSuccededEvent()
	{
		CustomUtility.Log("UnregistrationSuccededEvent");
	}
	
	void UnregistrationFailedEvent(string error)
	{
		CustomUtility.Log("UnregistrationFailedEvent:" + error);
	}

	private void SetupNotifications()
	{
		// Without a stored spin time the current time is used, so each default reminder falls a
		// whole delay from now.
		int createdTime = NordeRen.UserPrefs.GetInt("DailySpinTimeStamp", CustomUtility.GetTimeStamp());
		int curTime = CustomUtility.GetTimeStamp();

		// A value of -1 marks a reminder that was never scheduled. All stored IDs are cancelled
		// first so that rescheduling does not leave duplicates.
		int spinnerNotificationID1 = PlayerPrefs.GetInt("Spinner1NotificationID", -1);
		int spinnerNotificationID2 = PlayerPrefs.GetInt("Spinner3NotificationID", -1);
		int spinnerNotificationID3 = PlayerPrefs.GetInt("Spinner7NotificationID", -1);
		int potwNotificationID = PlayerPrefs.GetInt("PotwNotificationID", -1);
		EtceteraAndroid.cancelNotification(spinnerNotificationID1);
		EtceteraAndroid.cancelNotification(spinnerNotificationID2);
		EtceteraAndroid.cancelNotification(spinnerNotificationID3);
		EtceteraAndroid.cancelNotification(potwNotificationID);
		
		string delayText1 = SeldeVik.BratazoHelper.GetNotificationMessage ("PUSH_DAILYSPIN_1DAY_DELAY");
		string delayText2 = SeldeVik.BratazoHelper.GetNotificationMessage ("PUSH_DAILYSPIN_3DAY_DELAY");
		string delayText3 = SeldeVik.BratazoHelper.GetNotificationMessage ("PUSH_DAILYSPIN_7DAY_DELAY");
		int delay1, delay2, delay3;
		// A numeric BratazoHelper string replaces the default delay, in the units of
		// CustomUtility.GetTimeStamp. Example: createdTime 1000, text "86400" and curTime 5000
		// give delay1 = 1000 + 86400 - 5000 = 82400. Text that is not a number falls back to
		// CustomUtility.DAY.
		if (Int32.TryParse(delayText1, out delay1))
			delay1 = createdTime + delay1 - curTime;
		else
			delay1 = createdTime + CustomUtility.DAY - curTime;
		if (Int32.TryParse(delayText2, out delay2))
			delay2 = createdTime + delay2 - curTime;
		else
			delay2 = createdTime + (CustomUtility.DAY * 3) - curTime;
		if (Int32.TryParse(delayText3, out delay3))
			delay3 = createdTime + delay3 - curTime;
		else
			delay3 = createdTime + (CustomUtility.DAY * 7) - curTime;


		//Spinner notification 1 day
		if (delay1 > 0)
		{
			// Reached only when delay1 is positive; a delay of zero or less means the reminder time
			// has passed. A skipped reminder's old, already cancelled ID is stored again below.
			string newMessage = SeldeVik.BratazoHelper.GetNotificationMessage ("PUSH_DAILYSPIN_1DAY");
			string newHeader = SeldeVik.BratazoHelper.GetNotificationMessage ("PUSH_DAILYSPIN_1DAY_TITLE");
			// Non-empty remote strings overwrite these fields for good. mySpinnerTitle is shared
			// by all three reminders, so a title set here carries into the 3- and 7-day reminders
			// unless they supply their own.
			if (newMessage != string.Empty)
				mySpinnerNotificationMsg = newMessage;
			if (newHeader != string.Empty)
				mySpinnerTitle = newHeader;


			// The delay is passed as a long, and the message text fills both text arguments.
			AndroidNotificationConfiguration config = new AndroidNotificationConfiguration((long)delay1,
			                                                                               mySpinnerTitle,
			                                                                               mySpinnerNotificationMsg,
			                                                                               mySpinnerNotificationMsg);
			
			config.largeIcon = "notification_icon_128";
			// The small icon shows whether the message came from BratazoHelper or from the
			// localized default.
			if (newMessage != string.Empty)
				config.smallIcon = "spinner_icon2";
			else
				config.smallIcon = "monochrome_ball";

			spinnerNotificationID1 = EtceteraAndroid.scheduleNotification(config);
		}

		//Spinner notification 3 day
		if (delay2 > 0)
		{
			string newMessage = SeldeVik.BratazoHelper.GetNotificationMessage ("PUSH_DAILYSPIN_3DAY");
			string newHeader = SeldeVik.BratazoHelper.GetNotificationMessage ("PUSH_DAILYSPIN_3DAY_TITLE");
			if (newMessage != string.Empty)
				mySpinnerNotificationMsg2 = newMessage;
			if (newHeader != string.Empty)
				mySpinnerTitle = newHeader;


			// Same steps as the 1-day block, using delay2, the 3-day keys and
			// mySpinnerNotificationMsg2.
			AndroidNotificationConfiguration config = new AndroidNotificationConfiguration((long)delay2,
			                                                                               mySpinnerTitle,
			                                                                               mySpinnerNotificationMsg2,
			                                                                               mySpinnerNotificationMsg2);
			
			config.largeIcon = "notification_icon_128";
			if (newMessage != string.Empty)
				config.smallIcon = "spinner_icon2";
			else
				config.smallIcon = "monochrome_ball";

			spinnerNotificationID2 = EtceteraAndroid.scheduleNotification(config);
		}

		//Spinner notification 7 day
		if (delay3 > 0)
		{
			string newMessage = SeldeVik.BratazoHelper.GetNotificationMessage ("PUSH_DAILYSPIN_7DAY");
			string newHeader = SeldeVik.BratazoHelper.GetNotificationMessage ("PUSH_DAILYSPIN_7DAY_TITLE");
			if (newMessage != string.Empty)
				mySpinnerNotificationMsg3 = newMessage;
			if (newHeader != string.Empty)
				mySpinnerTitle = newHeader;


			// Same steps as the 1-day block, using delay3, the 7-day keys and
			// mySpinnerNotificationMsg3.
			AndroidNotificationConfiguration config = new AndroidNotificationConfiguration((long)delay3,
			                                                                               mySpinnerTitle,
			                                                                               mySpinnerNotificationMsg3,
			                                                                               mySpinnerNotificationMsg3);
			
			config.largeIcon = "notification_icon_128";
			if (newMessage != string.Empty)
				config.smallIcon = "spinner_icon2";
			else
				config.smallIcon = "monochrome_ball";

			spinnerNotificationID3 = EtceteraAndroid.scheduleNotification(config);
		}

		
		// These IDs are what the next SetupNotifications call cancels, so they are saved under the
		// same keys read above.
		PlayerPrefs.SetInt("Spinner1NotificationID", spinnerNotificationID1);
		PlayerPrefs.SetInt("Spinner3NotificationID", spinnerNotificationID2);
		PlayerPrefs.SetInt("Spinner7NotificationID", spinnerNotificationID3);
		PlayerPrefs.Save();
	}
	
	void OnDestroy()
	{
		Postmaster.GetInstance().RemoveSubscriber(ReceiveMessage, PMMessageType.PM_UPDATE_NOTIFICATIONS);

		GoogleCloudMessagingManager.notificationReceivedEvent -= NotificationReceivedEvent;
		GoogleCloudMessagingManager.registrationSucceededEvent -= RemoteRegistrationSucceededEvent;
		GoogleCloudMessagingManager.registrationFailedEvent -= RegistrationFailedEvent;
		GoogleCloudMessagingManager.unregistrationFailedEvent -= UnregistrationFailedEvent;
		GoogleCloudMessagingManager.unregistrationSucceededEvent -= UnregistrationSuccededEvent;
	}

	void ChangedLanguage(LanguageCode code)
	{
		UpdateLanguage();
	}
	
	/// <summary>
	/// Resets the texts to the current language. SetupNotifications overwrites these fields with
	/// remote strings, so a later language change brings back the localized defaults.
	/// </summary>
	private void UpdateLanguage()
	{
		//Spinner notifications
		mySpinnerNotificationMsg = Language.Get("PUSH_DAILYSPIN_1DAY");
		mySpinnerNotificationMsg2 = Language.Get("PUSH_DAILYSPIN_3DAY");
		mySpinnerNotificationMsg3 = Language.Get("PUSH_DAILYSPIN_7DAY");
		
		myActionMsg = Language.Get("BUTTON_OKAY");

		//Player of the week notification
		myPlayerOfTheWeekTitle = Language.Get ("PLAYEROFTHEWEEK_TITLE");
		mySpinnerTitle = Language.Get ("SHOPSELECT_SPINNER");
	}
	
	private bool CheckPlayerOfTheWeekDate()
	{
		// Always true, so Awake schedules reminders whenever notifications are allowed.
		return true;
	}
	
	private void ReceiveMessage(EventMessage aMsg)
	{
		int allowNotifications = PlayerPrefs.GetInt("AllowNotifications", 1);
		if (allowNotifications == 1)
		{
			CheckPlayerOfTheWeekDate();
			SetupNotifications();
		}
	}
}
