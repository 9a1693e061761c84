/*
 * Online play kept in shared static state. Login and SignIn set myUser and claim the account's
 * session, and every Write first checks through MPValidate that the session is still this
 * device's. RefreshRank runs when an arena kind is opened. It settles any pending season result or
 * idle rank loss, or else sets arenaOpened. Update then calls Poll every two seconds. Poll raises
 * OnUpdate so the screen calls GetArenaMembers, which joins or loads myArena. Poll reloads the
 * arena, finishes it once ended and announces changes. FindGame stores the opponent that
 * GetHeroStats and EndGame use, and the finishing flag keeps FinishArena from running twice at
 * once.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Facebook.Unity;
using Firebase.Auth;
using Firebase.Database;
using GooglePlayGames;
using LitJson;
using UnityEngine;
using UnityEngine.UI;

// The game's online layer over the Firebase database: signing in (Facebook or Google Play Games), the users, the arenas
// (joining one of the player's rank, its members, items, traps and log, finding an opponent, the points of a fight, the
// season's end and its rewards, losing rank when idle), the server's clock, gift codes and avatars.
//
// Database layout:
//   /users/<userId>                  name, ava, session, solo and team standings (ArenaStats), userStats, giftcodes
//   /arenas/<solo|team>/<arenaId>    rank, prep/going/sum/end times, members, traps (by place), logs
//   /leaderboard/<type>/<userId>     val, upd (written by MPLeaderboard)
//   /giftcodes/<CODE>                rewards {currency: amount}, end (optional, ticks)
public class FirebaseMP : MonoBehaviour
{
    /// <summary>
    /// Picks the sign-in path Login takes: the Facebook SDK or Google Play Games.
    /// </summary>
    public enum AuthMethod
    {
        fb,
        gpgs
    }

    // One rank step of the ladder: every rank of CONFIG_Arena["rank"] has as many levels as its "promotion" list.
    public class FlatRank
    {
        /// <summary>
        /// The rank's config key followed by the step's level as a Roman numeral, such as
        /// "&lt;key&gt; II".
        /// </summary>
        public string name;
        public int rankId;
        public int level;
        /// <summary>
        /// Read from the rank's "reviveCost" list at this step's level.
        /// </summary>
        public int reviveCost;
    }

    /// <summary>
    /// Raised by SyncHost and Poll when the loaded arena changed, or when the opened screen still
    /// has to load one.
    /// </summary>
    public static Action OnUpdate;
    public static Action OnLogKicked;
    /// <summary>
    /// Arguments are reward (0 promoted, 1 rank kept, 2 demoted), the old rank and whether the
    /// change came from idle rank loss.
    /// </summary>
    public static Action<int, int, bool> OnFinishArena;
    /// <summary>
    /// Raised before FinishArena reads or writes anything.
    /// </summary>
    public static Action OnClientFinishArena;

    // The debug harness sets it: every arena time and item duration then counts seconds instead of minutes.
    public static bool testEnabled;
    /// <summary>
    /// Set by RefreshRank. GetCurrentArenaStats, SetTeam, GetHeroStats and StartHeroesRest read it.
    /// </summary>
    public static ArenaRankType selectedRankType;
    public static User myUser;
    public static MPArena myArena;

    static FirebaseMP _instance;
    static DatabaseReference databaseRef;
    static List<FlatRank> _flatRankConfig;
    static string mySession;
    /// <summary>
    /// Set by FindGame and cleared at the start of EndGame.
    /// </summary>
    static User opponent;
    /// <summary>
    /// Set while FinishArena runs. Poll skips its work and other calls return at once until it is
    /// cleared.
    /// </summary>
    static bool finishing;
    static bool arenaOpened; // an arena kind was opened (RefreshRank gave false) and not left
    static bool clockStarted;
    static DateTime clockStart;
    static float clockStartRealtime;

    const float PollSeconds = 2f;
    float nextPoll;
    /// <summary>
    /// The state seen at the last load. Time alone moves an arena from one state to the next
    /// without its data changing, so Poll compares this as well.
    /// </summary>
    ArenaState lastState;

    /// <summary>
    /// Uses the existing component if there is one, else creates a GameObject for it, whose Awake
    /// then keeps it across scenes.
    /// </summary>
    public static FirebaseMP instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = FindObjectOfType<FirebaseMP>();
                if (_instance == null)
                    _instance = new GameObject("FirebaseMP").AddComponent<FirebaseMP>();
            }
            return _instance;
        }
    }

    public static DatabaseReference DatabaseRef
    {
        get
        {
            // The root reference is fetched on first use.
            if (databaseRef == null)
                instance.InitDatabase();
            return databaseRef;
        }
    }

    void Awake()
    {
        // A second copy, such as one in a reloaded first scene, removes itself so only one
        // instance polls.
        if (_instance != null && _instance != this)
        {
            Destroy(gameObject);
            return;
        }
        _instance = this;
        DontDestroyOnLoad(gameObject);
    }

    public void InitDatabase()
    {
        databaseRef = FirebaseDatabase.DefaultInstance.RootReference;
    }

    #region TIME
    // The server's clock: UTC as read when first asked, then running with the game's own time.
    public static DateTime GetServerTime()
    {
        if (!clockStarted)
        {
            clockStart = DateTime.UtcNow;
            clockStartRealtime = Time.realtimeSinceStartup;
            clockStarted = true;
        }
        // realtimeSinceStartup is not slowed by timeScale, so this clock keeps running while the
        // game is paused.
        return clockStart.AddSeconds(Time.realtimeSinceStartup - clockStartRealtime);
    }

    public static DateTime Today
    {
        get { return GetServerTime().Date; }
    }

    public static float buffTimeMult
    {
        // Config times are in minutes. Under test, a value of 30 becomes 0.5 minutes, which is 30
        // seconds.
        get { return testEnabled ? 1f / 60f : 1f; }
    }

    static TimeSpan ConfigMinutes(string key)
    {
        // For example, time.prep 60 gives 60 minutes, or 60 seconds under test.
        return TimeSpan.FromMinutes(ConfigManager.CONFIG_Arena["time"][key].ToFloat() * buffTimeMult);
    }
    #endregion

    #region DATABASE
    static async Task<JsonData> Read(string path)
    {
        DataSnapshot snap = await DatabaseRef.Child(path).GetValueAsync();
        // Null when nothing is stored at the path.
        return snap.Exists ? JsonMapper.ToObject(snap.GetRawJsonValue()) : null;
    }

    // Writes as the signed-in player: only while this device still holds the account's session.
    internal static async Task<bool> Write(Dictionary<string, object> update)
    {
        if (!await MPValidate())
            return false;
        try
        {
            // All paths go in one multi-path update, and a null value deletes its node.
            await DatabaseRef.UpdateChildrenAsync(update);
            return true;
        }
        catch (Exception e)
        {
            Debug.LogError(e);
            return false;
        }
    }

    // True while the signed-in player's session is the account's latest; a newer sign-in elsewhere logs this one out.
    public static async Task<bool> MPValidate()
    {
        if (myUser == null)
            return false;
        // A missing session node also fails the match, which signs this device out.
        DataSnapshot snap = await DatabaseRef.Child("users").Child(myUser.userId).Child("session").GetValueAsync();
        if (snap.Value as string == mySession)
            return true;

        Debug.LogWarning("SESSION TAKEN BY ANOTHER SIGN-IN");
        // State is cleared before OnLogKicked is raised, so its handlers already see the player
        // signed out.
        myUser = null;
        myArena = null;
        mySession = null;
        FirebaseAuth.DefaultInstance.SignOut();
        if (OnLogKicked != null)
            OnLogKicked();
        return false;
    }
    #endregion

    #region LOGIN
    // Signs in with the method, then loads (or starts) the player's account; onFinish(success, isNewUser).
    public static void Login(Action<bool, bool> onFinish, AuthMethod method)
    {
        switch (method)
        {
            case AuthMethod.fb:
                if (!FB.IsInitialized)
                    FB.Init(() => LoginFacebook(onFinish));
                else
                    LoginFacebook(onFinish);
                break;
            case AuthMethod.gpgs:
                PlayGamesPlatform.Activate();
                // On success, the server auth code becomes a Firebase credential, and the Play
                // Games user name is offered as the account name.
                Social.localUser.Authenticate(success =>
                {
                    if (success)
                        SignIn(PlayGamesAuthProvider.GetCredential(PlayGamesPlatform.Instance.GetServerAuthCode()), Social.localUser.userName, onFinish);
                    else
                        onFinish(false, false);
                });
                break;
        }
    }

    static void LoginFacebook(Action<bool, bool> onFinish)
    {
        FB.LogInWithReadPermissions(new List<string> { "public_profile" }, result =>
        {
            if (!FB.IsLoggedIn)
            {
                onFinish(false, false);
                return;
            }
            // The first name is only used to name a new account. On a Graph error it stays null,
            // and SignIn falls back to the saved name.
            FB.API("/me?fields=first_name", HttpMethod.GET, graph =>
            {
                string firstName = null;
                if (graph.Error == null)
                {
                    JsonData me = JsonMapper.ToObject(graph.RawResult);
                    if (me.ContainsKey("first_name"))
                        firstName = me["first_name"].ToString();
                }
                SignIn(FacebookAuthProvider.GetCredential(AccessToken.CurrentAccessToken.TokenString), firstName, onFinish);
            });
        });
    }

    static async void SignIn(Credential credential, string providerName, Action<bool, bool> onFinish)
    {
        bool isNewUser;
        try
        {
            FirebaseUser fUser = await FirebaseAuth.DefaultInstance.SignInWithCredentialAsync(credential);
            User user = new User();
            user.userId = fUser.UserId;
            myUser = user;
            // An account that is missing or has no name is treated as new and named here. Its
            // stored data is not overwritten until SetUserNameAva saves it.
            isNewUser = !await user.Load(fUser.UserId) || string.IsNullOrEmpty(user.name);
            if (isNewUser)
            {
                user.name = string.IsNullOrEmpty(providerName) ? ConfigManager.DATA_GAMESAVE["nameAccount"].ToString() : providerName;
                user.avatarId = ConfigManager.DATA_GAMESAVE["avatar"].ToString();
                // The saved avatar is used first, and a random hero portrait only when none is
                // saved.
                if (string.IsNullOrEmpty(user.avatarId))
                    user.avatarId = GetRandomAvaId();
            }

            // A new session: any other device signed in to this account is logged out at its next check.
            mySession = Guid.NewGuid().ToString("N");
            // Written for returning players too, replacing the session of any earlier sign-in.
            await DatabaseRef.Child("users").Child(user.userId).Child("session").SetValueAsync(mySession);
        }
        catch (Exception e)
        {
            Debug.LogError(e);
            // Clearing myUser makes onFinish report failure.
            myUser = null;
            isNewUser = false;
        }

        // A failed sync is only logged, so the sign-in still completes.
        try
        {
            if (myUser != null)
                SyncStatsAndScores();
        }
        catch (Exception e)
        {
            Debug.LogError(e);
        }

        try
        {
            // Guarded because an exception escaping an async void method cannot be caught by the
            // caller.
            onFinish(myUser != null, isNewUser);
        }
        catch (Exception e)
        {
            Debug.LogException(e);
        }
    }

    // The player's stats and the scores kept while offline go up with the account.
    static void SyncStatsAndScores()
    {
        if (UserStats.myStats != null)
            UserStats.SyncMyStats();

        if (ConfigManager.DATA_GAMESAVE.ContainsKey("leaderboardCache"))
        {
            JsonData cache = ConfigManager.DATA_GAMESAVE["leaderboardCache"];
            List<string> keys = cache.Keys.ToList();
            // The cache is emptied before the scores are sent again. Only the last SetScore call
            // gets true as its third argument.
            ConfigManager.DATA_GAMESAVE["leaderboardCache"] = JsonMapper.ToObject("{}");
            for (int i = 0; i < keys.Count; i++)
                MPLeaderboard.SetScore((LeaderboardType)Enum.Parse(typeof(LeaderboardType), keys[i]), cache[keys[i]].ToInt(), i == keys.Count - 1);
        }
        MPLeaderboard.RefreshMyStats();
    }

    /// <summary>
    /// Saves the user record, then copies the name and avatar into every arena the player is a
    /// member of, so other players see the change. The result is true only if both writes succeed.
    /// </summary>
    public async Task<bool> SetUserNameAva(string name, string avaId)
    {
        if (myUser == null)
            return false;
        myUser.name = name;
        myUser.avatarId = avaId;
        ConfigManager.DATA_GAMESAVE["avatar"] = avaId;

        bool ok = await myUser.Save();
        Dictionary<string, object> update = new Dictionary<string, object>();
        foreach (ArenaRankType rankType in Enum.GetValues(typeof(ArenaRankType)))
        {
            string arenaId = myUser.GetStats(rankType).arenaId;
            if (!string.IsNullOrEmpty(arenaId))
            {
                update["/arenas/" + rankType + "/" + arenaId + "/members/" + myUser.userId + "/name"] = name;
                update["/arenas/" + rankType + "/" + arenaId + "/members/" + myUser.userId + "/ava"] = avaId;
            }
        }
        if (update.Count > 0)
            ok &= await Write(update);
        return ok;
    }
    #endregion

    #region AVATARS
    // Avatars are the heroes' head portraits.
    public static string GetRandomAvaId()
    {
        return ConfigManager.CONFIG_CHARACTERS.GetKeyByIndex(UnityEngine.Random.Range(0, ConfigManager.CONFIG_CHARACTERS.Count));
    }

    public static void ShowAvatar(Image img, string avaId)
    {
        // An unknown or empty id leaves the image's sprite as it was.
        if (!string.IsNullOrEmpty(avaId) && ConfigManager.CONFIG_CHARACTERS.ContainsKey(avaId))
            img.sprite = ConfigManager.GetHeroSprite(avaId, HeroSprite.HeadPortrait);
    }
    #endregion

    #region RANKS
    public static List<FlatRank> flatRankConfig
    {
        get
        {
            if (_flatRankConfig == null)
            {
                // Built on first use and kept. For example, ranks whose promotion lists hold 3 and
                // 2 entries give 5 steps: steps 0 to 2 are rank 0 at levels 0 to 2, and steps 3
                // and 4 are rank 1 at levels 0 and 1.
                _flatRankConfig = new List<FlatRank>();
                JsonData ranks = ConfigManager.CONFIG_Arena["rank"];
                for (int i = 0; i < ranks.Count; i++)
                    for (int l = 0; l < ranks[i]["promotion"].Count; l++)
                        _flatRankConfig.Add(new FlatRank
                        {
                            name = ranks.GetKeyByIndex(i) + " " + (l + 1).ToRoman(),
                            rankId = i,
                            level = l,
                            reviveCost = ranks[i]["reviveCost"][l].ToInt()
                        });
            }
            return _flatRankConfig;
        }
    }

    // { rank index in CONFIG_Arena["rank"], level within it } of a step of the ladder.
    public static int[] GetRankIndex(int rank)
    {
        // Out-of-range ranks are clamped, so -1 maps to the first step and a too-large rank to the
        // top one.
        FlatRank f = flatRankConfig[Mathf.Clamp(rank, 0, flatRankConfig.Count - 1)];
        return new int[] { f.rankId, f.level };
    }

    public static ArenaStats GetCurrentArenaStats()
    {
        return myUser.GetStats(selectedRankType);
    }

    // How many end the season in the promotion, retention and demotion zones. The top step promotes nobody and the
    // bottom step demotes nobody.
    public static int[] GetZoneLimits(ArenaRankType rankType)
    {
        // The loaded arena's rank is preferred when it is of this kind, since it is the rank the
        // season is being played at.
        int rank = myArena != null && myArena.rankType == rankType ? myArena.rank : myUser.GetStats(rankType).rank;
        return ZoneLimits(rank);
    }

    static int[] ZoneLimits(int rank)
    {
        rank = Mathf.Clamp(rank, 0, flatRankConfig.Count - 1);
        FlatRank f = flatRankConfig[rank];
        JsonData config = ConfigManager.CONFIG_Arena["rank"][f.rankId];
        int size = ConfigManager.CONFIG_Arena["size"].ToInt();
        // Example with size 20, promotion 5 and retention 10: {5, 10, 5}. At the top step
        // promotion is 0, giving {0, 10, 10}. At the bottom step retention takes size minus
        // promotion, so demotion is 0.
        int promotion = rank >= flatRankConfig.Count - 1 ? 0 : config["promotion"][f.level].ToInt();
        int retention = rank <= 0 ? size - promotion : config["retention"][f.level].ToInt();
        return new int[] { promotion, retention, Mathf.Max(0, size - promotion - retention) };
    }

    // Opening an arena kind: first any season result not yet shown, a season that has ended, or rank lost while idle
    // (each raises OnFinishArena and gives true); false when the arena can be shown. The screen then loads its arena
    // anew on the next poll.
    public static async Task<bool> RefreshRank(ArenaRankType rankType)
    {
        selectedRankType = rankType;
        myArena = null;
        // Cleared first, so Poll raises no OnUpdate until this call reports the arena can be
        // shown.
        arenaOpened = false;
        if (myUser == null)
            return false;

        // Reloaded so that standings changed on another device are seen.
        await myUser.Load(myUser.userId);
        ArenaStats stats = myUser.GetStats(rankType);
        // pendingReward stays at -1 once claimed, so any value of 0 or more is a result not yet
        // shown.
        if (stats.pendingReward >= 0)
        {
            if (OnFinishArena != null)
                OnFinishArena(stats.pendingReward, stats.pendingOldRank, stats.pendingExpired);
            return true;
        }

        if (!string.IsNullOrEmpty(stats.arenaId))
        {
            MPArena arena = await LoadArena(rankType, stats.arenaId);
            // A missing or ended arena is settled now, not shown.
            if (arena == null || arena.GetState() == ArenaState.end)
            {
                await FinishArena(stats.arenaId, rankType, stats.rank);
                return true;
            }
            arenaOpened = true;
            return false;
        }

        double expire = ConfigMinutes("expire").TotalMinutes;
        if (stats.rank > 0 && stats.lastArenaEnded.Ticks > 0 && expire > 0)
        {
            // Whole expiry periods since the last season ended. Example: expire 1440 and 3000
            // minutes idle give 2 drops, taking rank 5 to 3.
            int drops = (int)((GetServerTime() - stats.lastArenaEnded).TotalMinutes / expire);
            if (drops > 0)
            {
                int oldRank = stats.rank;
                stats.rank = Mathf.Max(0, stats.rank - drops);
                // The clock restarts now, so the same idle time is not counted again at the next
                // opening.
                stats.lastArenaEnded = GetServerTime();
                stats.pendingReward = 2;
                stats.pendingOldRank = oldRank;
                stats.pendingExpired = true;
                await Write(new Dictionary<string, object> { { "/users/" + myUser.userId + "/" + rankType, stats.ToDictionary() } });
                if (OnFinishArena != null)
                    OnFinishArena(2, oldRank, true);
                return true;
            }
        }
        arenaOpened = true;
        return false;
    }

    public static void ClearRankType()
    {
        myArena = null;
        arenaOpened = false;
        selectedRankType = default(ArenaRankType);
    }

    // The season result has been shown and paid: it is not shown again.
    public static void ClaimReward(ArenaRankType rankType)
    {
        if (myUser == null)
            return;
        ArenaStats stats = myUser.GetStats(rankType);
        if (stats.pendingReward < 0)
            return;
        stats.pendingReward = -1;
        // The local flag is cleared first. The write is not awaited, so this returns before the
        // database changes.
        Write(new Dictionary<string, object> { { "/users/" + myUser.userId + "/" + rankType + "/result", null } });
    }
    #endregion

    #region ARENA
    internal static int TeamSize(ArenaRankType rankType)
    {
        // Solo fights use one hero, and every other kind a team of three.
        return rankType == ArenaRankType.solo ? 1 : 3;
    }

    static async Task<MPArena> LoadArena(ArenaRankType rankType, string arenaId)
    {
        DataSnapshot snap = await DatabaseRef.Child("arenas").Child(rankType.ToString()).Child(arenaId).GetValueAsync();
        return snap.Exists ? new MPArena(arenaId, rankType, snap.GetRawJsonValue()) : null;
    }

    // The player's arena of that kind, joined first if there is none: the zones' members, best first.
    public async Task<List<ArenaMember>[]> GetArenaMembers(ArenaRankType rankType)
    {
        if (myUser == null)
            return null;

        ArenaStats stats = myUser.GetStats(rankType);
        // A player without an arena of this kind joins one first, and gets null if joining fails.
        if (string.IsNullOrEmpty(stats.arenaId) && !await JoinArena(rankType, stats))
            return null;

        MPArena arena = await LoadArena(rankType, stats.arenaId);
        if (arena == null)
            return null;
        myArena = arena;
        // Seeds the state Poll compares against.
        lastState = arena.GetState();
        // The player's place may already hold a trap laid by someone else.
        await CheckTrapAtMyPos();
        return SplitZones(myArena);
    }

    // Matchmaking: the oldest arena of the player's rank still preparing and not full, else a new one.
    static async Task<bool> JoinArena(ArenaRankType rankType, ArenaStats stats)
    {
        DateTime now = GetServerTime();
        int size = ConfigManager.CONFIG_Arena["size"].ToInt();
        JsonData arenas = await Read("/arenas/" + rankType);
        string arenaId = null;
        if (arenas != null && arenas.IsObject)
            foreach (string key in arenas.Keys)
            {
                JsonData a = arenas[key];
                int members = a.ContainsKey("members") ? a["members"].Count : 0;
                // Takes the first listed arena with the player's rank, whose going time has not
                // come and that has fewer than size members.
                if (a["rank"].ToInt() == stats.rank && now < new DateTime(a["going"].ToLong()) && members < size)
                {
                    arenaId = key;
                    break;
                }
            }

        Dictionary<string, object> update = new Dictionary<string, object>();
        if (arenaId == null)
        {
            // Push makes a new unique key on the client. Nothing is stored until the update below.
            arenaId = DatabaseRef.Child("arenas").Child(rankType.ToString()).Push().Key;
            // Example with prep 60, going 1440 and sum 30: the fights open 60 minutes from now,
            // run for 1440 minutes, and the arena ends 30 minutes after that. All times are stored
            // as ticks.
            DateTime going = now + ConfigMinutes("prep");
            DateTime sum = going + ConfigMinutes("going");
            DateTime end = sum + ConfigMinutes("sum");
            string node = "/arenas/" + rankType + "/" + arenaId + "/";
            update[node + "rank"] = stats.rank;
            update[node + "prep"] = now.Ticks;
            update[node + "going"] = going.Ticks;
            update[node + "sum"] = sum.Ticks;
            update[node + "end"] = end.Ticks;
        }
        // The player joins with ammr 0, together with the join time.
        update["/arenas/" + rankType + "/" + arenaId + "/members/" + myUser.userId] = new Dictionary<string, object>
        {
            { "name", myUser.name },
            { "ava", myUser.avatarId },
            { "ammr", 0 },
            { "joined", now.Ticks }
        };
        update["/users/" + myUser.userId + "/" + rankType + "/arenaId"] = arenaId;
        // Arena creation, membership and the user's arenaId go in one update, and the local
        // arenaId is set only after it succeeds.
        if (!await Write(update))
            return false;
        stats.arenaId = arenaId;
        Debug.Log("JOINED ARENA " + rankType + " " + arenaId);
        return true;
    }

    static List<ArenaMember>[] SplitZones(MPArena arena)
    {
        int[] limits = ZoneLimits(arena.rank);
        List<ArenaMember>[] ret = new List<ArenaMember>[3];
        int start = 0;
        for (int i = 0; i < ret.Length; i++)
        {
            // Example with limits {5, 10, 5} and 18 members: zones of 5, 10 and 3. With 3 members:
            // 3, 0 and 0. The last zone takes every member left.
            int count = i == ret.Length - 1 ? Mathf.Max(0, arena.aMembers.Count - start) : Mathf.Clamp(limits[i], 0, Mathf.Max(0, arena.aMembers.Count - start));
            ret[i] = arena.aMembers.GetRange(start, count);
            start += count;
        }
        return ret;
    }

    public static ArenaMember GetMyArenaMember()
    {
        return myArena == null || myUser == null ? null : myArena.aMembers.Find(m => m.userId == myUser.userId);
    }

    internal static bool IsBuffActive(ArenaBuff buff, DateTime now)
    {
        // Active while there is no end time or it is still ahead, and while timesLeft is nonzero,
        // so a negative count does not end it.
        return (buff.endTime.Ticks == 0 || buff.endTime > now) && buff.timesLeft != 0;
    }

    // Points an item takes from its target when it lands (CONFIG_Equips["arena"][id]["damage"]).
    internal static int GetBuffDamage(string buffId)
    {
        JsonData item = ConfigManager.CONFIG_Equips["arena"][buffId];
        return item.ContainsKey("damage") ? item["damage"].ToInt() : 0;
    }

    // How a lasting item scales the points its carrier wins (CONFIG_Equips["arena"][id]["mult"]).
    static float GetBuffMult(string buffId)
    {
        JsonData item = ConfigManager.CONFIG_Equips["arena"][buffId];
        return item.ContainsKey("mult") ? item["mult"].ToFloat() : 1f;
    }

    // A trap laid on the place the player now holds goes off on the player (never on the one who laid it).
    static async Task CheckTrapAtMyPos()
    {
        // Places are indexes in the member list, and the same index selects the trap.
        int pos = myArena.IndexOf(myUser.userId);
        if (pos < 0 || myArena.traps == null || pos >= myArena.traps.Length || myArena.traps[pos] == null || myArena.traps[pos].ownerId == myUser.userId)
            return;

        ArenaTrap trap = myArena.traps[pos];
        ArenaMember me = myArena.aMembers[pos];
        Dictionary<string, ArenaBuff> buffs = me.negativeBuffs ?? new Dictionary<string, ArenaBuff>();
        string node = myArena.Node;
        Dictionary<string, object> update = new Dictionary<string, object>();
        int damage = 0;
        foreach (string buffId in trap.buffs.Keys)
        {
            ArenaBuff buff = ArenaBuff.CreateBuff(buffId);
            // Only items with an end time or a use count are kept on the player as lasting
            // effects. The rest only deal their damage.
            if (buff.endTime.Ticks > 0 || buff.timesLeft >= 0)
                buffs[buffId] = buff;
            int d = GetBuffDamage(buffId);
            damage += d;
            // Each item of the trap gets its own log entry under a pushed key.
            string logKey = DatabaseRef.Child("arenas").Child(myArena.rankType.ToString()).Child(myArena.arenaId).Child("logs").Push().Key;
            update[node + "logs/" + logKey] = new ArenaLogEntry(GetServerTime(), buffId, string.Empty, myUser.userId, ArenaBuffTarget.currentPos.ToString(), d, buff.endTime).ToDictionary();
        }
        me.negativeBuffs = buffs.Count > 0 ? buffs : null;
        // Points never go below 0: 10 points hit for 25 leave 0.
        me.ammr = Mathf.Max(0, me.ammr - damage);
        update[node + "members/" + myUser.userId + "/nbuffs"] = me.BuffsToDictionary(buffs);
        update[node + "members/" + myUser.userId + "/ammr"] = me.ammr;
        // Writing null deletes the trap, so it goes off only once.
        update[node + "traps/" + pos] = null;
        Debug.Log("TRAP WENT OFF AT " + pos + " for " + damage);
        if (await Write(update))
            myArena = await LoadArena(myArena.rankType, myArena.arenaId) ?? myArena;
    }

    public static async Task<bool> AddTrapToMyPos(string itemId)
    {
        if (myArena == null || myUser == null)
            return false;
        int pos = myArena.IndexOf(myUser.userId);
        if (pos < 0)
            return false;

        // An existing trap's items are kept so new ones stack on it, and the same item id laid
        // again replaces the earlier one.
        Dictionary<string, ArenaBuff> buffs = myArena.traps != null && myArena.traps[pos] != null ? myArena.traps[pos].buffs : new Dictionary<string, ArenaBuff>();
        buffs[itemId] = ArenaBuff.CreateBuff(itemId);
        Dictionary<string, object> buffsDic = new Dictionary<string, object>();
        foreach (KeyValuePair<string, ArenaBuff> kv in buffs)
            buffsDic[kv.Key] = kv.Value.ToDictionary();
        bool ok = await Write(new Dictionary<string, object>
        {
            { myArena.Node + "traps/" + pos, new Dictionary<string, object> { { "owner", myUser.userId }, { "buffs", buffsDic } } }
        });
        // Reloaded even when the write failed, so the copy matches the database.
        myArena = await LoadArena(myArena.rankType, myArena.arenaId) ?? myArena;
        return ok;
    }

    // Tells every screen showing the arena that it changed, with the arena as it now is.
    public static async void SyncHost()
    {
        if (myArena == null)
            return;
        try
        {
            myArena = await LoadArena(myArena.rankType, myArena.arenaId) ?? myArena;
            if (OnUpdate != null)
                OnUpdate();
        }
        catch (Exception e)
        {
            Debug.LogException(e);
        }
    }

    public static void SetTeam(string[] heroIds)
    {
        if (myUser == null)
            return;
        ArenaStats stats = GetCurrentArenaStats();
        // Empty slots are dropped before the heroes' arena stats are taken.
        stats.heroes = heroIds.Where(id => !string.IsNullOrEmpty(id)).Select(id => HeroStats.GetPlayerHeroStats(id, GameType.Arena)).ToList();
        // The write is not awaited, and the local team is already updated.
        Write(new Dictionary<string, object>
        {
            { "/users/" + myUser.userId + "/" + selectedRankType + "/heroes", stats.heroes.Select(h => (object)ArenaStats.HeroToDictionary(h)).ToList() }
        });
    }

    // The opponent: the arena member with points nearest the player's who has a team for this kind and is not cloaked.
    public async Task<User> FindGame(ArenaRankType rankType)
    {
        if (myArena == null || myArena.rankType != rankType || myArena.GetState() != ArenaState.going)
            throw new InvalidOperationException("The arena is not going on.");
        ArenaMember me = GetMyArenaMember();
        if (me == null)
            throw new InvalidOperationException("The player is not in the arena.");

        IEnumerable<ArenaMember> candidates = myArena.aMembers
            .Where(m => m.userId != me.userId && (m.positiveBuffs == null || !m.positiveBuffs.ContainsKey(ArenaBuffId.cloak.ToString())))
            .OrderBy(m => Math.Abs(m.ammr - me.ammr));
        foreach (ArenaMember m in candidates)
        {
            User user = new User();
            if (await user.Load(m.userId))
            {
                List<HeroStats> heroes = user.GetStats(rankType).heroes;
                if (heroes != null && heroes.Count >= TeamSize(rankType))
                {
                    opponent = user;
                    return user;
                }
            }
        }
        throw new InvalidOperationException("No opponent found.");
    }

    // team 0: the player's heroes for the selected kind; team 1: the opponent found last.
    public static HeroStats[] GetHeroStats(int team)
    {
        if (team == 0)
            return myUser == null || GetCurrentArenaStats().heroes == null ? null : GetCurrentArenaStats().heroes.ToArray();
        return opponent == null || opponent.GetStats(selectedRankType).heroes == null ? null : opponent.GetStats(selectedRankType).heroes.ToArray();
    }

    // After an arena fight (result 1 won, 0 lost): fallen heroes start resting, and while the arena is going on the
    // player's points change by CONFIG_Arena["points"] "win" (scaled by the lasting items' "mult") or "lose" (a negative
    // amount, which a spirit with uses left takes instead).
    public static async Task<bool> EndGame(int result, int myHealth, int enemyHealth)
    {
        Debug.Log("ARENA FIGHT ENDED result:" + result + " health:" + myHealth + "/" + enemyHealth);
        // Cleared first, so GetHeroStats(1) gives null once a fight has ended, whatever follows.
        opponent = null;
        if (myUser == null)
            return false;
        // Rest starts even when the points cannot change.
        StartHeroesRest();

        if (myArena == null || myArena.GetState() != ArenaState.going)
            return false;
        // Fresh data, so items other players put on this member count.
        myArena = await LoadArena(myArena.rankType, myArena.arenaId) ?? myArena;
        ArenaMember me = GetMyArenaMember();
        if (me == null)
            return false;

        Dictionary<string, object> update = new Dictionary<string, object>();
        string node = myArena.Node + "members/" + myUser.userId + "/";
        int points;
        if (result == 1)
        {
            float mult = 1f;
            // Multiplies the mult of every lasting item of both kinds, and an item without mult
            // counts as 1. Example: win 20 with mults 1.5 and 0.5 gives 20 × 0.75 = 15.
            foreach (Dictionary<string, ArenaBuff> buffs in new[] { me.positiveBuffs, me.negativeBuffs })
                if (buffs != null)
                    foreach (string buffId in buffs.Keys)
                        mult *= GetBuffMult(buffId);
            points = Mathf.RoundToInt(ConfigManager.CONFIG_Arena["points"]["win"].ToInt() * mult);
        }
        else
        {
            string spirit = ArenaBuffId.spirit.ToString();
            // One spirit use is spent in place of the loss, and the lower count is written back
            // with the points.
            if (me.positiveBuffs != null && me.positiveBuffs.ContainsKey(spirit) && me.positiveBuffs[spirit].timesLeft > 0)
            {
                me.positiveBuffs[spirit].timesLeft--;
                update[node + "pbuffs"] = me.BuffsToDictionary(me.positiveBuffs);
                points = 0;
            }
            else
            {
                points = ConfigManager.CONFIG_Arena["points"]["lose"].ToInt();
            }
        }
        // Points never go below 0: 10 points after a lose of -25 leave 0.
        me.ammr = Mathf.Max(0, me.ammr + points);
        update[node + "ammr"] = me.ammr;
        if (!await Write(update))
            return false;

        myArena = await LoadArena(myArena.rankType, myArena.arenaId) ?? myArena;
        // The new points may move the player onto a place holding a trap.
        await CheckTrapAtMyPos();
        return true;
    }

    // A hero that fell in the arena rests for CONFIG_Arena["time"]["recover"] minutes before it can fight again.
    static void StartHeroesRest()
    {
        // The suffix picks the save keys, such as healthSolo and countdownSolo.
        string type = selectedRankType == ArenaRankType.solo ? "Solo" : "Team";
        List<HeroStats> heroes = GetCurrentArenaStats().heroes;
        if (heroes == null)
            return;
        DateTime now = GetServerTime();
        foreach (HeroStats hero in heroes)
        {
            if (!ConfigManager.DATA_GAMESAVE["bosses"].ContainsKey(hero.heroId))
                continue;
            JsonData boss = ConfigManager.DATA_GAMESAVE["bosses"][hero.heroId];
            if (boss.ContainsKey("arena") && boss["arena"].ContainsKey("health" + type) && boss["arena"]["health" + type].ToFloat() <= 0)
            {
                long until = boss["arena"].ContainsKey("countdown" + type) ? boss["arena"]["countdown" + type].ToLong() : 0;
                // A countdown is only set when none is still running, so a rest already under way
                // is not extended. Example: recover 30 sets it 30 minutes from now, in ticks.
                if (until < now.Ticks)
                    boss["arena"]["countdown" + type] = (now + ConfigMinutes("recover")).Ticks;
            }
        }
    }

    // The season's end for the player: the zone held decides promotion (0), keeping the rank (1) or demotion (2); the
    // result waits in the standings until ClaimReward. OnClientFinishArena goes first, OnFinishArena last.
    public static async Task FinishArena(string arenaId, ArenaRankType rankType, int rank)
    {
        if (finishing || myUser == null)
            return;
        finishing = true;
        try
        {
            if (OnClientFinishArena != null)
                OnClientFinishArena();

            ArenaStats stats = myUser.GetStats(rankType);
            MPArena arena = await LoadArena(rankType, arenaId);
            // The rank is kept when the arena is gone or the player is not in it.
            int reward = 1;
            DateTime ended = GetServerTime();
            if (arena != null)
            {
                int pos = arena.IndexOf(myUser.userId);
                int[] limits = ZoneLimits(arena.rank);
                if (pos >= 0)
                    reward = pos < limits[0] ? 0 : pos < limits[0] + limits[1] ? 1 : 2;
                // The arena's own end time is used, so idle rank loss counts from the season's
                // scheduled end.
                ended = arena.endTime;
            }
            int newRank = Mathf.Clamp(rank + (reward == 0 ? 1 : reward == 2 ? -1 : 0), 0, flatRankConfig.Count - 1);
            // When clamping leaves the rank unchanged, such as promotion at the top step or
            // demotion at step 0, the result shown is "kept".
            if (newRank == rank)
                reward = 1;

            // The leaderboard is only told about a new best rank.
            bool isBest = newRank > stats.bestRank;
            stats.rank = newRank;
            stats.bestRank = Mathf.Max(stats.bestRank, newRank);
            // With no arena id, the next GetArenaMembers joins a new arena.
            stats.arenaId = string.Empty;
            stats.lastArenaEnded = ended;
            stats.pendingReward = reward;
            stats.pendingOldRank = rank;
            stats.pendingExpired = false;
            await Write(new Dictionary<string, object> { { "/users/" + myUser.userId + "/" + rankType, stats.ToDictionary() } });
            if (isBest)
                MPLeaderboard.SetScore(rankType == ArenaRankType.solo ? LeaderboardType.arenasolo : LeaderboardType.arenateam, newRank);

            if (myArena != null && myArena.arenaId == arenaId)
                myArena = null;
            Debug.Log("ARENA FINISHED " + rankType + " rank " + rank + " -> " + newRank);
            if (OnFinishArena != null)
                OnFinishArena(reward, rank, false);
        }
        finally
        {
            // Reset in finally, so a failed finish does not block later ones.
            finishing = false;
        }
    }

    // Every few seconds: the session is checked, an arena that ended is finished, and a changed arena is reloaded and
    // announced through OnUpdate.
    void Update()
    {
        // Unscaled time keeps polling going while the game is paused or slowed.
        if (Time.unscaledTime < nextPoll)
            return;
        nextPoll = Time.unscaledTime + PollSeconds;
        Poll();
    }

    async void Poll()
    {
        try
        {
            // MPValidate runs only when there is a user and no finish is under way. A failed check
            // signs the player out.
            if (myUser == null || finishing || !await MPValidate())
                return;
            if (myArena == null)
            {
                // No arena loaded yet: the open arena screen loads (or joins) one, once the player opened it.
                if (OnUpdate != null && arenaOpened)
                    OnUpdate();
                return;
            }

            MPArena arena = await LoadArena(myArena.rankType, myArena.arenaId);
            if (arena == null || arena.GetState() == ArenaState.end)
            {
                // The rank passed is the stored one, from which FinishArena works out the new
                // rank.
                await FinishArena(myArena.arenaId, myArena.rankType, myUser.GetStats(myArena.rankType).rank);
                return;
            }
            // The raw JSON is compared as text, and the state as well, since time alone changes
            // it.
            if (arena.rawJson != myArena.rawJson || arena.GetState() != lastState)
            {
                myArena = arena;
                lastState = arena.GetState();
                if (OnUpdate != null)
                    OnUpdate();
            }
        }
        catch (Exception e)
        {
            Debug.LogException(e);
        }
    }
    #endregion

    #region GIFT CODES
    // 1 redeemed (its rewards paid), 0 no such code or expired, -1 already redeemed by this player, -2 not possible now.
    public static async Task<int> RedeemGiftCode(string code)
    {
        // These characters cannot appear in Firebase keys. A bad code gives 0, and no signed-in
        // player gives -2.
        if (myUser == null || string.IsNullOrEmpty(code) || code.IndexOfAny(new[] { '/', '.', '#', '$', '[', ']' }) >= 0)
            return myUser == null ? -2 : 0;
        try
        {
            JsonData gift = await Read("/giftcodes/" + code);
            // The end time is stored as ticks and checked against GetServerTime.
            if (gift == null || (gift.ContainsKey("end") && new DateTime(gift["end"].ToLong()) < GetServerTime()))
                return 0;
            if (await Read("/users/" + myUser.userId + "/giftcodes/" + code) != null)
                return -1;
            // The redemption is recorded before anything is paid, so rewards only follow a stored
            // record, and a failed record gives -2.
            if (!await Write(new Dictionary<string, object> { { "/users/" + myUser.userId + "/giftcodes/" + code, GetServerTime().Ticks } }))
                return -2;

            if (gift.ContainsKey("rewards"))
                foreach (string currency in gift["rewards"].Keys)
                    ConfigManager.AddCurrency((CurrencyType)Enum.Parse(typeof(CurrencyType), currency), gift["rewards"][currency].ToInt(), true, ItemSource.GiftCode);
            AnalyticManager.Instance.ReportEvent("GiftCode", code);
            return 1;
        }
        catch (Exception e)
        {
            Debug.LogError(e);
            // Any failure, including an unknown currency name, gives -2.
            return -2;
        }
    }
    #endregion
}
