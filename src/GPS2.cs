/*
 * Holds GPS2, a static table that maps 35 constant names to string identifiers: 32 achievements
 * and 3 leaderboards. Code hands these strings to Google Play Games Services. The file has no
 * logic and no state; callers read members such as GPS2.achievement_777 as compile-time constants.
 * Every value begins with OLD_APP_, so no GPS2 string equals any string in GPS3, GPS4 or GPS5,
 * even where the member name is the same.
 */
namespace BRIRAREN
{
    /// <summary>
    /// Unlike GPS3 to GPS5, this class has no _old members, no leaderboard_story_level and no
    /// achievement_nobody_likes_ads. Code that uses any of those and is pointed at GPS2 will fail
    /// to compile.
    /// </summary>
    public static class GPS2
    {
        public const string achievement_777 = "OLD_APP_ACHIEVEMENT_777_ID";
        public const string achievement_warrior = "OLD_APP_ACHIEVEMENT_WARRIOR_ID";
        public const string achievement_bounty_hunter = "OLD_APP_ACHIEVEMENT_BOUNTY_HUNTER_ID";        
        public const string achievement_meat_grinder = "OLD_APP_ACHIEVEMENT_MEAT_GRINDER_ID";
        public const string achievement_shadow_captain = "OLD_APP_ACHIEVEMENT_SHADOW_CAPTAIN_ID";

        /// <summary>
        /// This member is named gold_gained, where GPS3, GPS4 and GPS5 use leaderboard_gold_earned.
        /// Moving a call site between the tables therefore needs the member name changed as well as
        /// the class name.
        /// </summary>
        public const string leaderboard_gold_gained = "OLD_APP_LEADERBOARD_GOLD_GAINED_ID";

        public const string achievement_broker = "OLD_APP_ACHIEVEMENT_BROKER_ID";
        public const string achievement_duelist = "OLD_APP_ACHIEVEMENT_DUELIST_ID";
        public const string achievement_shadow_master = "OLD_APP_ACHIEVEMENT_SHADOW_MASTER_ID";       
        public const string achievement_mercenary = "OLD_APP_ACHIEVEMENT_MERCENARY_ID";
        public const string achievement_man_of_the_people = "OLD_APP_ACHIEVEMENT_MAN_OF_THE_PEOPLE_ID";            
        public const string achievement_defrost = "OLD_APP_ACHIEVEMENT_DEFROST_ID";

        public const string leaderboard_power_rating = "OLD_APP_LEADERBOARD_POWER_RATING_ID";

        public const string achievement_fighter = "OLD_APP_ACHIEVEMENT_FIGHTER_ID";
        public const string achievement_dragon_slayer = "OLD_APP_ACHIEVEMENT_DRAGON_SLAYER_ID";

        public const string leaderboard_story_score = "OLD_APP_LEADERBOARD_STORY_SCORE_ID";

        public const string achievement_arrow_deflector = "OLD_APP_ACHIEVEMENT_ARROW_DEFLECTOR_ID";
        public const string achievement_dealer = "OLD_APP_ACHIEVEMENT_DEALER_ID";

        public const string achievement_wooo_shiny = "OLD_APP_ACHIEVEMENT_WOOO_SHINY_ID";
        public const string achievement_first_blood = "OLD_APP_ACHIEVEMENT_FIRST_BLOOD_ID";

        public const string achievement_gamer = "OLD_APP_ACHIEVEMENT_GAMER_ID";
        public const string achievement_shadow_apprentice = "OLD_APP_ACHIEVEMENT_SHADOW_APPRENTICE_ID";
        public const string achievement_hardcore_gamer = "OLD_APP_ACHIEVEMENT_HARDCORE_GAMER_ID";
        public const string achievement_maxed_out = "OLD_APP_ACHIEVEMENT_MAXED_OUT_ID";

        public const string achievement_collector = "OLD_APP_ACHIEVEMENT_COLLECTOR_ID";

        public const string achievement_666 = "OLD_APP_ACHIEVEMENT_666_ID";

        /// <summary>
        /// Every achievement name in this class also appears, unchanged, in GPS3, GPS4 and GPS5.
        /// Only the string values differ, so switching the class leaves such call sites compiling
        /// but changes the identifier they pass.
        /// </summary>
        public const string achievement_anger_control = "OLD_APP_ACHIEVEMENT_ANGER_CONTROL_ID";
        public const string achievement_ready = "OLD_APP_ACHIEVEMENT_READY_ID";
        public const string achievement_melt_down = "OLD_APP_ACHIEVEMENT_MELT_DOWN_ID";
        public const string achievement_completionist = "OLD_APP_ACHIEVEMENT_COMPLETIONIST_ID";
        public const string achievement_tycoon = "OLD_APP_ACHIEVEMENT_TYCOON_ID";
        public const string achievement_upgraded = "OLD_APP_ACHIEVEMENT_UPGRADED_ID";
        public const string achievement_armed_to_the_teeth = "OLD_APP_ACHIEVEMENT_ARMED_TO_THE_TEETH_ID";
        public const string achievement_dead_or_alive = "OLD_APP_ACHIEVEMENT_DEAD_OR_ALIVE_ID";
        public const string achievement_carebear = "OLD_APP_ACHIEVEMENT_CAREBEAR_ID";
    }
}
