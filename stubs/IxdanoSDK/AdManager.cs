// Stand-in for the Ixdano ad SDK (an ad service, not rebuilt here): it shows no ad and logs each request.
using UnityEngine;

namespace IxdanoSDK
{
    public class AdManager
    {
        public static readonly AdManager Instance = new AdManager();

        public void ShowInterstitial()
        {
            Debug.Log("ad: interstitial requested");
        }
    }
}
