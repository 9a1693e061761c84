/// <summary>
/// Holds string constants for achievements and leaderboards in one static class that is never
/// instantiated. Most achievement names come in pairs, one plain and one ending in _old, and each
/// name in a pair holds a distinct value, so choosing the wrong one points at a different entry.
/// Four constants begin with leaderboard_ and the rest begin with achievement_. Because they are
/// const, their values are copied into every calling assembly at compile time, so changing one
/// means rebuilding those callers. The members follow no alphabetical or grouped order.
/// </summary>
public static class SB20161220
{
	public const string achievement_maxed_out_old =
		"ACHIEVEMENT_ID_MAXED_OUT_OLD";

	public const string achievement_777 =
		"ACHIEVEMENT_ID_777";

	public const string achievement_warrior =
		"ACHIEVEMENT_ID_WARRIOR";

	public const string achievement_bounty_hunter =
		"ACHIEVEMENT_ID_BOUNTY_HUNTER";

	public const string achievement_meat_grinder =
		"ACHIEVEMENT_ID_MEAT_GRINDER";

	public const string achievement_melt_down_old =
		"ACHIEVEMENT_ID_MELT_DOWN_OLD";

	public const string achievement_shadow_captain =
		"ACHIEVEMENT_ID_SHADOW_CAPTAIN";

	public const string achievement_man_of_the_people_old =
		"ACHIEVEMENT_ID_MAN_OF_THE_PEOPLE_OLD";

	public const string achievement_upgraded_old =
		"ACHIEVEMENT_ID_UPGRADED_OLD";

	public const string achievement_arrow_deflector_old =
		"ACHIEVEMENT_ID_ARROW_DEFLECTOR_OLD";

	public const string achievement_shadow_apprentice_old =
		"ACHIEVEMENT_ID_SHADOW_APPRENTICE_OLD";
	
	public const string leaderboard_gold_earned =
		"LEADERBOARD_ID_GOLD_EARNED";

	public const string achievement_mercenary_old =
		"ACHIEVEMENT_ID_MERCENARY_OLD";

	public const string achievement_broker =
		"ACHIEVEMENT_ID_BROKER";

	public const string achievement_fighter_old =
		"ACHIEVEMENT_ID_FIGHTER_OLD";

	public const string achievement_completionist_old =
		"ACHIEVEMENT_ID_COMPLETIONIST_OLD";

	public const string achievement_duelist =
		"ACHIEVEMENT_ID_DUELIST";

	public const string leaderboard_power_rating =
		"LEADERBOARD_ID_POWER_RATING";

	public const string achievement_shadow_master =
		"ACHIEVEMENT_ID_SHADOW_MASTER";

	public const string achievement_bounty_hunter_old =
		"ACHIEVEMENT_ID_BOUNTY_HUNTER_OLD";

	public const string achievement_mercenary =
		"ACHIEVEMENT_ID_MERCENARY";

	public const string achievement_dragon_slayer_old =
		"ACHIEVEMENT_ID_DRAGON_SLAYER_OLD";

	public const string achievement_man_of_the_people =
		"ACHIEVEMENT_ID_MAN_OF_THE_PEOPLE";

	public const string achievement_defrost =
		"ACHIEVEMENT_ID_DEFROST";

	public const string achievement_warrior_old =
		"ACHIEVEMENT_ID_WARRIOR_OLD";

	public const string achievement_fighter =
		"ACHIEVEMENT_ID_FIGHTER";

	public const string achievement_defrost_old =
		"ACHIEVEMENT_ID_DEFROST_OLD";

	public const string achievement_anger_control_old =
		"ACHIEVEMENT_ID_ANGER_CONTROL_OLD";

	public const string achievement_dragon_slayer =
		"ACHIEVEMENT_ID_DRAGON_SLAYER";
	
	public const string leaderboard_story_score =
		"LEADERBOARD_ID_STORY_SCORE";

	public const string leaderboard_story_level =
		"LEADERBOARD_ID_STORY_LEVEL";

	public const string achievement_arrow_deflector =
		"ACHIEVEMENT_ID_ARROW_DEFLECTOR";

	public const string achievement_meat_grinder_old =
		"ACHIEVEMENT_ID_MEAT_GRINDER_OLD";

	public const string achievement_dealer =
		"ACHIEVEMENT_ID_DEALER";

	public const string achievement_wooo_shiny =
		"ACHIEVEMENT_ID_WOOO_SHINY";

	public const string achievement_first_blood =
		"ACHIEVEMENT_ID_FIRST_BLOOD";

	public const string achievement_duelist_old =
		"ACHIEVEMENT_ID_DUELIST_OLD";

	public const string achievement_666_old =
		"ACHIEVEMENT_ID_666_OLD";

	public const string achievement_gamer =
		"ACHIEVEMENT_ID_GAMER";

	public const string achievement_collector_old =
		"ACHIEVEMENT_ID_COLLECTOR_OLD";

	public const string achievement_777_old =
		"ACHIEVEMENT_ID_777_OLD";

	public const string achievement_tycoon_old =
		"ACHIEVEMENT_ID_TYCOON_OLD";

	public const string achievement_shadow_apprentice =
		"ACHIEVEMENT_ID_SHADOW_APPRENTICE";
	
	public const string achievement_wooo_shiny_old =
		"ACHIEVEMENT_ID_WOOO_SHINY_OLD";

	public const string achievement_hardcore_gamer =
		"ACHIEVEMENT_ID_HARDCORE_GAMER";

	public const string achievement_maxed_out =
		"ACHIEVEMENT_ID_MAXED_OUT";

	public const string achievement_carebear_old =
		"ACHIEVEMENT_ID_CAREBEAR_OLD";

	public const string achievement_collector =
		"ACHIEVEMENT_ID_COLLECTOR";

	public const string achievement_broker_old =
		"ACHIEVEMENT_ID_BROKER_OLD";

	public const string achievement_dealer_old =
		"ACHIEVEMENT_ID_DEALER_OLD";

	public const string achievement_nobody_likes_ads =
		"ACHIEVEMENT_ID_NOBODY_LIKES_ADS";

	public const string achievement_666 =
		"ACHIEVEMENT_ID_666";

	public const string achievement_armed_to_the_teeth_old =
		"ACHIEVEMENT_ID_ARMED_TO_THE_TEETH_OLD";

	public const string achievement_dead_or_alive_old =
		"ACHIEVEMENT_ID_DEAD_OR_ALIVE_OLD";

	public const string achievement_true_gamer_old =
		"ACHIEVEMENT_ID_TRUE_GAMER_OLD";

	public const string achievement_shadow_captain_old =
		"ACHIEVEMENT_ID_SHADOW_CAPTAIN_OLD";

	public const string achievement_anger_control =
		"ACHIEVEMENT_ID_ANGER_CONTROL";

	public const string achievement_shadow_master_old =
		"ACHIEVEMENT_ID_SHADOW_MASTER_OLD";

	public const string achievement_ready =
		"ACHIEVEMENT_ID_READY";

	public const string achievement_melt_down =
		"ACHIEVEMENT_ID_MELT_DOWN";
	
	public const string achievement_completionist =
		"ACHIEVEMENT_ID_COMPLETIONIST";
	
	public const string achievement_tycoon =
		"ACHIEVEMENT_ID_TYCOON";
	
	public const string achievement_upgraded =
		"ACHIEVEMENT_ID_UPGRADED";

	public const string achievement_armed_to_the_teeth =
		"ACHIEVEMENT_ID_ARMED_TO_THE_TEETH";

	public const string achievement_dead_or_alive =
		"ACHIEVEMENT_ID_DEAD_OR_ALIVE";

	public const string achievement_carebear =
		"ACHIEVEMENT_ID_CAREBEAR";
	
	public const string achievement_gamer_old =
		"ACHIEVEMENT_ID_GAMER_OLD";
}
