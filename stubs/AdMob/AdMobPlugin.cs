// Stand-in for the AdMob plug-in: no ads are shown or fetched; asking for an interstitial is only logged.
using UnityEngine;

public class AdMobPlugin : MonoBehaviour
{
	public void admob_ShowInterstitial()
	{
		Debug.Log("AdMob stand-in: an interstitial would show here (no ads)");
	}
}
