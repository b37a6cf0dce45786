using System.Collections.Generic;
using Gamelogic.Grids2;

/// <summary>
/// Saved game data. A new one is a new game: wave 1, full mother HP, the start water, every
/// creation price 50 and no flowers.
/// </summary>
public class DBData
{
    public int water = 400;
    public int wave = 1;
    public int motherHp = SettingVar.FIRST_MOTHER_HP;
    public int[] flowerCreateCount = new int[6];
    public int[] flowerUpgradeWater = { 50, 50, 50, 50, 50, 50 };
    public List<flowerInfo> flowerList = new List<flowerInfo>();
    public bool isLogoSeen;
    public bool isSeenCrossMarketing;
}

/// <summary>
/// Saved user flags. A fresh install is a first-time user with sound on and no purchase.
/// </summary>
public class DBUser
{
    public bool isBGMMute;
    public bool isEffectMute;
    public bool isBuyNoAds;
    public bool isHaveData;
    public bool isFirst = true;
    public int bestScore;
    public bool isSeenAds;
}

/// <summary>
/// One placed flower; a LINE flower also keeps the two end cells of its line.
/// </summary>
public class flowerInfo
{
    public GridPoint2 grid;
    public int hp;
    public EnumList.CANNON_KIND kind;
    public int lv;
    public List<GridPoint2> whiteFlowerEndGrid = new List<GridPoint2>();
}
