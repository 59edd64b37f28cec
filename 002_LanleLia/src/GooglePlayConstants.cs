/// <summary>
/// String IDs for five achievements and one leaderboard, kept as compile-time constants so calls
/// can refer to them by name.
/// </summary>
public static class GooglePlayConstants {
    public const string achievement_dummy_1 = "YOUR_ACHIEVEMENT_ID_1";
    public const string achievement_dummy_2 = "YOUR_ACHIEVEMENT_ID_2";
    public const string achievement_dummy_3 = "YOUR_ACHIEVEMENT_ID_3";
    public const string achievement_dummy_4 = "YOUR_ACHIEVEMENT_ID_4";
    public const string achievement_dummy_5 = "YOUR_ACHIEVEMENT_ID_5";
    public const string leaderboard_top_scores = "YOUR_LEADERBOARD_ID";
}
