using UnityEngine;
using System;

/// <summary>
	/// This class defines all events a part of our design.
	/// </summary>
	public static class events{
		
		
		public static event EventHandler RateMe;
		public static event EventHandler ShowAds;
		public static event EventHandler HideAds;
		
		/// <summary>
		/// Handlers get a null sender and null args. The check skips the call when nothing is
		/// subscribed, since invoking a null event would throw.
		/// </summary>
		public static void FireShowAds()
		{
			if (ShowAds != null)
				ShowAds(null, null);
		}
		
		public static void FireHideAds()
		{
			if (HideAds != null)
				HideAds(null, null);
		}
}
