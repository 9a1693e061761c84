using System.Collections.Generic;
using System.Threading.Tasks;
using LitJson;

// A player as the online database keeps it under /users/<userId>: name, avatar, the solo and team arena standings and
// the user stats shown to others.
public class User
{
    public string userId;
    public string name;
    public string avatarId;
    public ArenaStats soloStats = new ArenaStats();
    public ArenaStats teamStats = new ArenaStats();
    public UserStats userStats;

    // Fills this user from the database; false when there is no such user.
    public Task<bool> Load(string userId)
    {
        this.userId = userId;
        return FirebaseMP.DatabaseRef.Child("users").Child(userId).GetValueAsync().ContinueWith(task =>
        {
            if (task.IsFaulted || !task.Result.Exists)
                return false;
            FromJson(JsonMapper.ToObject(task.Result.GetRawJsonValue()));
            return true;
        }, TaskContinuationOptions.ExecuteSynchronously);
    }

    public void FromJson(JsonData jData)
    {
        bool isMine = FirebaseMP.myUser != null && FirebaseMP.myUser.userId == userId;
        name = jData.ContainsKey("name") ? jData["name"].ToString() : string.Empty;
        avatarId = jData.ContainsKey("ava") ? jData["ava"].ToString() : string.Empty;
        soloStats = ArenaStats.FromJson(jData.ContainsKey(ArenaRankType.solo.ToString()) ? jData[ArenaRankType.solo.ToString()] : null, isMine);
        teamStats = ArenaStats.FromJson(jData.ContainsKey(ArenaRankType.team.ToString()) ? jData[ArenaRankType.team.ToString()] : null, isMine);
        userStats = jData.ContainsKey("userStats") ? UserStats.FromJson(jData["userStats"]) : null;
    }

    public ArenaStats GetStats(ArenaRankType rankType)
    {
        return rankType == ArenaRankType.solo ? soloStats : teamStats;
    }

    // Writes name, avatar and both arena standings (the user stats are written by UserStats itself).
    public Task<bool> Save()
    {
        Dictionary<string, object> update = new Dictionary<string, object>();
        string node = "/users/" + userId + "/";
        update[node + "name"] = name;
        update[node + "ava"] = avatarId;
        update[node + ArenaRankType.solo.ToString()] = soloStats.ToDictionary();
        update[node + ArenaRankType.team.ToString()] = teamStats.ToDictionary();
        return FirebaseMP.Write(update);
    }
}
