/*
 * Exposes one compile-time string constant, inlined at each use and readable without an instance.
 */
namespace BRIRAREN
{
    public static class GPS
    {
        public const string
            leaderboard_scores = "YOUR_LEADERBOARD_ID";
    }
}
