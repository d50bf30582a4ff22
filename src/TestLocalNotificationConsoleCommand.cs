/*
 * A mobile console command that, when run, schedules a local notification ten seconds out; its
 * variable hooks do nothing.
 */
using AlreNor.Services.MetaGame;
using MobileConsole;
using Shell.AlreNorSDK.Services.MetaGame.LocalNotifications;
using LocalNotification = AlreNor.Services.MetaGame.LocalNotification;
using UnityEngine;

[ExecutableCommand(name = "Notif/Send TestNotif")]
public class TestLocalNotificationConsoleCommand : MobileConsole.Command
{
	public override void InitDefaultVariableValue()
	{
		return;
	}

	public override void OnVariableValueLoaded()
	{
		return;
	}

	public override void OnValueChanged(string varName)
	{
		return;
	}

	public override void Execute()
	{
		// Arguments are 10 and Seconds, giving a ten-second delay, followed by two text strings.
		LocalNotificationHandler.Instance.AddNotification(10,
			LocalNotification.LOCALNOTIFICATION_UNIT.Seconds,
			"Test notif 10 seconds!", "10sec");
		
		Debug.Log("Firing a notif 10s after app kill!");
	}
}
