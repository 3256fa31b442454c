/*
 * Holds compile-time constants: one interstitial timing value, nested scene-name strings and
 * nested ad unit identifier strings.
 */
using UnityEngine;

public class GameConsts : MonoBehaviour {
    public const float InterstitialShowTime = 30.0f;

    public class Skenes
    {
        public const string Loader = "";
        public const string Home = "";	
    }
    
	public class Ads
	{
        public const string AdMobId = "ca-app-pub-0000000000000000/0000000000";
        public const string AdMobInterstitial = "ca-app-pub-0000000000000000/0000000000";
	}
	
}
