/*
 * Shared game settings: debug toggles, camera size, level generation spacing and counts,
 * boost-start values, unit names, the short codes for level cells, PlayerPrefs keys, configuration
 * keys, grid size, player radius and the breakable delay.
 */
using UnityEngine;

public class Constants
{
    /// <summary>
    /// These two switches and CAMERA_SIZE are static but not const, so they can be changed at run
    /// time.
    /// </summary>
    public static bool DEBUG_FREE_BOOST_START = false;
    public static bool DEBUG_UNLIMITED_FREE_CONTINUES = false;

    /// <summary>
    /// Starts equal to BASE_CAMERA_SIZE. Only CAMERA_SIZE can be reassigned, so BASE_CAMERA_SIZE
    /// keeps the fixed value.
    /// </summary>
    public static float CAMERA_SIZE = 990.0f;

    public const float DUAL_FLOOR_PERCENTAGE = 0.0f;
    public const int SAFETY_INCREMENT = 10;
    public const int CREATE_FLOOR_COUNT = 11;

    public const int MINIMUM_GAP_GONDOLAS = 5;
    public const int MINIMUM_GAP_SPLIT = 8;
    public const int MINIMUM_AFTER_DUAL = 4;

    public const int MINIMUM_GAP_OFFSCREEN = 5;
    public const int MINIMUM_GAP_PLATFORM = 5;
    public const int MINIMUM_JUMP_POWERUP = 12;

    public const int BOOST_START_TOTAL_TIME = 10;
    public const int BOOST_START_HIGHSCORE_BASE = 200;
    public const int BOOST_START_HIGHSCORE_MAX = 1000;
    public const float BOOST_START_START_PERCENTAGE = 0.5f;
    /// <summary>
    /// The start percentage, 0.5, is below the end percentage, 0.75.
    /// </summary>
    public const float BOOST_START_END_PERCENTAGE = 0.75f;

    public const int MINIMUM_JUMP_SETS = 4;
    public const int MAXIMUM_JUMP_SETS = 6;
    
    public const string UNIT_BASE = "UnitBase";
    public const string UNIT_LEFT_WALL = "UnitLeftWall";
    public const string UNIT_RIGHT_WALL = "UnitRightWall";
    public const string UNIT_EMPTY = "UnitEmpty";
    public const string UNIT_GONDOLA_LEFT = "UnitGondolaLeft";
    public const string UNIT_GONDOLA_RIGHT = "UnitGondolaRight";
    public const string UNIT_LEFT_WALL_BREAKABLE = "UnitLeftWallBreakable";
    public const string UNIT_RIGHT_WALL_BREAKABLE = "UnitRightWallBreakable";
    public const string UNIT_BASE_BREAKABLE = "UnitBaseBreakable";
    public const string UNIT_JUMP_POWERUP = "UnitJumpPowerup";
    
    /// <summary>
    /// A base has two codes, b and _. Combined codes join a wall part with a base part: left-wall
    /// codes put the wall first, as in l_, and right-wall codes put it last, as in _r.
    /// </summary>
    public const string BASE_ENCODING = "b";
    public const string BASE_ENCODING2 = "_";
    public const string LEFT_WALL_ENCODING = "l";
    public const string RIGHT_WALL_ENCODING = "r";
    public const string EMPTY_ENCODING = "x";
    public const string GONDOLA_LEFT_ENCODING = "gl";
    public const string GONDOLA_RIGHT_ENCODING = "gr";
    /// <summary>
    /// This is the single ellipsis character, not three dots, so text must contain exactly that
    /// character to match.
    /// </summary>
    public const string BASE_BREAKABLE_ENCODING = "…";
    public const string POWERUP_JUMP_ENCODING = "j";
    public const string LEFT_WALL_BASE_ENCODING = "l_";
    public const string LEFT_WALL_BASE_BREAKABLE_ENCODING = "l…";
    /// <summary>
    /// A breakable wall uses a colon. On its own it pairs with the wall letter, as l: and :r.
    /// Combined with a base, the colon takes the wall letter's place, as :_ and _:.
    /// </summary>
    public const string LEFT_WALL_BREAKABLE_ENCODING = "l:";
    public const string LEFT_WALL_BREAKABLE_BASE_ENCODING = ":_";
    public const string LEFT_WALL_BREAKABLE_BASE_BREAKABLE_ENCODING = ":…";
    public const string RIGHT_WALL_BASE_ENCODING = "_r";
    public const string RIGHT_WALL_BASE_BREAKABLE_ENCODING = "…r";
    public const string RIGHT_WALL_BREAKABLE_ENCODING = ":r";
    public const string RIGHT_WALL_BREAKABLE_BASE_ENCODING = "_:";
    public const string RIGHT_WALL_BREAKABLE_BASE_BREAKABLE_ENCODING = "…:";

    /// <summary>
    /// Keys for values saved in PlayerPrefs. Renaming one leaves any value stored under the old key
    /// unread.
    /// </summary>
    public const string PLAYER_PREFS_HIGHSCORE = "highscore";
    public const string PLAYER_PREFS_BGM_ON = "bgmon";
    public const string PLAYER_PREFS_SE_ON = "seon";

    /// <summary>
    /// Configuration keys are plain strings and match only when they are identical.
    /// </summary>
    public const string CONFIG_PAN_LEFT = "pan_left";
    public const string CONFIG_PAN_RIGHT = "pan_right";
    public const string CONFIG_MIRROR = "mirror";
    public const string CONFIG_GONDOLA_LEFT = "gondola_left";
    public const string CONFIG_GONDOLA_RIGHT = "gondola_right";
    public const string CONFIG_PAN_LEFT_RIGHT = "pan_left_right";
    public const string CONFIG_MIRROR_COPY = "mirror_copy";
    public const string CONFIG_TRANSITION = "transition";
    public const string CONFIG_REGULAR_TRANSITION = "regular_transition";
    public const string CONFIG_PAN_RANDOM = "pan_random";
    public const string CONFIG_PAN_LEFT_RANDOM = "pan_left_random";
    public const string CONFIG_PAN_LEFT_RANDOM_WIDE = "pan_left_random_wide";
    public const string CONFIG_PAN_RIGHT_RANDOM = "pan_right_random";
    public const string CONFIG_MINIMUM_RESIZABLE_SIZE = "minimum_resizable_size";
    public const string CONFIG_MAX_FLOOR = "max_floor";
    public const string CONFIG_STARTER = "starter";
    public const string CONFIG_AFTER_DUAL_FLOOR = "after_dual_floor";

    /// <summary>
    /// The grid is 12 rows by 20 columns.
    /// </summary>
    public const int ROW_COUNT = 12;
    public const int COLUMN_COUNT = 20;

    public const float PLAYER_RADIUS = 40;
    public const float BASE_CAMERA_SIZE = 990.0f;

    /// <summary>
    /// Each entry ends with t=, so a value has to be appended before use.
    /// </summary>
    public static readonly string[] DEBUG_URLS = new string[] {
        "https://sheets.example/offscreens.csv?t=",
        "https://sheets.example/ceilings.csv?t=",
        "https://sheets.example/offscreens2.csv?t=",
        "https://sheets.example/jump-sets.csv?t="
    };
    
    public const float BREAKABLE_BREAK_TIME = 0.4f;
}
