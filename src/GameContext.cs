/*
 * Plain data types hold ad lists, a single ad and version settings, each ad with two textures;
 * GameContext, a singleton, keeps an optional ad config and reads flags from it.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class GameAdData
{
    public bool status;
    public GameAd[] data;
}

public class GameInfoData
{
    public bool status;
    public GameAd data;
}
public class GameConfig
{
    public int version;
    public bool forceUpdate;
    public string message;
    public string url;
}

public class GameAd
{
    public string _id;
    public string gameName;
    public string smallImageUrl;
    public string bigImageUrl;
    public string icon;
    public string url;
    public string gPlus;
    public GameConfig gameConfig;
    public bool adStatus;
    public bool isMoregame;
    public bool status;
    public Texture2D textureAdSmall;
    public Texture2D textureAdFull;
}
public class GameContext : SingletonGame<GameContext>
{
    public CrossAdsConfig crossAdConfig { get; set; }
    public bool HasShowUpgradeVersion { get; set; }
    /// <summary>
    /// A missing config is replaced by a default that is kept, so this yields false until
    /// crossAdConfig is assigned.
    /// </summary>
    public bool IsGooglePlus()
    {
        if(crossAdConfig == null)
        {
            crossAdConfig = new CrossAdsConfig()
            {
                googlePlus = false
            };
            return crossAdConfig.googlePlus;
        }
        return crossAdConfig.googlePlus;
    }
    /// <summary>
    /// Here the default sets only interShow, so whichever flag method runs first also fixes the
    /// other flag's default.
    /// </summary>
    public bool IsShowInter()
    {
        if(crossAdConfig == null)
        {
            crossAdConfig = new CrossAdsConfig()
            {
                interShow = true
            };
            return crossAdConfig.interShow;
        }
        return crossAdConfig.interShow;
    }
}
