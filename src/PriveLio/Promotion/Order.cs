/*
 * Wraps one ad placement. Its public fields are filled from JSON and choose the ad network, ad
 * type and keys. The JsonIgnore fields hold the live ad object, a status and counters. Load builds
 * the ad object on first use and moves the status from Init to Loading, then to Loaded or
 * LoadFailed. Show is asserted to follow a successful load, moves the status to Show and, for
 * interstitials and video ads, back to Init when the ad closes. A failed load drops back to Init
 * after 30 seconds, and both coroutines run on Context.BADManager.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Advertisements;
using PriveLio.Diagnostics;
using JsonFx.Json;


namespace PriveLio.Promotion
{
	public class Order
	{
		/// <summary>
		/// ChangeStatus checks transitions by arithmetic on these values, so reordering or
		/// inserting members changes which moves it accepts.
		/// </summary>
		private enum Status { Init = 0, Loading, Loaded, Show, LoadFailed } 

		public string		id;
		public string		name;
		public string		adNetwork;
		public AdManager.AdType	adType;
		public string		key1;
		public string		key2;
		public float		weight;		// orderd by descending weight value

		[JsonIgnore]
		private object		instance = null;
		[JsonIgnore]
		private Status		status = Status.Init;

		/// <summary>
		/// requestCnt, loadSuccessCnt and showCnt are read only by ToString here; loadFailCnt is
		/// also exposed through LoadFailCnt.
		/// </summary>
		[JsonIgnore]
		private int			requestCnt = 0;
		[JsonIgnore]
		private int			showCnt = 0;
		[JsonIgnore]
		private int			loadSuccessCnt = 0;
		[JsonIgnore]
		private int 		loadFailCnt = 0;

		public int LoadFailCnt { get { return loadFailCnt; } }

		public bool IsLoadable
		{
			get
			{
				// Rectangle orders never report loadable; any other type is loadable only in Init,
				// so an order that is loading, loaded, showing or waiting out its failure delay is
				// skipped.
				if(adType == AdManager.AdType.Rectangle)
					return false;
				return status == Status.Init;
			}
		}
		
		public bool IsLoaded
		{
			get 
			{
				if(instance == null) {
					Debugger.Log("AdManager.Order.IsLoaded instance is null");
					return false;
				}

				// Both the Loaded status and the ad object's own readiness check must pass;
				// Rectangle and any other type reach the assertion and report false.
				if(status != Status.Loaded)
					return false;
					
				if(adType == AdManager.AdType.Interstitial) {
					return Interstitial.IsLoaded;
				} else if(adType == AdManager.AdType.VideoAd) {
					return VideoAd.IsAvailable();
				} else if(adType == AdManager.AdType.Banner) {
					return Banner.IsLoaded;
				}

				Debugger.Assert(false, "AdManager.Order.IsLoaded adtype unknown " + adType);
				return false;
			}
		}

		public Interstitial Interstitial
		{
			get 
			{
				Debugger.Assert(instance != null, "Order.Interstitial instance is null");

				// The as cast gives null instead of throwing when instance holds a different ad
				// type; the next assertion reports that case.
				Interstitial ads = instance as Interstitial;
				Debugger.Assert(ads != null, "Order.Interstitial interstitial is null");	

				return ads;
			}
		}


		public VideoAd VideoAd
		{
			get 
			{
				Debugger.Assert(instance != null, "Order.VideoAd instance is null");

				VideoAd ads = instance as VideoAd;

				Debugger.Assert(ads != null, "Order.VideoAd videoAd is null");	

				return ads;
			}
		}

		public Banner Banner
		{
			get 
			{
				Debugger.Assert(instance != null, "Order.Banner instance is null");

				Banner ban = instance as Banner;

				Debugger.Assert(ban != null, "Order.Banner banner is null");	

				return ban;
			}
		}

		private object CreateInstance()
		{
			object inst = null;
			
			// Rectangle has no case, so inst stays null and the final assertion fires.
			switch(adType)
			{
			case AdManager.AdType.Interstitial:
				Interstitial ads = Interstitial.Create(adNetwork, key1, key2);
				Debugger.Assert(ads != null, "Order.CreateInstance interstitial is null");
				Debugger.Assert(ads.IsLoadable, "Order.CreateInstance interstitial is not loadable");
				inst = ads;
				break;
			case AdManager.AdType.VideoAd:
				VideoAd vad = VideoAd.Create(adNetwork, key1, key2);
				Debugger.Assert(vad != null, "Order.CreateInstance videoAd is null");
				inst = vad;
				break;
			case AdManager.AdType.Banner:
				Banner ban = Banner.Create(adNetwork, key1, key2, true);
				Debugger.Assert(ban != null, "Order.CreateInstance banner is null");
				inst = ban;
				break;
			}

			Debugger.Assert(inst != null, "Order.CreateInstance inst is null");

			return inst;
		}

		public void Load(System.Action<bool> callback)
		{
			// The ad object is built once and reused by every later load of this order.
			if(instance == null) {
				instance = CreateInstance();
			}

			Debugger.Assert(instance != null, "Order.Load instance is null");

			// ChangeStatus asserts the order was in Init here.
			ChangeStatus(Status.Loading);
			requestCnt++;
			
			switch(adType) 
			{
			case AdManager.AdType.Interstitial:
				Interstitial.Load((bool success) => {
					// Checks that no other transition happened while the network was loading.
					Debugger.Assert(status == Status.Loading, "Order.Load status is not Loading");
					if(success) loadSuccessCnt++;
					else	 	loadFailCnt++;		
					
					ChangeStatus(success ? Status.Loaded : Status.LoadFailed);
					
					Platform.SafeCallback(callback, success);
				});
				break;
				
			case AdManager.AdType.VideoAd:
				Debugger.Assert(Context.BADManager != null, "Order.Load Context.BADManager is null");
				// Video ads get no load call; the coroutine polls availability instead, so the
				// callback can arrive up to a minute later.
				Context.BADManager.StartCoroutine(CoCheckVideoAdAvailability(callback));
				break;
			case AdManager.AdType.Banner:
				Banner.Load((bool success) => {
					if(success) loadSuccessCnt++;
					else	 	loadFailCnt++;		
					
					ChangeStatus(success ? Status.Loaded : Status.LoadFailed);
					
					Platform.SafeCallback(callback, success);
				});
				break;
			}
		}

		IEnumerator CoShow(IZone zone, System.Action shownCallback, System.Action closeCallback) 
		{
			Debugger.Assert(zone != null, "AdManager.Order.CoShow zone is null");

			ChangeStatus(Status.Show);
			showCnt++;					

		    float del = zone.GetDelay();
		    // During the zone delay the scene is locked with the app's display name as message,
		    // and it is unlocked before the ad shows.
		    if(del > 0) {
                Scene.LockWithMsg(Context.BMPlatform.appDisplayName);
		        yield return new WaitForSeconds(del);
                Scene.UnlockWithMsg();
		    }
			
			Debugger.Log("AdManager.Order.CoShow - COND("+zone.GetCondition()+") "  + this);

			switch(adType) 
			{
			case AdManager.AdType.Interstitial:
				Platform.SetRecoverPoint("admanager");
				// closeCallback runs before the reset to Init, so during it the order is still in
				// Show and not loadable.
				Interstitial.Show(zone.GetCondition(), shownCallback, () => {
					Platform.SafeCallback(closeCallback);
					ChangeStatus(Status.Init);
				});
				break;
			case AdManager.AdType.VideoAd:
				Platform.SetRecoverPoint("admanager");
				// The shown callback fires a frame later, before any result; the result's success
				// flag is ignored and the order returns to Init either way.
				if(shownCallback != null)
					TaskManager.DoNextFrame(() => { shownCallback(); });
				VideoAd.Show(zone, (bool success) => {
					Platform.SafeCallback(closeCallback);
					ChangeStatus(Status.Init);
				});
				break;
			case AdManager.AdType.Banner:
				// Banners remain in Show; this method never moves them back to Init.
				Banner.Show();
				if(shownCallback != null)
					TaskManager.DoNextFrame(() => { shownCallback(); });
				break;
			}
		}

		public void Show(IZone zone, System.Action shownCallback, System.Action closeCallback)
		{
			Debugger.Assert(instance != null, "Order.Show instance is null");
			Debugger.Assert(IsLoaded, "Order.Show order is not loaded");
			Debugger.Assert(zone != null, "Order.Show zone is null");
				
				Context.BADManager.StartCoroutine(CoShow(zone, shownCallback, closeCallback));
		}

		IEnumerator CoCheckVideoAdAvailability(System.Action<bool> callback)
		{
			var videoAd = VideoAd;
		
			float startTime = Time.realtimeSinceStartup;
			// Polls once per frame using real time, so time scale does not change the 60 s limit;
			// an ad ready after 12 s yields Loaded.
			while(!videoAd.IsAvailable() && (Time.realtimeSinceStartup - startTime) <= 60.0f) {
				yield return null;
			}
			
			// On timeout the load fails, and the order is re-armed 30 s later like any failed load.
			if((Time.realtimeSinceStartup - startTime) > 60.0f) {
				// The outcome is decided by elapsed time, not availability, so an ad that becomes
				// ready on the first frame past 60 s still counts as failed.
				ChangeStatus(Status.LoadFailed);
                loadFailCnt ++;
				Platform.SafeCallback(callback, false);
			} else {
				ChangeStatus(Status.Loaded);
				loadSuccessCnt++;
				Platform.SafeCallback(callback, true);
			}
		}

		public override string ToString()
		{
			// Example: id a1, Loaded, network net, Banner, 3 requests, 2 successes, 1 failure, 0
			// shows gives OD(a1/Loaded) ADN(net) ADT(Banner) RLFS(3,2,1,0).
			return "OD(" + id + "/" + status + ") ADN(" + adNetwork + ") ADT("+adType+") RLFS("+requestCnt+","+loadSuccessCnt+","+loadFailCnt+","+showCnt+")";
		}

		void ChangeStatus(Status ns)
		{				
			// Traced: Init 0 expects 1 Loading, Loaded 2 expects 3 Show, Show 3 expects min(4,4) %
			// 4 = 0 Init, LoadFailed 4 expects Init.
			if(status == Status.Loading)
				Debugger.Assert(ns == Status.Loaded || ns == Status.LoadFailed, "Order.ChangeStatus " + status + "->" + ns);
			else
				 Debugger.Assert(Mathf.Min((int)status + 1, (int)Status.LoadFailed) % (int)Status.LoadFailed  == (int)ns, "Order.ChangeStatus " + status + "->" + ns);
			
			// Setting the same status again neither logs nor schedules another reset.
			if(status != ns) {
				status = ns;
				
				Debugger.Log("AdManager.Order.StatusChange - " + this );

                if(status == Status.LoadFailed) {
                   TaskManager.DoSecondsAfter(()=> {
						// This reset writes status directly, bypassing the transition check, and
						// sets Init whatever the status is when the 30 s elapse.
						status = Status.Init;
                       	Debugger.Log("AdManager.Order.StatusChange - " + this );
                   }, 30.0f);
                }
				
			}
		}
	}

}
