/*
 * Schedules a delayed Android notification by calling a static Java method through Unity's bridge,
 * passing the current activity, a fixed title, the message and the delay.
 */
using UnityEngine;


public class NotificationManager
{
	private static AndroidJavaObject playerActivityContext;

	private static string notifTitle =  "Ridiculous Triathlon";

	public static void SendNotification(string message, long delay)
	{

		// The activity is looked up once and reused from this static field.
		if(playerActivityContext == null)
		{
			AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
			playerActivityContext = jc.GetStatic<AndroidJavaObject>("currentActivity");
		}

		AndroidJavaClass CFM = new AndroidJavaClass ("com.CFM.ELAN.ELANManager");

		// wake up ,, launchImmediately,, fw version,, can be closed ,, dueTime long,, FromNotifications|FromConsole string
		if(CFM != null)
			CFM.CallStatic("FireNotification",playerActivityContext,notifTitle,message, delay, 0, "com.telrano.RidiculousTriathlon.ImmersiveActivity", true /* wakeup */, "notification"
				, true, 0L);


	}







}
