/// <summary>
/// Holds string constants naming the games service's achievements and its one leaderboard, so
/// reporting code can use field names instead of repeating literal ids; because each field is
/// const, its value is copied into every use at compile time, so changing one takes effect only
/// where the code using it is rebuilt.
/// </summary>
public static class GPGSIds {
    public const string achievement_fly_swatter = "ACHIEVEMENT_FLY_SWATTER_ID";
    public const string achievement_a_fun_guy = "ACHIEVEMENT_A_FUN_GUY_ID";
    public const string achievement_penny_bags = "ACHIEVEMENT_PENNY_BAGS_ID";
    public const string achievement_blade_master = "ACHIEVEMENT_BLADE_MASTER_ID";
    public const string achievement_silver_stepper = "ACHIEVEMENT_SILVER_STEPPER_ID";
    public const string leaderboard_best_high_scores = "LEADERBOARD_BEST_HIGH_SCORES_ID";
    public const string achievement_pesticide = "ACHIEVEMENT_PESTICIDE_ID";
    public const string achievement_armorskin = "ACHIEVEMENT_ARMORSKIN_ID";
    public const string achievement_supporter = "ACHIEVEMENT_SUPPORTER_ID";
    public const string achievement_golden_supporter = "ACHIEVEMENT_GOLDEN_SUPPORTER_ID";
    public const string achievement_bronze_stepper = "ACHIEVEMENT_BRONZE_STEPPER_ID";
    public const string achievement_the_sword_stepper = "ACHIEVEMENT_THE_SWORD_STEPPER_ID";
    public const string achievement_splashy = "ACHIEVEMENT_SPLASHY_ID";
}
