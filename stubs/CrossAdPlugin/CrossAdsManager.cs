// Stand-in for CrossAdPlugin.CrossAdsManager (the cross-promotion ads plug-in): there is no ad network, so it shows no
// ads. Instance is the manager of the scene, null while none is there; hiding the floating ads hides nothing on screen.
using UnityEngine;

namespace CrossAdPlugin
{
    public class CrossAdsManager : MonoBehaviour
    {
        public static CrossAdsManager Instance;

        void Awake()
        {
            Instance = this;
        }

        void OnDestroy()
        {
            if (Instance == this) Instance = null;
        }

        public void HideFloatAds()
        {
            Debug.Log("CrossAds: floating ads hidden");
        }
    }
}
