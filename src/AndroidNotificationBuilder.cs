/// <summary>
/// One local notification for the Android plugin: Time is the delay in seconds.
/// </summary>
public class AndroidNotificationBuilder
{
	public int Id;
	public string Title;
	public string Message;
	public int Time;
	public string Icon = string.Empty;
	public bool Vibration = true;
	public bool ShowIfAppForeground = false;

	public AndroidNotificationBuilder (int id, string title, string message, int time)
	{
		Id = id;
		Title = title;
		Message = message;
		Time = time;
	}
}
