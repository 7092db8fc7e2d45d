// Stands in for the Google Mobile Ads types that src's banner client interface names; no ads are shown through them.
using System;

namespace GoogleMobileAds.Api
{
	public class AdFailedToLoadEventArgs : EventArgs { }

	public class AdSize { }

	public class AdRequest { }
}
