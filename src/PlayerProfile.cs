/// <summary>
/// Holds a player's PvP level, points, rank icon id, PvP name and win-rate text as public fields.
/// </summary>
public class PlayerProfile
{
    public int m_pvp_level = 0;
    public int m_pvp_point = 0;
    public string m_rank_icon_id;
    public string m_pvp_name;
    public string m_win_rate_string;
    public PlayerProfile()
    {
    }

    public int UpPvPLevelByPvPPoint(int pvpPoint)
    {
        return 0;
    }
}
