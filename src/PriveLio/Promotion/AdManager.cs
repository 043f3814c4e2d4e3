using System;
using System.Linq;
using UnityEngine;
using JsonFx.Json;

namespace PriveLio.Promotion
{
	/// <summary>
	/// Keeps the orders of Resources/AdConfig loaded and shows them in their zones.
	/// </summary>
	public class AdManager : MonoBehaviour
	{
		public enum AdType { Interstitial, VideoAd, Banner, Rectangle }

		public class Config
		{
			public Order[]	orders;
			public Zone[]	zones;
		}

		private Config config;
		private Banner banner;

		public Order[] Orders { get { return config.orders; } }

		public static int GetBannerHeightInPixel()
		{
			AdManager manager = Context.BADManager;
			return manager != null && manager.banner != null ? manager.banner.HeightInPixel : 0;
		}

		void Awake()
		{
			config = JsonReader.Deserialize<Config>(Resources.Load<TextAsset>("AdConfig").text);
			// Polling also reloads an order once it is re-armed after a show or a failed load.
			InvokeRepeating("LoadOrders", 0f, 1f);
		}

		void LoadOrders()
		{
			foreach(Order order in config.orders.Where(o => o.IsLoadable)) {
				Order o = order;
				o.Load((bool success) => {
					if(success && o.adType == AdType.Banner && !PriveLio.Store.UncleBill.IsRich) {
						IZone zone = config.zones.FirstOrDefault(z => z.orders.Contains(o.id)) ?? new Zone();
						o.Show(zone, () => banner = o.Banner, null);
					}
				});
			}
		}

		private Zone FindZone(string zone)
		{
			return config.zones.FirstOrDefault(z => z.id == zone);
		}

		// The loaded order of the zone with the highest weight, or null.
		private Order BestOrder(Zone zone)
		{
			if(zone == null || PriveLio.Store.UncleBill.IsRich)
				return null;
			return config.orders.Where(o => zone.orders.Contains(o.id) && o.IsLoaded).OrderByDescending(o => o.weight).FirstOrDefault();
		}

		public bool IsPossibleToShowAd(string zone)
		{
			return BestOrder(FindZone(zone)) != null;
		}

		/// <summary>
		/// callback gets true once the ad has closed (or has been shown, when waitClose is false
		/// or the ad is a banner), and false at once when no ad can show.
		/// </summary>
		public void ShowAd(string zone, bool waitClose, Action<bool> callback)
		{
			Zone z = FindZone(zone);
			Order order = BestOrder(z);
			if(order == null) {
				Platform.SafeCallback(callback, false);
				return;
			}
			bool done = false;
			Action finish = () => {
				if(!done) {
					done = true;
					Platform.SafeCallback(callback, true);
				}
			};
			order.Show(z, () => {
				if(!waitClose || order.adType == AdType.Banner)
					finish();
			}, finish);
		}
	}
}
