/// <summary>
/// Holds string keys for display texts, each equal to its field name, so callers refer to a text by
/// field rather than by a literal string. The fields are static readonly rather than const, so
/// their values are read at run time instead of being copied into calling code.
/// </summary>
public class TextSetKey
{
    public static readonly string title = "title";
    public static readonly string congratulations = "congratulations";
    public static readonly string new_ball = "new_ball";
    public static readonly string new_background = "new_background";
    public static readonly string skins = "skins";
    public static readonly string ball = "ball";
    public static readonly string background = "background";
    public static readonly string unlock_condition = "unlock_condition";
    public static readonly string pause = "pause";
    public static readonly string high_score = "high_score";
    public static readonly string tap_to_restart = "tap_to_restart";

    /// <summary>
    /// Keys for unlock condition texts, one for each kind of condition.
    /// </summary>
    public static readonly string unlock_play_x_times = "unlock_play_x_times";
    public static readonly string unlock_score_over = "unlock_score_over";
    public static readonly string unlock_continue_x_times = "unlock_continue_x_times";
    public static readonly string unlock_play_tomorrow = "unlock_play_tomorrow";
    public static readonly string unlock_continuous_login = "unlock_continuous_login";
    public static readonly string unlock_lose_before_20 = "unlock_lose_before_20";
    public static readonly string unlock_jump_x_times = "unlock_jump_x_times";
    public static readonly string unlock_fall_x_times = "unlock_fall_x_times";
    public static readonly string unlock_superjump_x_times = "unlock_superjump_x_times";

    /// <summary>
    /// The same four dialog parts, title, text, ok button and cancel button, appear once with an
    /// ios suffix and once with an android suffix, so a caller picks the set for its platform.
    /// </summary>
    public static readonly string review_dialog_title_ios = "review_dialog_title_ios";
    public static readonly string review_dialog_text_ios = "review_dialog_text_ios";
    public static readonly string review_dialog_ok_button_ios = "review_dialog_ok_button_ios";
    public static readonly string review_dialog_cancel_button_ios = "review_dialog_cancel_button_ios";
    public static readonly string review_dialog_title_android = "review_dialog_title_android";
    public static readonly string review_dialog_text_android = "review_dialog_text_android";
    public static readonly string review_dialog_ok_button_android = "review_dialog_ok_button_android";
    public static readonly string review_dialog_cancel_button_android = "review_dialog_cancel_button_android";

    /// <summary>
    /// Title and message shown when a reward video fails to load.
    /// </summary>
    public static readonly string reward_video_failed_to_load_title = "reward_video_failed_to_load_title";
    public static readonly string reward_video_failed_to_load_message = "reward_video_failed_to_load_message";

    /// <summary>
    /// The field is not named plain continue, which is a C# keyword and would need an @ prefix to
    /// be used as a field name.
    /// </summary>
    public static readonly string continue_text = "continue_text";
}
