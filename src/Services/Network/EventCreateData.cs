/*
 * Holds the settings for creating an event. The constructor copies each argument into a property
 * with a private setter, so all values are fixed once the object is built. The class itself
 * carries no JSON attributes.
 */
using Newtonsoft.Json;

namespace Services.Network
{
	public class EventCreateData
	{
		public EventCreateData(
		string title,
		string members_type,
		string visibility,
		string type,
		int duration,
		int level_limit,
		bool boosted,
		string loc_type,
		int soft_currency,
		int hard_currency,
		int seats
	)
		{
			Title = title;
			MembersType = members_type;
			Visibility = visibility;
			Type = type;
			Duration = duration;
			LevelLimit = level_limit;
			Boosted = boosted;
			LocType = loc_type;
			SoftCurrency = soft_currency;
			HardCurrency = hard_currency;
			Seats = seats;
		}

		public string Title { get; private set; }
		public string MembersType { get; private set; }
		public string Visibility { get; private set; }
		public string Type { get; private set; }
		public int Duration { get; private set; }
		public int LevelLimit { get; private set; }
		public bool Boosted { get; private set; }
		public string LocType { get; private set; }
		public int SoftCurrency { get; private set; }
		public int HardCurrency { get; private set; }
		/// <summary>
		/// Declared as object, so it holds the int seats argument boxed by the constructor.
		/// </summary>
		public object Seats { get; private set; }
	}
}
