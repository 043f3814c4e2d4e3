namespace PriveLio.Promotion
{
	public interface IZone
	{
		float GetDelay();
		string GetCondition();
	}

	/// <summary>
	/// A place in the game that shows ads, read from the ad configuration: the order ids that
	/// may serve it, the delay before the ad and the condition that is logged with it.
	/// </summary>
	public class Zone : IZone
	{
		public string	id;
		public float	delay;
		public string	condition;
		public string[]	orders = new string[0];

		public float GetDelay() { return delay; }
		public string GetCondition() { return condition; }
	}
}
