/*
 * Holds three static tables, GPS3, GPS4 and GPS5, that map constant names to the string
 * identifiers used for Google Play Games Services achievements and leaderboards. Next to most
 * plain achievement names, each table declares a second constant with an _old suffix and a
 * distinct value that has an _OLD_ infix. A caller can therefore reach both identifiers of one
 * achievement through the same class. A name shared by two of these classes always holds the same
 * string in both, so moving a call site among them never changes what it passes; it only changes
 * which names compile. Every member is a compile-time constant, and no code here runs or keeps
 * state.
 */
namespace BRIRAREN
{
    /// <summary>
    /// Holds 65 constants: 32 plain achievements, 30 _old achievements and 3 leaderboards. Code
    /// that finds a partner by adding or stripping the _old suffix must cope with gaps in both
    /// directions. Three plain names have no _old partner, and one _old name has no plain partner.
    /// </summary>
    public static class GPS3
    {
        /// <summary>
        /// A plain member and its _old partner hold different strings. For example, achievement_777
        /// is APP_ACHIEVEMENT_777_ID, while achievement_777_old, further down, is
        /// APP_ACHIEVEMENT_777_OLD_ID. Neither equals GPS2.achievement_777, which is
        /// OLD_APP_ACHIEVEMENT_777_ID. Picking the wrong one of these three members therefore names
        /// a different service entry, and no compiler check catches it.
        /// </summary>
        public const string achievement_777 = "APP_ACHIEVEMENT_777_ID";
        public const string achievement_warrior = "APP_ACHIEVEMENT_WARRIOR_ID";
        public const string achievement_bounty_hunter = "APP_ACHIEVEMENT_BOUNTY_HUNTER_ID";
        public const string achievement_meat_grinder = "APP_ACHIEVEMENT_MEAT_GRINDER_ID";

        /// <summary>
        /// Declaration order carries no meaning, because a const is looked up by name. The
        /// interleaving of plain and _old members here, which GPS4 and GPS5 repeat with small
        /// shifts, can be rearranged without affecting any caller.
        /// </summary>
        public const string achievement_melt_down_old = "APP_ACHIEVEMENT_MELT_DOWN_OLD_ID";
        public const string achievement_shadow_captain = "APP_ACHIEVEMENT_SHADOW_CAPTAIN_ID";
        public const string achievement_man_of_the_people_old = "APP_ACHIEVEMENT_MAN_OF_THE_PEOPLE_OLD_ID";
        public const string achievement_upgraded_old = "APP_ACHIEVEMENT_UPGRADED_OLD_ID";
        public const string achievement_arrow_deflector_old = "APP_ACHIEVEMENT_ARROW_DEFLECTOR_OLD_ID";
        public const string achievement_shadow_apprentice_old = "APP_ACHIEVEMENT_SHADOW_APPRENTICE_OLD_ID";
        public const string achievement_mercenary_old = "APP_ACHIEVEMENT_MERCENARY_OLD_ID";

        public const string achievement_broker = "APP_ACHIEVEMENT_BROKER_ID";
        public const string achievement_fighter_old = "APP_ACHIEVEMENT_FIGHTER_OLD_ID";
        public const string achievement_completionist_old = "APP_ACHIEVEMENT_COMPLETIONIST_OLD_ID";

        public const string achievement_duelist = "APP_ACHIEVEMENT_DUELIST_ID";
        /// <summary>
        /// Leaderboard constants sit among the achievement constants and have the same type,
        /// string. Nothing stops a leaderboard member from being passed where an achievement
        /// identifier is expected; such a call still compiles.
        /// </summary>
        public const string leaderboard_power_rating = "APP_LEADERBOARD_POWER_RATING_ID";
        public const string achievement_shadow_master = "APP_ACHIEVEMENT_SHADOW_MASTER_ID";
        public const string achievement_bounty_hunter_old = "APP_ACHIEVEMENT_BOUNTY_HUNTER_OLD_ID";

        public const string achievement_mercenary = "APP_ACHIEVEMENT_MERCENARY_ID";
        public const string achievement_dragon_slayer_old = "APP_ACHIEVEMENT_DRAGON_SLAYER_OLD_ID";
        public const string achievement_man_of_the_people = "APP_ACHIEVEMENT_MAN_OF_THE_PEOPLE_ID";
        public const string achievement_defrost = "APP_ACHIEVEMENT_DEFROST_ID";

        public const string achievement_warrior_old = "APP_ACHIEVEMENT_WARRIOR_OLD_ID";
        public const string achievement_fighter = "APP_ACHIEVEMENT_FIGHTER_ID";
        public const string achievement_defrost_old = "APP_ACHIEVEMENT_DEFROST_OLD_ID";
        public const string achievement_anger_control_old = "APP_ACHIEVEMENT_ANGER_CONTROL_OLD_ID";

        public const string achievement_dragon_slayer = "APP_ACHIEVEMENT_DRAGON_SLAYER_ID";
        public const string leaderboard_story_score = "APP_LEADERBOARD_STORY_SCORE_ID";
        /// <summary>
        /// Matches the member in GPS4 and GPS5 by name and value. It is GPS2's
        /// leaderboard_gold_gained under a new name and a different string.
        /// </summary>
        public const string leaderboard_gold_earned = "APP_LEADERBOARD_GOLD_EARNED_ID";
        public const string achievement_arrow_deflector = "APP_ACHIEVEMENT_ARROW_DEFLECTOR_ID";
        public const string achievement_meat_grinder_old = "APP_ACHIEVEMENT_MEAT_GRINDER_OLD_ID";

        public const string achievement_dealer = "APP_ACHIEVEMENT_DEALER_ID";
        public const string achievement_wooo_shiny = "APP_ACHIEVEMENT_WOOO_SHINY_ID";
        /// <summary>
        /// This is one of three plain achievements in this class with no _old partner. The other
        /// two are achievement_hardcore_gamer and achievement_ready.
        /// </summary>
        public const string achievement_first_blood = "APP_ACHIEVEMENT_FIRST_BLOOD_ID";

        public const string achievement_duelist_old = "APP_ACHIEVEMENT_DUELIST_OLD_ID";
        public const string achievement_666_old = "APP_ACHIEVEMENT_666_OLD_ID";
        public const string achievement_gamer = "APP_ACHIEVEMENT_GAMER_ID";

        public const string achievement_collector_old = "APP_ACHIEVEMENT_COLLECTOR_OLD_ID";
        /// <summary>
        /// Being const fields, these strings are copied into the code that uses them when it is
        /// compiled. A caller in another assembly keeps the string it was built with until that
        /// assembly is rebuilt.
        /// </summary>
        public const string achievement_777_old = "APP_ACHIEVEMENT_777_OLD_ID";

        public const string achievement_tycoon_old = "APP_ACHIEVEMENT_TYCOON_OLD_ID";

        public const string achievement_shadow_apprentice = "APP_ACHIEVEMENT_SHADOW_APPRENTICE_ID";
        public const string achievement_wooo_shiny_old = "APP_ACHIEVEMENT_WOOO_SHINY_OLD_ID";
        public const string achievement_hardcore_gamer = "APP_ACHIEVEMENT_HARDCORE_GAMER_ID";
        public const string achievement_maxed_out = "APP_ACHIEVEMENT_MAXED_OUT_ID";

        public const string achievement_carebear_old = "APP_ACHIEVEMENT_CAREBEAR_OLD_ID";
        public const string achievement_collector = "APP_ACHIEVEMENT_COLLECTOR_ID";

        public const string achievement_broker_old = "APP_ACHIEVEMENT_BROKER_OLD_ID";
        public const string achievement_dealer_old = "APP_ACHIEVEMENT_DEALER_OLD_ID";

        public const string achievement_maxed_out_old = "APP_ACHIEVEMENT_MAXED_OUT_OLD_ID";
        public const string achievement_666 = "APP_ACHIEVEMENT_666_ID";

        public const string achievement_armed_to_the_teeth_old = "APP_ACHIEVEMENT_ARMED_TO_THE_TEETH_OLD_ID";
        public const string achievement_dead_or_alive_old = "APP_ACHIEVEMENT_DEAD_OR_ALIVE_OLD_ID";
        /// <summary>
        /// This is the only _old constant in GPS3, GPS4 or GPS5 that has no plain counterpart. GPS2
        /// has no true_gamer member at all, so only this suffixed name exists for it.
        /// </summary>
        public const string achievement_true_gamer_old = "APP_ACHIEVEMENT_TRUE_GAMER_OLD_ID";

        public const string achievement_shadow_captain_old = "APP_ACHIEVEMENT_SHADOW_CAPTAIN_OLD_ID";

        public const string achievement_anger_control = "APP_ACHIEVEMENT_ANGER_CONTROL_ID";
        public const string achievement_shadow_master_old = "APP_ACHIEVEMENT_SHADOW_MASTER_OLD_ID";
        /// <summary>
        /// Along with achievement_hardcore_gamer and achievement_first_blood, this has no _old
        /// partner in GPS3, GPS4 or GPS5. A lookup that appends _old to this name finds no member.
        /// </summary>
        public const string achievement_ready = "APP_ACHIEVEMENT_READY_ID";
        public const string achievement_melt_down = "APP_ACHIEVEMENT_MELT_DOWN_ID";
        public const string achievement_completionist = "APP_ACHIEVEMENT_COMPLETIONIST_ID";
        public const string achievement_tycoon = "APP_ACHIEVEMENT_TYCOON_ID";
        public const string achievement_upgraded = "APP_ACHIEVEMENT_UPGRADED_ID";
        public const string achievement_armed_to_the_teeth = "APP_ACHIEVEMENT_ARMED_TO_THE_TEETH_ID";
        public const string achievement_dead_or_alive = "APP_ACHIEVEMENT_DEAD_OR_ALIVE_ID";
        public const string achievement_carebear = "APP_ACHIEVEMENT_CAREBEAR_ID";
        /// <summary>
        /// GPS4 and GPS5 also end with this member. Both of them open with
        /// achievement_maxed_out_old, which GPS3 declares nearer the end; the position differs but
        /// the value does not.
        /// </summary>
        public const string achievement_gamer_old = "APP_ACHIEVEMENT_GAMER_OLD_ID";
    }

    /// <summary>
    /// Contains every GPS3 member with the same value, plus leaderboard_story_level and
    /// achievement_nobody_likes_ads, for 67 constants in all. Code that uses either addition
    /// compiles against GPS4 or GPS5 but not against GPS3. Pointing such code back at GPS3 fails at
    /// build time, not at run time.
    /// </summary>
    public static class GPS4
    {
        /// <summary>
        /// This member is declared first here instead of near the end as in GPS3. Only its position
        /// moved; the string is still APP_ACHIEVEMENT_MAXED_OUT_OLD_ID.
        /// </summary>
        public const string achievement_maxed_out_old = "APP_ACHIEVEMENT_MAXED_OUT_OLD_ID";

        public const string achievement_777 = "APP_ACHIEVEMENT_777_ID";
        public const string achievement_warrior = "APP_ACHIEVEMENT_WARRIOR_ID";
        public const string achievement_bounty_hunter = "APP_ACHIEVEMENT_BOUNTY_HUNTER_ID";
        public const string achievement_meat_grinder = "APP_ACHIEVEMENT_MEAT_GRINDER_ID";

        public const string achievement_melt_down_old = "APP_ACHIEVEMENT_MELT_DOWN_OLD_ID";
        public const string achievement_shadow_captain = "APP_ACHIEVEMENT_SHADOW_CAPTAIN_ID";
        public const string achievement_man_of_the_people_old = "APP_ACHIEVEMENT_MAN_OF_THE_PEOPLE_OLD_ID";
        public const string achievement_upgraded_old = "APP_ACHIEVEMENT_UPGRADED_OLD_ID";
        public const string achievement_arrow_deflector_old = "APP_ACHIEVEMENT_ARROW_DEFLECTOR_OLD_ID";
        public const string achievement_shadow_apprentice_old = "APP_ACHIEVEMENT_SHADOW_APPRENTICE_OLD_ID";
        public const string achievement_mercenary_old = "APP_ACHIEVEMENT_MERCENARY_OLD_ID";

        public const string achievement_broker = "APP_ACHIEVEMENT_BROKER_ID";
        public const string achievement_fighter_old = "APP_ACHIEVEMENT_FIGHTER_OLD_ID";
        public const string achievement_completionist_old = "APP_ACHIEVEMENT_COMPLETIONIST_OLD_ID";

        public const string achievement_duelist = "APP_ACHIEVEMENT_DUELIST_ID";
        /// <summary>
        /// Same name and value as in GPS3 and GPS5. A caller that reports to the power rating
        /// leaderboard gets the same identifier from any of the three classes.
        /// </summary>
        public const string leaderboard_power_rating = "APP_LEADERBOARD_POWER_RATING_ID";
        public const string achievement_shadow_master = "APP_ACHIEVEMENT_SHADOW_MASTER_ID";
        public const string achievement_bounty_hunter_old = "APP_ACHIEVEMENT_BOUNTY_HUNTER_OLD_ID";

        public const string achievement_mercenary = "APP_ACHIEVEMENT_MERCENARY_ID";
        public const string achievement_dragon_slayer_old = "APP_ACHIEVEMENT_DRAGON_SLAYER_OLD_ID";
        public const string achievement_man_of_the_people = "APP_ACHIEVEMENT_MAN_OF_THE_PEOPLE_ID";
        public const string achievement_defrost = "APP_ACHIEVEMENT_DEFROST_ID";

        public const string achievement_warrior_old = "APP_ACHIEVEMENT_WARRIOR_OLD_ID";
        public const string achievement_fighter = "APP_ACHIEVEMENT_FIGHTER_ID";
        public const string achievement_defrost_old = "APP_ACHIEVEMENT_DEFROST_OLD_ID";
        public const string achievement_anger_control_old = "APP_ACHIEVEMENT_ANGER_CONTROL_OLD_ID";

        public const string achievement_dragon_slayer = "APP_ACHIEVEMENT_DRAGON_SLAYER_ID";
        public const string leaderboard_story_score = "APP_LEADERBOARD_STORY_SCORE_ID";
        /// <summary>
        /// This leaderboard is absent from GPS2 and GPS3 and present again in GPS5. In the older
        /// tables only leaderboard_story_score covers the story.
        /// </summary>
        public const string leaderboard_story_level = "APP_LEADERBOARD_STORY_LEVEL_ID";
        public const string leaderboard_gold_earned = "APP_LEADERBOARD_GOLD_EARNED_ID";
        public const string achievement_arrow_deflector = "APP_ACHIEVEMENT_ARROW_DEFLECTOR_ID";
        public const string achievement_meat_grinder_old = "APP_ACHIEVEMENT_MEAT_GRINDER_OLD_ID";

        public const string achievement_dealer = "APP_ACHIEVEMENT_DEALER_ID";
        public const string achievement_wooo_shiny = "APP_ACHIEVEMENT_WOOO_SHINY_ID";
        public const string achievement_first_blood = "APP_ACHIEVEMENT_FIRST_BLOOD_ID";

        public const string achievement_duelist_old = "APP_ACHIEVEMENT_DUELIST_OLD_ID";
        public const string achievement_666_old = "APP_ACHIEVEMENT_666_OLD_ID";
        public const string achievement_gamer = "APP_ACHIEVEMENT_GAMER_ID";

        public const string achievement_collector_old = "APP_ACHIEVEMENT_COLLECTOR_OLD_ID";
        public const string achievement_777_old = "APP_ACHIEVEMENT_777_OLD_ID";

        public const string achievement_tycoon_old = "APP_ACHIEVEMENT_TYCOON_OLD_ID";

        public const string achievement_shadow_apprentice = "APP_ACHIEVEMENT_SHADOW_APPRENTICE_ID";
        public const string achievement_wooo_shiny_old = "APP_ACHIEVEMENT_WOOO_SHINY_OLD_ID";
        public const string achievement_hardcore_gamer = "APP_ACHIEVEMENT_HARDCORE_GAMER_ID";
        public const string achievement_maxed_out = "APP_ACHIEVEMENT_MAXED_OUT_ID";

        public const string achievement_carebear_old = "APP_ACHIEVEMENT_CAREBEAR_OLD_ID";
        public const string achievement_collector = "APP_ACHIEVEMENT_COLLECTOR_ID";

        public const string achievement_broker_old = "APP_ACHIEVEMENT_BROKER_OLD_ID";
        public const string achievement_dealer_old = "APP_ACHIEVEMENT_DEALER_OLD_ID";
        /// <summary>
        /// This is the only achievement that GPS4 adds over GPS3. It has no _old partner, and GPS2
        /// has no member of this name, so it exists only in GPS4 and GPS5.
        /// </summary>
        public const string achievement_nobody_likes_ads = "APP_ACHIEVEMENT_NOBODY_LIKES_ADS_ID";

        public const string achievement_666 = "APP_ACHIEVEMENT_666_ID";

        public const string achievement_armed_to_the_teeth_old = "APP_ACHIEVEMENT_ARMED_TO_THE_TEETH_OLD_ID";
        public const string achievement_dead_or_alive_old = "APP_ACHIEVEMENT_DEAD_OR_ALIVE_OLD_ID";
        /// <summary>
        /// This is the same orphan _old constant as in GPS3, with an identical value.
        /// </summary>
        public const string achievement_true_gamer_old = "APP_ACHIEVEMENT_TRUE_GAMER_OLD_ID";

        public const string achievement_shadow_captain_old = "APP_ACHIEVEMENT_SHADOW_CAPTAIN_OLD_ID";

        public const string achievement_anger_control = "APP_ACHIEVEMENT_ANGER_CONTROL_ID";
        public const string achievement_shadow_master_old = "APP_ACHIEVEMENT_SHADOW_MASTER_OLD_ID";
        public const string achievement_ready = "APP_ACHIEVEMENT_READY_ID";
        public const string achievement_melt_down = "APP_ACHIEVEMENT_MELT_DOWN_ID";
        public const string achievement_completionist = "APP_ACHIEVEMENT_COMPLETIONIST_ID";
        public const string achievement_tycoon = "APP_ACHIEVEMENT_TYCOON_ID";
        public const string achievement_upgraded = "APP_ACHIEVEMENT_UPGRADED_ID";
        public const string achievement_armed_to_the_teeth = "APP_ACHIEVEMENT_ARMED_TO_THE_TEETH_ID";
        public const string achievement_dead_or_alive = "APP_ACHIEVEMENT_DEAD_OR_ALIVE_ID";
        public const string achievement_carebear = "APP_ACHIEVEMENT_CAREBEAR_ID";
        public const string achievement_gamer_old = "APP_ACHIEVEMENT_GAMER_OLD_ID";
    }

    /// <summary>
    /// Exposes exactly the same 67 names with the same values as GPS4. The only difference is where
    /// leaderboard_gold_earned is declared, which no caller can observe. Either class can stand in
    /// for the other without editing any call site or changing any string that reaches the service.
    /// </summary>
    public static class GPS5
    {
        public const string achievement_maxed_out_old = "APP_ACHIEVEMENT_MAXED_OUT_OLD_ID";

        public const string achievement_777 = "APP_ACHIEVEMENT_777_ID";
        public const string achievement_warrior = "APP_ACHIEVEMENT_WARRIOR_ID";
        public const string achievement_bounty_hunter = "APP_ACHIEVEMENT_BOUNTY_HUNTER_ID";
        public const string achievement_meat_grinder = "APP_ACHIEVEMENT_MEAT_GRINDER_ID";

        public const string achievement_melt_down_old = "APP_ACHIEVEMENT_MELT_DOWN_OLD_ID";
        public const string achievement_shadow_captain = "APP_ACHIEVEMENT_SHADOW_CAPTAIN_ID";
        public const string achievement_man_of_the_people_old = "APP_ACHIEVEMENT_MAN_OF_THE_PEOPLE_OLD_ID";
        public const string achievement_upgraded_old = "APP_ACHIEVEMENT_UPGRADED_OLD_ID";
        public const string achievement_arrow_deflector_old = "APP_ACHIEVEMENT_ARROW_DEFLECTOR_OLD_ID";
        public const string achievement_shadow_apprentice_old = "APP_ACHIEVEMENT_SHADOW_APPRENTICE_OLD_ID";

        /// <summary>
        /// Moved up from its GPS4 position beside leaderboard_story_level. The name and value are
        /// unchanged from GPS3 and GPS4.
        /// </summary>
        public const string leaderboard_gold_earned = "APP_LEADERBOARD_GOLD_EARNED_ID";
        public const string achievement_mercenary_old = "APP_ACHIEVEMENT_MERCENARY_OLD_ID";

        public const string achievement_broker = "APP_ACHIEVEMENT_BROKER_ID";
        public const string achievement_fighter_old = "APP_ACHIEVEMENT_FIGHTER_OLD_ID";
        public const string achievement_completionist_old = "APP_ACHIEVEMENT_COMPLETIONIST_OLD_ID";

        public const string achievement_duelist = "APP_ACHIEVEMENT_DUELIST_ID";
        public const string leaderboard_power_rating = "APP_LEADERBOARD_POWER_RATING_ID";
        public const string achievement_shadow_master = "APP_ACHIEVEMENT_SHADOW_MASTER_ID";
        public const string achievement_bounty_hunter_old = "APP_ACHIEVEMENT_BOUNTY_HUNTER_OLD_ID";

        public const string achievement_mercenary = "APP_ACHIEVEMENT_MERCENARY_ID";
        public const string achievement_dragon_slayer_old = "APP_ACHIEVEMENT_DRAGON_SLAYER_OLD_ID";
        public const string achievement_man_of_the_people = "APP_ACHIEVEMENT_MAN_OF_THE_PEOPLE_ID";
        public const string achievement_defrost = "APP_ACHIEVEMENT_DEFROST_ID";

        public const string achievement_warrior_old = "APP_ACHIEVEMENT_WARRIOR_OLD_ID";
        public const string achievement_fighter = "APP_ACHIEVEMENT_FIGHTER_ID";
        public const string achievement_defrost_old = "APP_ACHIEVEMENT_DEFROST_OLD_ID";
        public const string achievement_anger_control_old = "APP_ACHIEVEMENT_ANGER_CONTROL_OLD_ID";

        public const string achievement_dragon_slayer = "APP_ACHIEVEMENT_DRAGON_SLAYER_ID";
        public const string leaderboard_story_score = "APP_LEADERBOARD_STORY_SCORE_ID";
        /// <summary>
        /// Present here and in GPS4 only. Code that reports to this leaderboard cannot be
        /// retargeted to GPS3 or GPS2 without removing that use.
        /// </summary>
        public const string leaderboard_story_level = "APP_LEADERBOARD_STORY_LEVEL_ID";
        public const string achievement_arrow_deflector = "APP_ACHIEVEMENT_ARROW_DEFLECTOR_ID";
        public const string achievement_meat_grinder_old = "APP_ACHIEVEMENT_MEAT_GRINDER_OLD_ID";

        public const string achievement_dealer = "APP_ACHIEVEMENT_DEALER_ID";
        public const string achievement_wooo_shiny = "APP_ACHIEVEMENT_WOOO_SHINY_ID";
        public const string achievement_first_blood = "APP_ACHIEVEMENT_FIRST_BLOOD_ID";

        public const string achievement_duelist_old = "APP_ACHIEVEMENT_DUELIST_OLD_ID";
        public const string achievement_666_old = "APP_ACHIEVEMENT_666_OLD_ID";
        public const string achievement_gamer = "APP_ACHIEVEMENT_GAMER_ID";

        public const string achievement_collector_old = "APP_ACHIEVEMENT_COLLECTOR_OLD_ID";
        public const string achievement_777_old = "APP_ACHIEVEMENT_777_OLD_ID";

        public const string achievement_tycoon_old = "APP_ACHIEVEMENT_TYCOON_OLD_ID";

        public const string achievement_shadow_apprentice = "APP_ACHIEVEMENT_SHADOW_APPRENTICE_ID";
        public const string achievement_wooo_shiny_old = "APP_ACHIEVEMENT_WOOO_SHINY_OLD_ID";
        public const string achievement_hardcore_gamer = "APP_ACHIEVEMENT_HARDCORE_GAMER_ID";
        public const string achievement_maxed_out = "APP_ACHIEVEMENT_MAXED_OUT_ID";

        public const string achievement_carebear_old = "APP_ACHIEVEMENT_CAREBEAR_OLD_ID";
        public const string achievement_collector = "APP_ACHIEVEMENT_COLLECTOR_ID";

        public const string achievement_broker_old = "APP_ACHIEVEMENT_BROKER_OLD_ID";
        public const string achievement_dealer_old = "APP_ACHIEVEMENT_DEALER_OLD_ID";
        /// <summary>
        /// As in GPS4, this achievement appears in neither GPS3 nor GPS2.
        /// </summary>
        public const string achievement_nobody_likes_ads = "APP_ACHIEVEMENT_NOBODY_LIKES_ADS_ID";

        public const string achievement_666 = "APP_ACHIEVEMENT_666_ID";

        public const string achievement_armed_to_the_teeth_old = "APP_ACHIEVEMENT_ARMED_TO_THE_TEETH_OLD_ID";
        public const string achievement_dead_or_alive_old = "APP_ACHIEVEMENT_DEAD_OR_ALIVE_OLD_ID";
        public const string achievement_true_gamer_old = "APP_ACHIEVEMENT_TRUE_GAMER_OLD_ID";

        public const string achievement_shadow_captain_old = "APP_ACHIEVEMENT_SHADOW_CAPTAIN_OLD_ID";

        public const string achievement_anger_control = "APP_ACHIEVEMENT_ANGER_CONTROL_ID";
        public const string achievement_shadow_master_old = "APP_ACHIEVEMENT_SHADOW_MASTER_OLD_ID";
        public const string achievement_ready = "APP_ACHIEVEMENT_READY_ID";
        public const string achievement_melt_down = "APP_ACHIEVEMENT_MELT_DOWN_ID";
        public const string achievement_completionist = "APP_ACHIEVEMENT_COMPLETIONIST_ID";
        public const string achievement_tycoon = "APP_ACHIEVEMENT_TYCOON_ID";
        public const string achievement_upgraded = "APP_ACHIEVEMENT_UPGRADED_ID";
        public const string achievement_armed_to_the_teeth = "APP_ACHIEVEMENT_ARMED_TO_THE_TEETH_ID";
        public const string achievement_dead_or_alive = "APP_ACHIEVEMENT_DEAD_OR_ALIVE_ID";
        public const string achievement_carebear = "APP_ACHIEVEMENT_CAREBEAR_ID";
        /// <summary>
        /// A new identifier has to be declared in every class a caller may be switched to. Because
        /// GPS4 and GPS5 have identical contents, adding a member to one without the other would
        /// end their interchangeability.
        /// </summary>
        public const string achievement_gamer_old = "APP_ACHIEVEMENT_GAMER_OLD_ID";
    }
}
