/*
 * Holds the tuning numbers the rest of the game reads: grid size, flower, attack, mother-flower,
 * bug and game-speed values. Plain numbers are const, while the arrays and the Vector2 are static
 * readonly because those types cannot be const.
 */
using UnityEngine;

/// <summary>
/// The game's tuning values. Level tables run over flower levels 0 to 4; FLOWER_UPGRADE_WATER is
/// [kind, level] for the six kinds and the four upgrades from levels 0 to 3.
/// </summary>
public static class SettingVar
{
    //그리드
    public const int GRID_WIDTH = 7;
    /// <summary>
    /// Together with GRID_WIDTH this bounds the cells GridEventTrigger accepts: X from 0 to 6 and Y
    /// from 0 to 8, 63 cells in all; a tap that maps outside them posts no CLICK_GRID.
    /// </summary>
    public const int GRID_HEIGHT = 9;
    public const float FLOWER_POSITION_STANDARD = 0.01f;
    public const float FLOWER_RANDOM_MOVE_RANGE = 0.05f;

    //꽃
    public const int FIRST_FLOWER_HP = 3;
    public const float FIRST_FLOWER_SCALE = 1f;
    public const float FIRST_COLLIDER_X = 0.3f;
    public const int FLOWER_HEAL_WATER = 20;
    public const int CREATE_FLOWER_RISE_WATER = 10;
    /// <summary>
    /// Read as FLOWER_UPGRADE_WATER[kind, level]; for example [3, 2] picks the fourth row { 150,
    /// 200, 300, 400 } at index 2, so it gives 300.
    /// </summary>
    public static readonly int[,] FLOWER_UPGRADE_WATER =
    {
        { 100, 150, 200, 300 },
        { 100, 150, 200, 300 },
        { 120, 180, 240, 360 },
        { 150, 200, 300, 400 },
        { 120, 180, 240, 360 },
        { 100, 150, 200, 300 }
    };

    //꽃 공격
    public const float FIRST_BALL_TERM = 1f;
    public const float SEED_TERM = 1f;
    public const float BALL_VELOCITY = 300f;
    public const float AGGRO_ATTACK_DELAY = 3f;
    public const float WHITE_FLOWER_DAMAGE_DELAY = 1f;
    /// <summary>
    /// CANNON_FAST_LEVEL and CANNON_POISON_LEVEL fall as the level rises (0.8 down to 0.3, and 2
    /// down to 0.8). The other four tables rise (1 up to 1.8, 1 up to 5, and 2 up to 6).
    /// </summary>
    public static readonly float[] CANNON_FAST_LEVEL = { 0.8f, 0.65f, 0.5f, 0.4f, 0.3f };
    public static readonly float[] CANNON_BACK_LEVEL = { 1f, 1.2f, 1.4f, 1.6f, 1.8f };
    public static readonly float[] CANNON_POISON_LEVEL = { 2f, 1.7f, 1.4f, 1.1f, 0.8f };
    public static readonly float[] CANNON_SPLASH_LEVEL = { 1f, 1.2f, 1.4f, 1.6f, 1.8f };
    public static readonly int[] CANNON_AGGRO_LEVEL = { 1, 2, 3, 4, 5 };
    public static readonly int[] CANNON_LINE_LEVEL = { 2, 3, 4, 5, 6 };

    //어머니 꽃
    public const int FIRST_MOTHER_HP = 5;
    public const int MOTHER_HEAL_WATER = 100;
    public static readonly Vector2 PLAYER_POSITION = new Vector2(0f, 0f);
    public const float PLAYER_RADIUS = 0.5f;

    //벌레
    public const float BLOCK_TERM = 1f;
    public const int BUG_COME_ONCE = 2;
    public const int BUG_UP_IN_WAVE = 5;
    public const int BUG_GAIN_WATER = 10;
    public const float FIRST_BUG_SCALE = 0.3f;
    public const int ENEMY_KIND_COUNT = 1;
    public static readonly int[] ENEMY_KIND_PROB = { 1 };

    //게임
    public const float FAST_SPEED = 2f;
    public const float GAME_OVER_STOP_DELAY = 1f;
    public const float LINE_TERM = 0.1f;
}
