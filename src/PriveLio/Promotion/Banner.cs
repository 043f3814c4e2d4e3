using System;
using UnityEngine;
using PriveLio.Diagnostics;

namespace PriveLio.Promotion
{
	/// <summary>
	/// A banner of one network, shown at the bottom of the screen once loaded.
	/// </summary>
	public abstract class Banner
	{
		private int heightDp;

		/// <summary>
		/// large picks the 90 dp banner instead of the 50 dp one.
		/// </summary>
		public static Banner Create(string adNetwork, string key1, string key2, bool large)
		{
			if(adNetwork == "AudienceNetwork")
				return new AudienceNetworkBanner(key1) { heightDp = large ? 90 : 50 };
			Debugger.Assert(false, "Banner.Create unknown network " + adNetwork);
			return null;
		}

		public bool IsLoaded { get; private set; }

		// Density-independent pixels scale with dpi / 160; an unknown dpi counts as 160.
		public int HeightInPixel
		{
			get { return Mathf.RoundToInt(heightDp * (Screen.dpi > 0 ? Screen.dpi : 160f) / 160f); }
		}

		public void Load(Action<bool> callback)
		{
			OnLoad((bool success) => {
				IsLoaded = success;
				Platform.SafeCallback(callback, success);
			});
		}

		public void Show()
		{
			Debugger.Log(GetType().Name + ".Show " + HeightInPixel + "px");
			OnShow();
		}

		protected abstract void OnLoad(Action<bool> onLoaded);

		protected abstract void OnShow();
	}
}
