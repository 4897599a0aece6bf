/*
 * Keeps the game's saved player state behind one lazily created instance: coins, per-character
 * upgrade levels, unlock flags, tickets, last and best scores for each mode, settings, rating
 * counters and one-time flags. Every value is read and written through DataMaskManager under a
 * string key, and each getter passes a fallback that defines what a fresh install sees. On first
 * access, Instance creates the object and runs init. init builds a catalog of thirteen characters
 * with seven upgrades each, fills the masked demo-availability lists, forces several unlock flags,
 * and copies each character's level and kill keys into parallel lists. Many per-character keys are
 * built from a character's English name plus a suffix, so the catalog must exist before any of
 * those accessors run.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

public class SaveManager
{
    /// <summary>
    /// The one shared instance. It is null until Instance is first read, and null again after
    /// SelfDestruct.
    /// </summary>
    private static SaveManager _instance;
    public static bool WebDemoMode = false;
    
    // Demo data (who's available)
    public static List<int> WebDemoCharacters;
    /// <summary>
    /// Together with WebDemoCharacters, this list holds values already passed through
    /// DataMaskManager.Mask, not raw indices. Both lists stay null until initAvailabilityData runs
    /// from init, and both are static, so they outlive a SelfDestruct and are rebuilt by the next
    /// init.
    /// </summary>
    public static List<int> WebDemoSectors;

    /// <summary>
    /// The raw index is masked before the lookup because the list stores only masked values. This
    /// works as long as Mask gives the same output for the same input. Calling this before Instance
    /// has ever been read throws, because the list is still null.
    /// </summary>
    public static bool CharacterAvailable(int i)
    {
        return WebDemoCharacters.Contains(DataMaskManager.Mask(i));
    }

    /// <summary>
    /// Uses the same masked comparison as CharacterAvailable. The list was built from sectors 1
    /// through 5, so those are the raw numbers expected to match.
    /// </summary>
    public static bool SectorAvailable(int i)
    {
        return WebDemoSectors.Contains(DataMaskManager.Mask(i));
    }

    /// <summary>
    /// One purchasable upgrade of a character. In every entry built by initCharacterData, index
    /// equals the entry's position in the owning character's upgrades list.
    /// </summary>
    public struct UpgradeData
    {
        public int index;
        public string name;
        public string description;
        /// <summary>
        /// Within each character's list in this catalog, every unique entry comes before every
        /// repeatable one. Unique entries cost 500 to 1250, and every repeatable entry costs 250.
        /// </summary>
        public bool unique;
        public int price;
        /// <summary>
        /// A sprite path string under Sprites/Powerups. This class only stores it and never loads
        /// it.
        /// </summary>
        public string icon;
    }

    /// <summary>
    /// Static description of one playable character. It is a struct whose lists are references, so
    /// a copy of a CharacterData shares the same components and upgrades lists as the value it was
    /// copied from.
    /// </summary>
    public struct CharacterData
    {
        /// <summary>
        /// Must equal the entry's position in CharData, because GetEnglishName, and through it
        /// every per-character key, looks up CharData by that position.
        /// </summary>
        public int index;
        public string name;
        public string animator_key;
        public string sprite_key;
        /// <summary>
        /// upgrade_key and kills_key are copied, in CharData order, into the UPGRADE_LEVEL and
        /// KILLS lists by initUpgradeData.
        /// </summary>
        public string upgrade_key;
        public string kills_key;

        public string description;
        public string textures_folder;

        /// <summary>
        /// Holds a single name per character in this catalog, for example "EddieShoot" for index 0.
        /// This class only stores the names.
        /// </summary>
        public List<string> components;
        public List<UpgradeData> upgrades;

        /// <summary>
        /// The listed price is 0 for index 0 and between 1500 and 6500 for the others.
        /// GetAlienPrice computes its own escalating price and does not read this field.
        /// </summary>
        public int price;
    }
    
    // keys
    private string COINS = "PREF_COINS";
    
    /// <summary>
    /// These two lists run parallel to CharData: entry i holds character i's upgrade_key and
    /// kills_key. Both are null until initUpgradeData runs.
    /// </summary>
    private List<string> UPGRADE_LEVEL;
    private List<string> KILLS;

	/// <summary>
	/// LAST_SCORE and LAST_LVL are always written together by SetLastScore.
	/// </summary>
	private string LAST_SCORE = "LAST_SCORE";
	private string LAST_LVL = "LAST_LVL";
    
    /// <summary>
    /// The high-score keys come in score and level pairs per mode. The matching Set method reads
    /// and writes each pair together.
    /// </summary>
    private string HIGH_SCORE_ENDLESS = "HIGH_SCORE_ENDLESS";
    private string HIGH_LVL_ENDLESS = "HIGH_LVL_ENDLESS";
    private string HIGH_SCORE_BOSS = "HIGH_SCORE_BOSS";
    private string HIGH_LVL_BOSS = "HIGH_LVL_BOSS";
    private string HIGH_SCORE_SURVIVAL = "HIGH_SCORE_SURVIVAL";
    private string HIGH_LVL_SURVIVAL = "HIGH_LVL_SURVIVAL";

    /// <summary>
    /// GAMEPAD stores an integer pad size. GetGamepad, GetGamepadSize and FirstPlay read it with
    /// different fallbacks, which is how FirstPlay tells an unwritten key apart from a stored size.
    /// </summary>
    private string GAMEPAD = "GAMEPAD";
    private string AUDIO = "AUDIO";

    /// <summary>
    /// Read with fallback 1, so a fresh install counts as one purchase made. BuyAlienUnlock
    /// increments it, and ResetUpgradeForUnit sets it back to 1.
    /// </summary>
    private string ALIENSBOUGHT = "ALIENS_BOUGHT"; // Used for price calculation
    /// <summary>
    /// Holds a DateTime tick count stored as a string, written the first time GetInstallTime finds
    /// no value.
    /// </summary>
    private string INSTALL_TIME = "INSTALL_TIME";

    /// <summary>
    /// Both rating values are plain integers; this class applies no logic to them beyond get and
    /// set.
    /// </summary>
    private string RATING_PENDING = "RATING_PENDING";
    private string RATING_PLAYS = "RATING_PLAYS";

    /// <summary>
    /// The mode unlock flags are stored as 1 for unlocked and 0 for locked, and read back as
    /// unlocked only when the value is exactly 1.
    /// </summary>
    private string ENDLESS_UNLOCKED = "ENDLESS_UNLOCKED";
    private string BOSS_RUSH_UNLOCKED = "BOSS_RUSH_UNLOCKED";
    private string SURVIVAL_UNLOCKED = "SURVIVAL_UNLOCKED";

    private string FULL_STORY_PURCHASED = "FULL_STORY_PURCHASED";

    /// <summary>
    /// Catalog of the thirteen characters, indexed 0 to 12. Names and descriptions are fetched from
    /// LocalizableText once, while init runs.
    /// </summary>
    public List<CharacterData> CharData;

    /// <summary>
    /// Only logs. It does not call init, so an object made with new instead of through Instance has
    /// null CharData, and any per-character accessor on it throws until init is called.
    /// </summary>
    public SaveManager()
    {
        Trace.Log("NEW SAVE MANAGER");
    }

    /// <summary>
    /// The field is assigned before init runs. Code reached from init that reads Instance therefore
    /// gets this same object instead of creating a second one. If init throws, the partly built
    /// object stays cached.
    /// </summary>
    public static SaveManager Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = new SaveManager();
                _instance.init();
            }
            return _instance;
        }
    }

    /// <summary>
    /// Drops the cached instance without touching any stored value. The next Instance read builds a
    /// fresh object and runs init again, including the forced unlock writes in
    /// initAvailabilityData.
    /// </summary>
    public void SelfDestruct()
    {
        _instance = null;
    }

    /// <summary>
    /// The order is required. Both later steps read CharData: initAvailabilityData through
    /// SetUnitUnlocked and GetEnglishName, and initUpgradeData directly. initCharacterData must
    /// therefore fill it first.
    /// </summary>
    public void init()
    {
        initCharacterData();
        initAvailabilityData();
        initUpgradeData();
        
    }
    // Demo
    void initAvailabilityData()
    {
        // The raw demo lists are characters 0 through 11 and sectors 1 through 5. Character 12 is
        // not in the list, so CharacterAvailable(12) only returns true if its masked value happens
        // to equal another entry's.
        WebDemoCharacters = new List<int> {0, 1, 2, 3, 4, 5, 6, 7, 8, 9, 10, 11}; // Demo 1
        WebDemoSectors = new List<int> {1, 2, 3, 4, 5}; // Demo 1
        // Each entry is replaced in place by its masked value. After these loops the lists hold
        // only masked numbers, which is the form the two static availability checks compare
        // against.
        for (int i = 0; i < WebDemoCharacters.Count; i++)
        {
            WebDemoCharacters[i] = DataMaskManager.Mask(WebDemoCharacters[i]);
        }

        for (int i = 0; i < WebDemoSectors.Count; i++)
        {
            WebDemoSectors[i] = DataMaskManager.Mask(WebDemoSectors[i]);
        }
        
        // These writes run on every init, whatever was stored before. Characters 6 through 11 end
        // up unlocked and 12 locked, while characters 0 through 5 keep their saved state. For
        // example, if 12 had been unlocked, reading Instance in a new session writes it back to 0.
        this.SetUnitUnlocked(6, true); //All Unlocked
        this.SetUnitUnlocked(7, true);
        this.SetUnitUnlocked(8, true);
        this.SetUnitUnlocked(9, true);
        this.SetUnitUnlocked(10, true);
        this.SetUnitUnlocked(11, true);
        this.SetUnitUnlocked(12, false);
    }
    /// <summary>
    /// Builds the thirteen entries in list order 0 to 12. The locals c and _data are reused because
    /// List.Add stores a copy of each struct. Each block must still give c new lists, because the
    /// lists are references and reusing one would put two characters' data in the same list.
    /// </summary>
    void initCharacterData()
    {
        // Assigning a new list means a second call replaces the catalog instead of appending
        // thirteen more entries, which would break the index-equals-position rule.
        CharData = new List<CharacterData>();

        // Eddie, index 0, price 0. This is the one character that GetUnitUnlocked reports as
        // unlocked when nothing is stored.
        CharacterData c = new CharacterData();//init eddie
        c.index = 0;
        c.name = LocalizableText.getLocalTextAt("alien1_name");
        c.animator_key = "Sprites/Aliens/Eddie/Eddie";
        c.sprite_key = "Sprites/Aliens/Eddie/Idle/eddy_idle0001";
        c.upgrade_key = ("EDDIE_LEVEL");
        c.kills_key = ("EDDIE_KILLS");
        c.textures_folder = ("Sprites/Aliens/Eddie");
        c.description = LocalizableText.getLocalTextAt("alien1_desc");
        
        // A new list is required here, since c was just created and its list fields start as null.
        c.components = new List<string>();
        c.components.Add("EddieShoot");

        c.upgrades = new List<UpgradeData>();
        c.price = 0;

        // new UpgradeData() resets every field to its default, so no value from a previous entry
        // can carry over into the next one.
        UpgradeData _data = new UpgradeData();

        _data.index = 0;
        _data.name = LocalizableText.getLocalTextAt("alien1_upgrade1_name");
        _data.description = LocalizableText.getLocalTextAt("alien1_upgrade1_desc");
        // Eddie's first three upgrades are unique at 750 each. Entries 3 to 6 are repeatable at
        // 250 each.
        _data.unique = true;
        _data.price = 750;
        _data.icon = "Sprites/Powerups/asset_interceptor";
        // Add copies the struct, so assigning a new value to _data afterwards does not change the
        // entry already stored.
        c.upgrades.Add(_data);
        
        _data = new UpgradeData();
        _data.index = 1;
        _data.name = LocalizableText.getLocalTextAt("alien1_upgrade2_name");
        _data.description = LocalizableText.getLocalTextAt("alien1_upgrade2_desc");
        _data.unique = true;
        _data.price = 750;
        _data.icon = "Sprites/Powerups/asset_up_bullet";
        c.upgrades.Add(_data);
        
        _data = new UpgradeData();
        _data.index = 2;
        _data.name = LocalizableText.getLocalTextAt("alien1_upgrade3_name");
        _data.description = LocalizableText.getLocalTextAt("alien1_upgrade3_desc");
        _data.unique = true;
        _data.price = 750;
        _data.icon = "Sprites/Powerups/asset_up_bullet";
        c.upgrades.Add(_data);
        
        _data = new UpgradeData();
        _data.index = 3;
        _data.name = LocalizableText.getLocalTextAt("alien1_upgrade4_name");
        _data.description = LocalizableText.getLocalTextAt("alien1_upgrade4_desc");
        _data.unique = false;
        _data.price = 250;
        _data.icon = "Sprites/Powerups/asset_up_damage";
        c.upgrades.Add(_data);
        
        _data = new UpgradeData();
        _data.index = 4;
        _data.name = LocalizableText.getLocalTextAt("alien1_upgrade5_name");
        _data.description = LocalizableText.getLocalTextAt("alien1_upgrade5_desc");
        _data.unique = false;
        _data.price = 250;
        _data.icon = "Sprites/Powerups/asset_up_shield";
        c.upgrades.Add(_data);
        
        _data = new UpgradeData();
        _data.index = 5;
        _data.name = LocalizableText.getLocalTextAt("alien1_upgrade6_name");
        _data.description = LocalizableText.getLocalTextAt("alien1_upgrade6_desc");
        _data.unique = false;
        _data.price = 250;
        _data.icon = "Sprites/Powerups/asset_up_health";
        c.upgrades.Add(_data);
        
        _data = new UpgradeData();
        _data.index = 6;
        _data.name = LocalizableText.getLocalTextAt("alien1_upgrade7_name");
        _data.description = LocalizableText.getLocalTextAt("alien1_upgrade7_desc");
        _data.unique = false;
        _data.price = 250;
        _data.icon = "Sprites/Powerups/asset_up_range";
        c.upgrades.Add(_data);

        // Add stores a copy of c that shares c's two lists. The next line replaces c with a new
        // struct whose lists are null, and fresh lists are assigned before anything is added, so
        // the stored entry is left unchanged.
        CharData.Add(c);

        // Rifle, index 1, price 1500. Its three unique upgrades cost 500, 1000 and 750, followed
        // by four repeatable ones.
        c = new CharacterData(); //init Rifle
        c.index = 1;
        c.name = LocalizableText.getLocalTextAt("alien2_name");
        c.animator_key = "Sprites/Aliens/Rifle/Rifle";
        c.sprite_key = "Sprites/Aliens/Rifle/Idle/rifle_alien_idle0001";
        c.upgrade_key = ("RIFLE_LEVEL");
        c.kills_key = ("RIFLE_KILLS");
        c.textures_folder = ("Sprites/Aliens/Rifle");
        c.description = LocalizableText.getLocalTextAt("alien2_desc");

        c.components = new List<string>();
        c.components.Add("AssaultRifleShoot");

        c.upgrades = new List<UpgradeData>();
        c.price = 1500;
        
        _data = new UpgradeData();
        _data.index = 0;
        _data.name = LocalizableText.getLocalTextAt("alien2_upgrade1_name");
        _data.description = LocalizableText.getLocalTextAt("alien2_upgrade1_desc");
        _data.unique = true;
        _data.price = 500;
        _data.icon = "Sprites/Powerups/asset_pierce";
        c.upgrades.Add(_data);
        
        _data = new UpgradeData();
        _data.index = 1;
        _data.name = LocalizableText.getLocalTextAt("alien2_upgrade2_name");
        _data.description = LocalizableText.getLocalTextAt("alien2_upgrade2_desc");
        _data.unique = true;
        _data.price = 1000;
        _data.icon = "Sprites/Powerups/asset_multishot";
        c.upgrades.Add(_data);
        
        _data = new UpgradeData();
        _data.index = 2;
        _data.name = LocalizableText.getLocalTextAt("alien2_upgrade3_name");
        _data.description = LocalizableText.getLocalTextAt("alien2_upgrade3_desc");
        _data.unique = true;
        _data.price = 750;
        _data.icon = "Sprites/Powerups/asset_multishot";
        c.upgrades.Add(_data);
        
        _data = new UpgradeData();
        _data.index = 3;
        _data.name = LocalizableText.getLocalTextAt("alien2_upgrade4_name");
        _data.description = LocalizableText.getLocalTextAt("alien2_upgrade4_desc");
        _data.unique = false;
        _data.price = 250;
        _data.icon = "Sprites/Powerups/asset_up_damage";
        c.upgrades.Add(_data);
        
        _data = new UpgradeData();
        _data.index = 4;
        _data.name = LocalizableText.getLocalTextAt("alien2_upgrade5_name");
        _data.description = LocalizableText.getLocalTextAt("alien2_upgrade5_desc");
        _data.unique = false;
        _data.price = 250;
        _data.icon = "Sprites/Powerups/asset_cooldown";
        c.upgrades.Add(_data);
        
        _data = new UpgradeData();
        _data.index = 5;
        _data.name = LocalizableText.getLocalTextAt("alien2_upgrade6_name");
        _data.description = LocalizableText.getLocalTextAt("alien2_upgrade6_desc");
        _data.unique = false;
        _data.price = 250;
        _data.icon = "Sprites/Powerups/asset_up_health";
        c.upgrades.Add(_data);
        
        _data = new UpgradeData();
        _data.index = 6;
        _data.name = LocalizableText.getLocalTextAt("alien2_upgrade7_name");
        _data.description = LocalizableText.getLocalTextAt("alien2_upgrade7_desc");
        _data.unique = false;
        _data.price = 250;
        _data.icon = "Sprites/Powerups/asset_up_range";
        c.upgrades.Add(_data);

        // Adding the finished Rifle entry comes before the reset on the next line; the block that
        // follows is index 2.
        CharData.Add(c); //init missile
        c = new CharacterData();

        // Missile, index 2, price 2000. It has four unique upgrades (750, 750, 1250, 750) and
        // three repeatable ones, so its repeatable entries start at index 4.
        c.index = 2;
        c.name = LocalizableText.getLocalTextAt("alien3_name");
        c.animator_key = "Sprites/Aliens/Missile/Missile";
        c.sprite_key = "Sprites/Aliens/Missile/Idle/missle_alien_idle0001";
        c.upgrade_key = ("MISSILE_LEVEL");
        c.kills_key = ("MISSILE_KILLS");
        c.textures_folder = ("Sprites/Aliens/Missile");
        c.description = LocalizableText.getLocalTextAt("alien3_desc");

        c.components = new List<string>();
        c.components.Add("MissilesShoot");

        c.upgrades = new List<UpgradeData>();
        c.price = 2000;
        
        _data = new UpgradeData();
        _data.index = 0;
        _data.name = LocalizableText.getLocalTextAt("alien3_upgrade1_name");
        _data.description = LocalizableText.getLocalTextAt("alien3_upgrade1_desc");
        _data.unique = true;
        _data.price = 750;
        _data.icon = "Sprites/Powerups/asset_up_bullet";
        c.upgrades.Add(_data);
        
        _data = new UpgradeData();
        _data.index = 1;
        _data.name = LocalizableText.getLocalTextAt("alien3_upgrade2_name");
        _data.description = LocalizableText.getLocalTextAt("alien3_upgrade2_desc");
        _data.unique = true;
        _data.price = 750;
        _data.icon = "Sprites/Powerups/asset_up_bullet";
        c.upgrades.Add(_data);
        
        _data = new UpgradeData();
        _data.index = 2;
        _data.name = LocalizableText.getLocalTextAt("alien3_upgrade3_name");
        _data.description = LocalizableText.getLocalTextAt("alien3_upgrade3_desc");
        _data.unique = true;
        _data.price = 1250;
        _data.icon = "Sprites/Powerups/asset_multishot";
        c.upgrades.Add(_data);
        
        _data = new UpgradeData();
        _data.index = 3;
        _data.name = LocalizableText.getLocalTextAt("alien3_upgrade4_name");
        _data.description = LocalizableText.getLocalTextAt("alien3_upgrade4_desc");
        _data.unique = true;
        _data.price = 750;
        _data.icon = "Sprites/Powerups/asset_cooldown";
        c.upgrades.Add(_data);
        
        _data = new UpgradeData();
        _data.index = 4;
        _data.name = LocalizableText.getLocalTextAt("alien3_upgrade5_name");
        _data.description = LocalizableText.getLocalTextAt("alien3_upgrade5_desc");
        _data.unique = false;
        _data.price = 250;
        _data.icon = "Sprites/Powerups/asset_up_damage";
        c.upgrades.Add(_data);
        
        _data = new UpgradeData();
        _data.index = 5;
        _data.name = LocalizableText.getLocalTextAt("alien3_upgrade6_name");
        _data.description = LocalizableText.getLocalTextAt("alien3_upgrade6_desc");
        _data.unique = false;
        _data.price = 250;
        _data.icon = "Sprites/Powerups/asset_up_health";
        c.upgrades.Add(_data);
        
        _data = new UpgradeData();
        _data.index = 6;
        _data.name = LocalizableText.getLocalTextAt("alien3_upgrade7_name");
        _data.description = LocalizableText.getLocalTextAt("alien3_upgrade7_desc");
        _data.unique = false;
        _data.price = 250;
        _data.icon = "Sprites/Powerups/asset_up_range";
        c.upgrades.Add(_data);

        // The finished Missile entry is added before c is reset for index 3.
        CharData.Add(c); //init Tank
        c = new CharacterData();

        // Tank, index 3, price 3000. It has four unique upgrades (500, 1000, 1250, 750) and three
        // repeatable ones at 250.
        c.index = 3;
        c.name = LocalizableText.getLocalTextAt("alien4_name"); //Name
        c.animator_key = "Sprites/Aliens/Tank/Tank";
        c.sprite_key = "Sprites/Aliens/Tank/Idle/tank_alien_idle0001";
        c.upgrade_key = ("TANK_LEVEL");
        c.kills_key = ("TANK_KILLS");
        c.textures_folder = ("Sprites/Aliens/Tank");
        c.description = LocalizableText.getLocalTextAt("alien4_desc");

        c.components = new List<string>();
        c.components.Add("ShotgunShoot");

        c.upgrades = new List<UpgradeData>();
        c.price = 3000;
        
        _data = new UpgradeData();
        _data.index = 0;
        _data.name = LocalizableText.getLocalTextAt("alien4_upgrade1_name");
        _data.description = LocalizableText.getLocalTextAt("alien4_upgrade1_desc");
        _data.unique = true;
        _data.price = 500;
        _data.icon = "Sprites/Powerups/asset_pierce";
        c.upgrades.Add(_data);
        
        _data = new UpgradeData();
        _data.index = 1;
        _data.name = LocalizableText.getLocalTextAt("alien4_upgrade2_name");
        _data.description = LocalizableText.getLocalTextAt("alien4_upgrade2_desc");
        _data.unique = true;
        _data.price = 1000;
        _data.icon = "Sprites/Powerups/asset_interceptor";
        c.upgrades.Add(_data);
        
        _data = new UpgradeData();
        _data.index = 2;
        _data.name = LocalizableText.getLocalTextAt("alien4_upgrade3_name");
        _data.description = LocalizableText.getLocalTextAt("alien4_upgrade3_desc");
        _data.unique = true;
        _data.price = 1250;
        _data.icon = "Sprites/Powerups/asset_explosion";
        c.upgrades.Add(_data);
        
        _data = new UpgradeData();
        _data.index = 3;
        _data.name = LocalizableText.getLocalTextAt("alien4_upgrade4_name");
        _data.description = LocalizableText.getLocalTextAt("alien4_upgrade4_desc");
        _data.unique = true;
        _data.price = 750;
        _data.icon = "Sprites/Powerups/asset_shield_recharge";
        c.upgrades.Add(_data);
        
        _data = new UpgradeData();
        _data.index = 4;
        _data.name = LocalizableText.getLocalTextAt("alien4_upgrade5_name");
        _data.description = LocalizableText.getLocalTextAt("alien4_upgrade5_desc");
        _data.unique = false;
        _data.price = 250;
        _data.icon = "Sprites/Powerups/asset_up_damage";
        c.upgrades.Add(_data);
        
        _data = new UpgradeData();
        _data.index = 5;
        _data.name = LocalizableText.getLocalTextAt("alien4_upgrade6_name");
        _data.description = LocalizableText.getLocalTextAt("alien4_upgrade6_desc");
        _data.unique = false;
        _data.price = 250;
        _data.icon = "Sprites/Powerups/asset_up_health";
        c.upgrades.Add(_data);
        
        _data = new UpgradeData();
        _data.index = 6;
        _data.name = LocalizableText.getLocalTextAt("alien4_upgrade7_name");
        _data.description = LocalizableText.getLocalTextAt("alien4_upgrade7_desc");
        _data.unique = false;
        _data.price = 250;
        _data.icon = "Sprites/Powerups/asset_up_shield";
        c.upgrades.Add(_data);
        // Index 3 is appended here, so it lands at position 3, matching its index field.
        CharData.Add(c); 

        // Sniper, index 4, price 3500. It has four unique upgrades (750, 750, 1250, 750) and three
        // repeatable ones.
        c = new CharacterData(); //init Sniper
        c.index = 4;
        c.name = LocalizableText.getLocalTextAt("alien5_name");
        c.animator_key = "Sprites/Aliens/Sniper/Sniper";
        c.sprite_key = "Sprites/Aliens/Sniper/Idle/sniper_alien_idle0001";
        c.upgrade_key = ("SNIPER_LEVEL");
        c.kills_key = ("SNIPER_KILLS");
        c.textures_folder = ("Sprites/Aliens/Sniper");
        c.description = LocalizableText.getLocalTextAt("alien5_desc");


        c.components = new List<string>();
        c.components.Add("SniperShoot");

        c.upgrades = new List<UpgradeData>();
        c.price = 3500;
        
        _data = new UpgradeData();
        _data.index = 0;
        _data.name = LocalizableText.getLocalTextAt("alien5_upgrade1_name");
        _data.description = LocalizableText.getLocalTextAt("alien5_upgrade1_desc");
        _data.unique = true;
        _data.price = 750;
        _data.icon = "Sprites/Powerups/asset_rapid";
        c.upgrades.Add(_data);
        
        _data = new UpgradeData();
        _data.index = 1;
        _data.name = LocalizableText.getLocalTextAt("alien5_upgrade2_name");
        _data.description = LocalizableText.getLocalTextAt("alien5_upgrade2_desc");
        _data.unique = true;
        _data.price = 750;
        _data.icon = "Sprites/Powerups/asset_up_bullet";
        c.upgrades.Add(_data);
        
        _data = new UpgradeData();
        _data.index = 2;
        _data.name = LocalizableText.getLocalTextAt("alien5_upgrade3_name");
        _data.description = LocalizableText.getLocalTextAt("alien5_upgrade3_desc");
        _data.unique = true;
        _data.price = 1250;
        _data.icon = "Sprites/Powerups/asset_multishot";
        c.upgrades.Add(_data);
        
        _data = new UpgradeData();
        _data.index = 3;
        _data.name = LocalizableText.getLocalTextAt("alien5_upgrade4_name");
        _data.description = LocalizableText.getLocalTextAt("alien5_upgrade4_desc");
        _data.unique = true;
        _data.price = 750;
        _data.icon = "Sprites/Powerups/asset_cooldown";
        c.upgrades.Add(_data);
        
        _data = new UpgradeData();
        _data.index = 4;
        _data.name = LocalizableText.getLocalTextAt("alien5_upgrade5_name");
        _data.description = LocalizableText.getLocalTextAt("alien5_upgrade5_desc");
        _data.unique = false;
        _data.price = 250;
        _data.icon = "Sprites/Powerups/asset_up_damage";
        c.upgrades.Add(_data);
        
        _data = new UpgradeData();
        _data.index = 5;
        _data.name = LocalizableText.getLocalTextAt("alien5_upgrade6_name");
        _data.description = LocalizableText.getLocalTextAt("alien5_upgrade6_desc");
        _data.unique = false;
        _data.price = 250;
        _data.icon = "Sprites/Powerups/asset_up_health";
        c.upgrades.Add(_data);
        
        _data = new UpgradeData();
        _data.index = 6;
        _data.name = LocalizableText.getLocalTextAt("alien5_upgrade7_name");
        _data.description = LocalizableText.getLocalTextAt("alien5_upgrade7_desc");
        _data.unique = false;
        _data.price = 250;
        _data.icon = "Sprites/Powerups/asset_up_range";
        c.upgrades.Add(_data);
        CharData.Add(c); 

        // Energy, index 5, price 4000. It has three unique upgrades (1000, 500, 750) and four
        // repeatable ones. Index 5 is the last character whose unlock flag initAvailabilityData
        // leaves as stored.
        c = new CharacterData(); //init Energy
        c.index = 5;
        c.name = LocalizableText.getLocalTextAt("alien6_name");
        c.animator_key = "Sprites/Aliens/Energy/Energy";
        c.sprite_key = "Sprites/Aliens/Energy/Idle/energy_alien_idle0001";
        c.upgrade_key = ("ENERGY_LEVEL");
        c.kills_key = ("ENERGY_KILLS");
        c.textures_folder = ("Sprites/Aliens/Energy");
        c.description = LocalizableText.getLocalTextAt("alien6_desc");

        c.components = new List<string>();
        c.components.Add("EnergyGunShoot");

        c.upgrades = new List<UpgradeData>();
        c.price = 4000;
        
        _data = new UpgradeData();
        _data.index = 0;
        _data.name = LocalizableText.getLocalTextAt("alien6_upgrade1_name");
        _data.description = LocalizableText.getLocalTextAt("alien6_upgrade1_desc");
        _data.unique = true;
        _data.price = 1000;
        _data.icon = "Sprites/Powerups/asset_explosion";
        c.upgrades.Add(_data);
        
        _data = new UpgradeData();
        _data.index = 1;
        _data.name = LocalizableText.getLocalTextAt("alien6_upgrade2_name");
        _data.description = LocalizableText.getLocalTextAt("alien6_upgrade2_desc");
        _data.unique = true;
        _data.price = 500;
        _data.icon = "Sprites/Powerups/asset_shield_recharge";
        c.upgrades.Add(_data);
        
        _data = new UpgradeData();
        _data.index = 2;
        _data.name = LocalizableText.getLocalTextAt("alien6_upgrade3_name");
        _data.description = LocalizableText.getLocalTextAt("alien6_upgrade3_desc");
        _data.unique = true;
        _data.price = 750;
        _data.icon = "Sprites/Powerups/asset_up_damage";
        c.upgrades.Add(_data);
        
        _data = new UpgradeData();
        _data.index = 3;
        _data.name = LocalizableText.getLocalTextAt("alien6_upgrade4_name");
        _data.description = LocalizableText.getLocalTextAt("alien6_upgrade4_desc");
        _data.unique = false;
        _data.price = 250;
        _data.icon = "Sprites/Powerups/asset_up_shield";
        c.upgrades.Add(_data);
        
        _data = new UpgradeData();
        _data.index = 4;
        _data.name = LocalizableText.getLocalTextAt("alien6_upgrade5_name");
        _data.description = LocalizableText.getLocalTextAt("alien6_upgrade5_desc");
        _data.unique = false;
        _data.price = 250;
        _data.icon = "Sprites/Powerups/asset_up_damage";
        c.upgrades.Add(_data);
        
        _data = new UpgradeData();
        _data.index = 5;
        _data.name = LocalizableText.getLocalTextAt("alien6_upgrade6_name");
        _data.description = LocalizableText.getLocalTextAt("alien6_upgrade6_desc");
        _data.unique = false;
        _data.price = 250;
        _data.icon = "Sprites/Powerups/asset_up_health";
        c.upgrades.Add(_data);
        
        _data = new UpgradeData();
        _data.index = 6;
        _data.name = LocalizableText.getLocalTextAt("alien6_upgrade7_name");
        _data.description = LocalizableText.getLocalTextAt("alien6_upgrade7_desc");
        _data.unique = false;
        _data.price = 250;
        _data.icon = "Sprites/Powerups/asset_up_range";
        c.upgrades.Add(_data);
        CharData.Add(c); 
        
        // Geist, index 6, price 5000. Its text keys use the alien9 prefix, so the localization
        // numbering does not follow the list index from here on. Its sprite_key and those of the
        // later entries stop at the Idle folder instead of naming a single frame.
        c = new CharacterData(); //init geist
        c.index = 6;
        c.name = LocalizableText.getLocalTextAt("alien9_name");
        c.animator_key = "Sprites/Aliens/Geist/Geist";
        c.sprite_key = "Sprites/Aliens/Geist/Idle";
        c.upgrade_key = "GEIST_LEVEL";
        c.kills_key = "GEIST_KILLS";
        c.textures_folder = ("Sprites/Aliens/Geist");
        c.description = LocalizableText.getLocalTextAt("alien9_desc");

        c.components = new List<string>();
        c.components.Add("GhostShoot");

        c.upgrades = new List<UpgradeData>();
        c.price = 5000;
        
        _data = new UpgradeData();
        _data.index = 0;
        _data.name = LocalizableText.getLocalTextAt("alien9_upgrade1_name");
        _data.description = LocalizableText.getLocalTextAt("alien9_upgrade1_desc");
        _data.unique = true;
        _data.price = 750;
        _data.icon = "Sprites/Powerups/asset_up_bullet";
        c.upgrades.Add(_data);
        
        _data = new UpgradeData();
        _data.index = 1;
        _data.name = LocalizableText.getLocalTextAt("alien9_upgrade2_name");
        _data.description = LocalizableText.getLocalTextAt("alien9_upgrade2_desc");
        _data.unique = true;
        _data.price = 1000;
        _data.icon = "Sprites/Powerups/asset_interceptor";
        c.upgrades.Add(_data);
        
        _data = new UpgradeData();
        _data.index = 2;
        _data.name = LocalizableText.getLocalTextAt("alien9_upgrade3_name");
        _data.description = LocalizableText.getLocalTextAt("alien9_upgrade3_desc");
        _data.unique = true;
        _data.price = 750;
        _data.icon = "Sprites/Powerups/asset_pierce";
        c.upgrades.Add(_data);
        
        _data = new UpgradeData();
        _data.index = 3;
        _data.name = LocalizableText.getLocalTextAt("alien9_upgrade4_name");
        _data.description = LocalizableText.getLocalTextAt("alien9_upgrade4_desc");
        _data.unique = true;
        _data.price = 1000;
        _data.icon = "Sprites/Powerups/asset_up_damage";
        c.upgrades.Add(_data);
        
        _data = new UpgradeData();
        _data.index = 4;
        _data.name = LocalizableText.getLocalTextAt("alien9_upgrade5_name");
        _data.description = LocalizableText.getLocalTextAt("alien9_upgrade5_desc");
        _data.unique = false;
        _data.price = 250;
        _data.icon = "Sprites/Powerups/asset_up_damage";
        c.upgrades.Add(_data);
        
        _data = new UpgradeData();
        _data.index = 5;
        _data.name = LocalizableText.getLocalTextAt("alien9_upgrade6_name");
        _data.description = LocalizableText.getLocalTextAt("alien9_upgrade6_desc");
        _data.unique = false;
        _data.price = 250;
        _data.icon = "Sprites/Powerups/asset_up_health";
        c.upgrades.Add(_data);
        
        _data = new UpgradeData();
        _data.index = 6;
        _data.name = LocalizableText.getLocalTextAt("alien9_upgrade7_name");
        _data.description = LocalizableText.getLocalTextAt("alien9_upgrade7_desc");
        _data.unique = false;
        _data.price = 250;
        _data.icon = "Sprites/Powerups/asset_up_range";
        c.upgrades.Add(_data);
        CharData.Add(c); 

        // Cov, index 7, price 3000, with text keys under the alien13 prefix. It has three unique
        // upgrades (1250, 1000, 500) and four repeatable ones.
        c = new CharacterData(); //init cov
        c.index = 7;
        c.name = LocalizableText.getLocalTextAt("alien13_name");
        c.animator_key = "Sprites/Aliens/Cov/Cov";
        c.sprite_key = "Sprites/Aliens/Cov/Idle";
        c.upgrade_key = "GEIST_LEVEL";
        c.kills_key = "GEIST_KILLS";
        c.textures_folder = ("Sprites/Aliens/Cov");
        c.description = LocalizableText.getLocalTextAt("alien13_desc");

        c.components = new List<string>();
        c.components.Add("GrowShoot");

        c.upgrades = new List<UpgradeData>();
        c.price = 3000;
        _data = new UpgradeData();
        _data.index = 0;
        _data.name = LocalizableText.getLocalTextAt("alien13_upgrade1_name");
        _data.description = LocalizableText.getLocalTextAt("alien13_upgrade1_desc");
        _data.unique = true;
        _data.price = 1250;
        _data.icon = "Sprites/Powerups/asset_up_bullet";
        c.upgrades.Add(_data);
        
        _data = new UpgradeData();
        _data.index = 1;
        _data.name = LocalizableText.getLocalTextAt("alien13_upgrade2_name");
        _data.description = LocalizableText.getLocalTextAt("alien13_upgrade2_desc");
        _data.unique = true;
        _data.price = 1000;
        _data.icon = "Sprites/Powerups/asset_interceptor";
        c.upgrades.Add(_data);
        
        _data = new UpgradeData();
        _data.index = 2;
        _data.name = LocalizableText.getLocalTextAt("alien13_upgrade3_name");
        _data.description = LocalizableText.getLocalTextAt("alien13_upgrade3_desc");
        _data.unique = true;
        _data.price = 500;
        _data.icon = "Sprites/Powerups/asset_pierce";
        c.upgrades.Add(_data);
        
        _data = new UpgradeData();
        _data.index = 3;
        _data.name = LocalizableText.getLocalTextAt("alien13_upgrade4_name");
        _data.description = LocalizableText.getLocalTextAt("alien13_upgrade4_desc");
        _data.unique = false;
        _data.price = 250;
        _data.icon = "Sprites/Powerups/asset_regen";
        c.upgrades.Add(_data);
        
        _data = new UpgradeData();
        _data.index = 4;
        _data.name = LocalizableText.getLocalTextAt("alien13_upgrade5_name");
        _data.description = LocalizableText.getLocalTextAt("alien13_upgrade5_desc");
        _data.unique = false;
        _data.price = 250;
        _data.icon = "Sprites/Powerups/asset_up_damage";
        c.upgrades.Add(_data);
        
        _data = new UpgradeData();
        _data.index = 5;
        _data.name = LocalizableText.getLocalTextAt("alien13_upgrade6_name");
        _data.description = LocalizableText.getLocalTextAt("alien13_upgrade6_desc");
        _data.unique = false;
        _data.price = 250;
        _data.icon = "Sprites/Powerups/asset_up_health";
        c.upgrades.Add(_data);
        
        _data = new UpgradeData();
        _data.index = 6;
        _data.name = LocalizableText.getLocalTextAt("alien13_upgrade7_name");
        _data.description = LocalizableText.getLocalTextAt("alien13_upgrade7_desc");
        _data.unique = false;
        _data.price = 250;
        _data.icon = "Sprites/Powerups/asset_up_range";
        c.upgrades.Add(_data);
        CharData.Add(c);
        
        // Fire, index 8, price 6000, the second-highest listed price. Text keys use the alien11
        // prefix, with three unique upgrades (500, 750, 1000).
        c = new CharacterData(); //init fire
        c.index = 8;
        c.name = LocalizableText.getLocalTextAt("alien11_name");
        c.animator_key = "Sprites/Aliens/Fire/Fire";
        c.sprite_key = "Sprites/Aliens/Fire/Idle";
        c.upgrade_key = "FIRE_LEVEL";
        c.kills_key = "FIRE_KILLS";
        c.textures_folder = ("Sprites/Aliens/FIRE");
        c.description = LocalizableText.getLocalTextAt("alien11_desc");

        c.components = new List<string>();
        c.components.Add("FireShoot");

        c.upgrades = new List<UpgradeData>();
        c.price = 6000;
        _data = new UpgradeData();
        _data.index = 0;
        _data.name = LocalizableText.getLocalTextAt("alien11_upgrade1_name");
        _data.description = LocalizableText.getLocalTextAt("alien11_upgrade1_desc");
        _data.unique = true;
        _data.price = 500;
        _data.icon = "Sprites/Powerups/asset_pierce";
        c.upgrades.Add(_data);
        
        _data = new UpgradeData();
        _data.index = 1;
        _data.name = LocalizableText.getLocalTextAt("alien11_upgrade2_name");
        _data.description = LocalizableText.getLocalTextAt("alien11_upgrade2_desc");
        _data.unique = true;
        _data.price = 750;
        _data.icon = "Sprites/Powerups/asset_up_bullet";
        c.upgrades.Add(_data);
        
        _data = new UpgradeData();
        _data.index = 2;
        _data.name = LocalizableText.getLocalTextAt("alien11_upgrade3_name");
        _data.description = LocalizableText.getLocalTextAt("alien11_upgrade3_desc");
        _data.unique = true;
        _data.price = 1000;
        _data.icon = "Sprites/Powerups/asset_explosion";
        c.upgrades.Add(_data);
        
        _data = new UpgradeData();
        _data.index = 3;
        _data.name = LocalizableText.getLocalTextAt("alien11_upgrade4_name");
        _data.description = LocalizableText.getLocalTextAt("alien11_upgrade4_desc");
        _data.unique = false;
        _data.price = 250;
        _data.icon = "Sprites/Powerups/asset_up_damage";
        c.upgrades.Add(_data);
        
        _data = new UpgradeData();
        _data.index = 4;
        _data.name = LocalizableText.getLocalTextAt("alien11_upgrade5_name");
        _data.description = LocalizableText.getLocalTextAt("alien11_upgrade5_desc");
        _data.unique = false;
        _data.price = 250;
        _data.icon = "Sprites/Powerups/asset_cooldown";
        c.upgrades.Add(_data);
        
        _data = new UpgradeData();
        _data.index = 5;
        _data.name = LocalizableText.getLocalTextAt("alien11_upgrade6_name");
        _data.description = LocalizableText.getLocalTextAt("alien11_upgrade6_desc");
        _data.unique = false;
        _data.price = 250;
        _data.icon = "Sprites/Powerups/asset_up_health";
        c.upgrades.Add(_data);
        
        _data = new UpgradeData();
        _data.index = 6;
        _data.name = LocalizableText.getLocalTextAt("alien11_upgrade7_name");
        _data.description = LocalizableText.getLocalTextAt("alien11_upgrade7_desc");
        _data.unique = false;
        _data.price = 250;
        _data.icon = "Sprites/Powerups/asset_up_range";
        c.upgrades.Add(_data);
        CharData.Add(c);
        
        // Bomb, index 9, price 4500, with text keys under the alien7 prefix. It has three unique
        // upgrades (1250, 500, 500) and four repeatable ones.
        c = new CharacterData(); //init bomb
        c.index = 9;
        c.name = LocalizableText.getLocalTextAt("alien7_name");
        c.animator_key = "Sprites/Aliens/Bomb/Bomb";
        c.sprite_key = "Sprites/Aliens/Bomb/Idle";
        c.upgrade_key = "BOMB_LEVEL";
        c.kills_key = "BOMB_KILLS";
        c.textures_folder = ("Sprites/Aliens/Bomb");
        c.description = LocalizableText.getLocalTextAt("alien7_desc");

        c.components = new List<string>();
        c.components.Add("CrystalShoot");

        c.upgrades = new List<UpgradeData>();
        c.price = 4500;
        _data = new UpgradeData();
        _data.index = 0;
        _data.name = LocalizableText.getLocalTextAt("alien7_upgrade1_name");
        _data.description = LocalizableText.getLocalTextAt("alien7_upgrade1_desc");
        _data.unique = true;
        _data.price = 1250;
        _data.icon = "Sprites/Powerups/asset_explosion";
        c.upgrades.Add(_data);
        
        _data = new UpgradeData();
        _data.index = 1;
        _data.name = LocalizableText.getLocalTextAt("alien7_upgrade3_name");
        _data.description = LocalizableText.getLocalTextAt("alien7_upgrade3_desc");
        _data.unique = true;
        _data.price = 500;
        _data.icon = "Sprites/Powerups/asset_up_bullet";
        c.upgrades.Add(_data);
        
        _data = new UpgradeData();
        _data.index = 2;
        _data.name = LocalizableText.getLocalTextAt("alien7_upgrade2_name");
        _data.description = LocalizableText.getLocalTextAt("alien7_upgrade2_desc");
        _data.unique = true;
        _data.price = 500;
        _data.icon = "Sprites/Powerups/asset_up_bullet";
        c.upgrades.Add(_data);
        
        _data = new UpgradeData();
        _data.index = 3;
        _data.name = LocalizableText.getLocalTextAt("alien7_upgrade4_name");
        _data.description = LocalizableText.getLocalTextAt("alien7_upgrade4_desc");
        _data.unique = false;
        _data.price = 250;
        _data.icon = "Sprites/Powerups/asset_up_damage";
        c.upgrades.Add(_data);
        
        _data = new UpgradeData();
        _data.index = 4;
        _data.name = LocalizableText.getLocalTextAt("alien7_upgrade5_name");
        _data.description = LocalizableText.getLocalTextAt("alien7_upgrade5_desc");
        _data.unique = false;
        _data.price = 250;
        _data.icon = "Sprites/Powerups/asset_up_damage";
        c.upgrades.Add(_data);
        
        _data = new UpgradeData();
        _data.index = 5;
        _data.name = LocalizableText.getLocalTextAt("alien7_upgrade6_name");
        _data.description = LocalizableText.getLocalTextAt("alien7_upgrade6_desc");
        _data.unique = false;
        _data.price = 250;
        _data.icon = "Sprites/Powerups/asset_up_health";
        c.upgrades.Add(_data);
        
        _data = new UpgradeData();
        _data.index = 6;
        _data.name = LocalizableText.getLocalTextAt("alien7_upgrade7_name");
        _data.description = LocalizableText.getLocalTextAt("alien7_upgrade7_desc");
        _data.unique = false;
        _data.price = 250;
        _data.icon = "Sprites/Powerups/asset_up_range";
        c.upgrades.Add(_data);
        CharData.Add(c);

        // Buzz, index 10, price 5000, with text keys under the alien8 prefix. It has three unique
        // upgrades (1000, 750, 500), and its repeatable entries start at index 3.
        c = new CharacterData(); //init BUZZ
        c.index = 10;
        c.name = LocalizableText.getLocalTextAt("alien8_name");
        c.animator_key = "Sprites/Aliens/Buzz/Buzz";
        c.sprite_key = "Sprites/Aliens/Buzz/Idle";
        c.upgrade_key = "BUZZ_LEVEL";
        c.kills_key = "BUZZ_KILLS";
        c.textures_folder = ("Sprites/Aliens/Buzz");
        c.description = LocalizableText.getLocalTextAt("alien8_desc");

        c.components = new List<string>();
        c.components.Add("BuzzShoot");

        c.upgrades = new List<UpgradeData>();
        c.price = 5000;
        _data = new UpgradeData();
        _data.index = 0;
        _data.name = LocalizableText.getLocalTextAt("alien8_upgrade1_name");
        _data.description = LocalizableText.getLocalTextAt("alien8_upgrade1_desc");
        _data.unique = true;
        _data.price = 1000;
        _data.icon = "Sprites/Powerups/asset_up_bullet";
        c.upgrades.Add(_data);
        
        _data = new UpgradeData();
        _data.index = 1;
        _data.name = LocalizableText.getLocalTextAt("alien8_upgrade2_name");
        _data.description = LocalizableText.getLocalTextAt("alien8_upgrade2_desc");
        _data.unique = true;
        _data.price = 750;
        _data.icon = "Sprites/Powerups/asset_explosion";
        c.upgrades.Add(_data);
        
        _data = new UpgradeData();
        _data.index = 2;
        _data.name = LocalizableText.getLocalTextAt("alien8_upgrade3_name");
        _data.description = LocalizableText.getLocalTextAt("alien8_upgrade3_desc");
        _data.unique = true;
        _data.price = 500;
        _data.icon = "Sprites/Powerups/asset_up_speed";
        c.upgrades.Add(_data);
        
        _data = new UpgradeData();
        _data.index = 3;
        _data.name = LocalizableText.getLocalTextAt("alien8_upgrade4_name");
        _data.description = LocalizableText.getLocalTextAt("alien8_upgrade4_desc");
        _data.unique = false;
        _data.price = 250;
        _data.icon = "Sprites/Powerups/asset_multishot";
        c.upgrades.Add(_data);
        
        _data = new UpgradeData();
        _data.index = 4;
        _data.name = LocalizableText.getLocalTextAt("alien8_upgrade5_name");
        _data.description = LocalizableText.getLocalTextAt("alien8_upgrade5_desc");
        _data.unique = false;
        _data.price = 250;
        _data.icon = "Sprites/Powerups/asset_up_damage";
        c.upgrades.Add(_data);
        
        _data = new UpgradeData();
        _data.index = 5;
        _data.name = LocalizableText.getLocalTextAt("alien8_upgrade6_name");
        _data.description = LocalizableText.getLocalTextAt("alien8_upgrade6_desc");
        _data.unique = false;
        _data.price = 250;
        _data.icon = "Sprites/Powerups/asset_up_health";
        c.upgrades.Add(_data);
        
        _data = new UpgradeData();
        _data.index = 6;
        _data.name = LocalizableText.getLocalTextAt("alien8_upgrade7_name");
        _data.description = LocalizableText.getLocalTextAt("alien8_upgrade7_desc");
        _data.unique = false;
        _data.price = 250;
        _data.icon = "Sprites/Powerups/asset_up_shield";
        c.upgrades.Add(_data);
        CharData.Add(c);

        // Razor, index 11, price 5500, with text keys under the alien10 prefix. It is the last
        // index in the raw demo character list.
        c = new CharacterData(); //init razor
        c.index = 11;
        c.name = LocalizableText.getLocalTextAt("alien10_name");
        c.animator_key = "Sprites/Aliens/Razor/Razor";
        c.sprite_key = "Sprites/Aliens/Razor/Idle";
        c.upgrade_key = "RAZOR_LEVEL";
        c.kills_key = "RAZOR_KILLS";
        c.textures_folder = ("Sprites/Aliens/Razor");
        c.description = LocalizableText.getLocalTextAt("alien10_desc");

        c.components = new List<string>();
        c.components.Add("RazorSlash");

        c.upgrades = new List<UpgradeData>();
        c.price = 5500;
        _data = new UpgradeData();
        _data.index = 0;
        _data.name = LocalizableText.getLocalTextAt("alien10_upgrade1_name");
        _data.description = LocalizableText.getLocalTextAt("alien10_upgrade1_desc");
        _data.unique = true;
        _data.price = 750;
        _data.icon = "Sprites/Powerups/asset_up_jump";
        c.upgrades.Add(_data);
        
        _data = new UpgradeData();
        _data.index = 1;
        _data.name = LocalizableText.getLocalTextAt("alien10_upgrade2_name");
        _data.description = LocalizableText.getLocalTextAt("alien10_upgrade2_desc");
        _data.unique = true;
        _data.price = 500;
        _data.icon = "Sprites/Powerups/asset_up_range";
        c.upgrades.Add(_data);
        
        _data = new UpgradeData();
        _data.index = 2;
        _data.name = LocalizableText.getLocalTextAt("alien10_upgrade3_name");
        _data.description = LocalizableText.getLocalTextAt("alien10_upgrade3_desc");
        _data.unique = true;
        _data.price = 1000;
        _data.icon = "Sprites/Powerups/asset_up_bullet";
        c.upgrades.Add(_data);
        
        _data = new UpgradeData();
        _data.index = 3;
        _data.name = LocalizableText.getLocalTextAt("alien10_upgrade4_name");
        _data.description = LocalizableText.getLocalTextAt("alien10_upgrade4_desc");
        _data.unique = false;
        _data.price = 250;
        _data.icon = "Sprites/Powerups/asset_cooldown";
        c.upgrades.Add(_data);
        
        _data = new UpgradeData();
        _data.index = 4;
        _data.name = LocalizableText.getLocalTextAt("alien10_upgrade5_name");
        _data.description = LocalizableText.getLocalTextAt("alien10_upgrade5_desc");
        _data.unique = false;
        _data.price = 250;
        _data.icon = "Sprites/Powerups/asset_up_damage";
        c.upgrades.Add(_data);
        
        _data = new UpgradeData();
        _data.index = 5;
        _data.name = LocalizableText.getLocalTextAt("alien10_upgrade6_name");
        _data.description = LocalizableText.getLocalTextAt("alien10_upgrade6_desc");
        _data.unique = false;
        _data.price = 250;
        _data.icon = "Sprites/Powerups/asset_up_health";
        c.upgrades.Add(_data);
        
        _data = new UpgradeData();
        _data.index = 6;
        _data.name = LocalizableText.getLocalTextAt("alien10_upgrade7_name");
        _data.description = LocalizableText.getLocalTextAt("alien10_upgrade7_desc");
        _data.unique = false;
        _data.price = 250;
        _data.icon = "Sprites/Powerups/asset_up_shield";
        c.upgrades.Add(_data);
        CharData.Add(c);

        // Tron, index 12, price 6500, the highest listed price. It is the only character outside
        // the demo list and is written as locked on every init.
        c = new CharacterData(); //init tron
        c.index = 12;
        c.name = LocalizableText.getLocalTextAt("alien12_name"); //Tron
        c.animator_key = "Sprites/Aliens/Tron/Tron";
        c.sprite_key = "Sprites/Aliens/Tron/Idle";
        c.upgrade_key = "TRON_LEVEL";
        c.kills_key = "TRON_KILLS";
        c.textures_folder = ("Sprites/Aliens/Tron");
        c.description = LocalizableText.getLocalTextAt("alien12_desc");

        c.components = new List<string>();
        c.components.Add("TronShoot");

        c.upgrades = new List<UpgradeData>();
        c.price = 6500;

        _data = new UpgradeData();
        _data.index = 0;
        _data.name = LocalizableText.getLocalTextAt("alien12_upgrade1_name");
        _data.description = LocalizableText.getLocalTextAt("alien12_upgrade1_desc");
        _data.unique = true;
        _data.price = 500;
        _data.icon = "Sprites/Powerups/asset_interceptor";
        c.upgrades.Add(_data);
        
        _data = new UpgradeData();
        _data.index = 1;
        _data.name = LocalizableText.getLocalTextAt("alien12_upgrade2_name");
        _data.description = LocalizableText.getLocalTextAt("alien12_upgrade2_desc");
        _data.unique = true;
        _data.price = 750;
        _data.icon = "Sprites/Powerups/asset_up_bullet";
        c.upgrades.Add(_data);
        
        _data = new UpgradeData();
        _data.index = 2;
        _data.name = LocalizableText.getLocalTextAt("alien12_upgrade3_name");
        _data.description = LocalizableText.getLocalTextAt("alien12_upgrade3_desc");
        _data.unique = true;
        _data.price = 1000;
        _data.icon = "Sprites/Powerups/asset_pierce";
        c.upgrades.Add(_data);
        
        _data = new UpgradeData();
        _data.index = 3;
        _data.name = LocalizableText.getLocalTextAt("alien12_upgrade4_name");
        _data.description = LocalizableText.getLocalTextAt("alien12_upgrade4_desc");
        _data.unique = false;
        _data.price = 250;
        _data.icon = "Sprites/Powerups/asset_up_damage";
        c.upgrades.Add(_data);
        
        _data = new UpgradeData();
        _data.index = 4;
        _data.name = LocalizableText.getLocalTextAt("alien12_upgrade5_name");
        _data.description = LocalizableText.getLocalTextAt("alien12_upgrade5_desc");
        _data.unique = false;
        _data.price = 250;
        _data.icon = "Sprites/Powerups/asset_up_shield";
        c.upgrades.Add(_data);
        
        _data = new UpgradeData();
        _data.index = 5;
        _data.name = LocalizableText.getLocalTextAt("alien12_upgrade6_name");
        _data.description = LocalizableText.getLocalTextAt("alien12_upgrade6_desc");
        _data.unique = false;
        _data.price = 250;
        _data.icon = "Sprites/Powerups/asset_up_health";
        c.upgrades.Add(_data);
        
        _data = new UpgradeData();
        _data.index = 6;
        _data.name = LocalizableText.getLocalTextAt("alien12_upgrade7_name");
        _data.description = LocalizableText.getLocalTextAt("alien12_upgrade7_desc");
        _data.unique = false;
        _data.price = 250;
        _data.icon = "Sprites/Powerups/asset_up_range";
        c.upgrades.Add(_data);
        CharData.Add(c);

    }

    /// <summary>
    /// Converts the display name stored at this position with LocalizableText.getEnglishTextOf. The
    /// result is the prefix of every per-character key built in this class (upgrades, unlocks,
    /// tickets), so any change to that text changes which saved values are read. An index outside 0
    /// to 12 throws ArgumentOutOfRangeException.
    /// </summary>
    public string GetEnglishName(int index)
    {
        return LocalizableText.getEnglishTextOf(CharData[index].name);
    }

    /// <summary>
    /// Must run after initCharacterData. If CharData were empty, both lists would simply stay
    /// empty.
    /// </summary>
    void initUpgradeData()
    {
        UPGRADE_LEVEL = new List<string>();
        KILLS = new List<string>();
        for (int i = 0; i < CharData.Count; i++)
        {
            UPGRADE_LEVEL.Add(CharData[i].upgrade_key);
            KILLS.Add(CharData[i].kills_key);
        }
    }

    /// <summary>
    /// A fresh install reads 0 coins.
    /// </summary>
    public int GetCoins()
    {
        int price = DataMaskManager.GetDecryptedInt(COINS, 0);
		return price;
    }

    /// <summary>
    /// Negative amounts spend coins. The sum is clamped at 0, so with 100 coins a call of
    /// AddCoins(-300) stores 0, not -200.
    /// </summary>
    public void AddCoins(int i)
    {
        int coins = DataMaskManager.GetDecryptedInt(COINS, 0);
        DataMaskManager.SetEncryptedInt(COINS, Mathf.Max((coins + i), 0));
		// Flushes PlayerPrefs at once. Most other setters in this class do not call Save.
		PlayerPrefs.Save();
    }
    
    /// <summary>
    /// Writes 0 under the first six entries of UPGRADE_LEVEL, which are the keys of characters 0 to
    /// 5. The per-upgrade levels that GetUpgradeForUnit reads live under separate "_UP" keys and
    /// are not changed here.
    /// </summary>
    public void ResetUpgrades()
    {
        DataMaskManager.SetEncryptedInt(UPGRADE_LEVEL[0], 0);
        DataMaskManager.SetEncryptedInt(UPGRADE_LEVEL[1], 0);
        DataMaskManager.SetEncryptedInt(UPGRADE_LEVEL[2], 0);
        DataMaskManager.SetEncryptedInt(UPGRADE_LEVEL[3], 0);
        DataMaskManager.SetEncryptedInt(UPGRADE_LEVEL[4], 0);
        DataMaskManager.SetEncryptedInt(UPGRADE_LEVEL[5], 0);
    }

    /// <summary>
    /// Last score falls back to 0 and last level (below) to 1 when nothing is stored.
    /// </summary>
    public int GetLastScore()
    {
        return DataMaskManager.GetDecryptedInt(LAST_SCORE, 0);
    }

    public int GetLastLvl()
    {
        return DataMaskManager.GetDecryptedInt(LAST_LVL, 1);
    }

    /// <summary>
    /// Overwrites both values unconditionally, level first; nothing is compared against earlier
    /// runs.
    /// </summary>
    public void SetLastScore(int lastScore, int level)
    {
        DataMaskManager.SetEncryptedInt(LAST_LVL, level);
        DataMaskManager.SetEncryptedInt(LAST_SCORE, lastScore);
    }

    /// <summary>
    /// The best level falls back to 1 and the best score to 0, so any run reaching level 2 or
    /// scoring above 0 counts as a new record.
    /// </summary>
    public int GetHighLvlEndless()
    {
        return DataMaskManager.GetDecryptedInt(HIGH_LVL_ENDLESS, 1);
    }

    public int GetHighScoreEndless()
    {
        return DataMaskManager.GetDecryptedInt(HIGH_SCORE_ENDLESS, 0);
    }

    /// <summary>
    /// The check is strict and the pair is written together from the same run. With 1000 and level
    /// 5 stored, (1200, 3) stores 1200 and 3; (900, 6) stores 900 and 6; (1000, 5) writes nothing.
    /// </summary>
    public void SetHighScoreEndless(int lastScore, int level)
    {
        int highscore = GetHighScoreEndless();
        int highlvl = GetHighLvlEndless();
        if (lastScore > highscore || level > highlvl)
        {
            
            DataMaskManager.SetEncryptedInt(HIGH_LVL_ENDLESS, level);
            DataMaskManager.SetEncryptedInt(HIGH_SCORE_ENDLESS, lastScore);
        }
    }

    public int GetHighLvlBoss()
    {
        return DataMaskManager.GetDecryptedInt(HIGH_LVL_BOSS, 1);
    }

    public int GetHighScoreBoss()
    {
        return DataMaskManager.GetDecryptedInt(HIGH_SCORE_BOSS, 0);
    }

    /// <summary>
    /// Follows the same pair rule as SetHighScoreEndless, under the boss keys: either value
    /// strictly higher replaces both stored values.
    /// </summary>
    public void SetHighScoreBoss(int lastScore, int level)
    {
        int highscore = GetHighScoreBoss();
        int highlvl = GetHighLvlBoss();
        if (lastScore > highscore || level > highlvl)
        {

            DataMaskManager.SetEncryptedInt(HIGH_LVL_BOSS, level);
            DataMaskManager.SetEncryptedInt(HIGH_SCORE_BOSS, lastScore);
        }
    }

    /// <summary>
    /// True for any stored size above 0. The fallback of 2 means the pad counts as on when nothing
    /// is stored, while 0 or a negative size counts as off.
    /// </summary>
    public bool GetGamepad()
    {
        return DataMaskManager.GetDecryptedInt(GAMEPAD, 2) > 0;
    }
    /// <summary>
    /// Returns the stored integer as a float. SetGamepad only accepts integers, so the result never
    /// has a fractional part.
    /// </summary>
    public float GetGamepadSize()
    {
        return DataMaskManager.GetDecryptedInt(GAMEPAD, 2);
    }
    /// <summary>
    /// Stores the size as given, with no range check. Storing -1 would make FirstPlay report true
    /// again.
    /// </summary>
    public void SetGamepad(int padSize)
    {
        DataMaskManager.SetEncryptedInt(GAMEPAD, padSize);
    }

    /// <summary>
    /// The key is the English name, then "_UP", then the upgrade index; upgrade 3 of a character
    /// named N reads "N_UP3". Nothing stored reads as level 0.
    /// </summary>
    public int GetUpgradeForUnit(int unitIndex, int upgradeIndex)
    {
        return DataMaskManager.GetDecryptedInt(GetEnglishName(unitIndex) + "_UP" + upgradeIndex, 0);
    }

    /// <summary>
    /// Read, add one, write back. No cap is applied and no coins are taken here, so unique upgrades
    /// can only be limited by the caller.
    /// </summary>
    public void AddUpgradeForUnit(int unitIndex, int upgradeIndex)
    {
        int lvl = DataMaskManager.GetDecryptedInt(GetEnglishName(unitIndex) + "_UP" + upgradeIndex, 0);
        DataMaskManager.SetEncryptedInt(GetEnglishName(unitIndex) + "_UP" + upgradeIndex, lvl + 1);
    }
    /// <summary>
    /// Besides setting the upgrade level to 0, this sets the purchase counter back to 1, which
    /// returns GetAlienPrice to its base of 500.
    /// </summary>
    public void ResetUpgradeForUnit(int unitIndex, int upgradeIndex)
    {
        DataMaskManager.SetEncryptedInt(GetEnglishName(unitIndex) + "_UP" + upgradeIndex, 0);
        DataMaskManager.SetEncryptedInt(ALIENSBOUGHT, 1);
    }

    /// <summary>
    /// Loads the progress in an achievement based on its ID
    /// </summary>
    public int LoadAchievementProgress(string id)
    {
        // The id is used verbatim as the storage key. An id equal to another key in this class,
        // such as "AUDIO", would read and write that same stored value.
        return DataMaskManager.GetDecryptedInt(id, 0);
    }

    /// <summary>
    /// Overwrites with the given progress; no maximum or monotonic check is made.
    /// </summary>
    public void SaveAchievementProgress(string id, int progress)
    {
        DataMaskManager.SetEncryptedInt(id, progress);
    }

    /// <summary>
    /// Checks if the Unit is unlocked
    /// </summary>
    public bool GetUnitUnlocked(int index)
    {
		// The key is the English name followed by "_UNLOCKED", so it depends on GetEnglishName and
		// requires CharData to be built.
		var key = GetEnglishName(index) + "_UNLOCKED";
        // Only index 0 uses fallback 1, so the first character counts as unlocked before anything
        // is written; every other character counts as locked.
        int bit = (index == 0) ? 1 : 0; // First char unlocked;
        // Any stored value other than exactly 1 counts as locked.
        return DataMaskManager.GetDecryptedInt(key, bit) == 1;
    }

    /// <summary>
    /// Writes 1 or 0 under the same name-based key that GetUnitUnlocked reads.
    /// </summary>
    public void SetUnitUnlocked(int index, bool b)
    {
		var key = GetEnglishName(index) + "_UNLOCKED";
        DataMaskManager.SetEncryptedInt(key, b ? 1 : 0);
    }
    
    public void SetAudioOn(bool b)
    {
        DataMaskManager.SetEncryptedInt(AUDIO,b ? 1 : 0);
    }
    /// <summary>
    /// The fallback of 1 means audio is on for a fresh install.
    /// </summary>
    public bool GetAudioOn()
    {
        return DataMaskManager.GetDecryptedInt(AUDIO, 1) == 1;
    }

    /// <summary>
    /// The price depends only on the stored purchase count. A count of 1 skips the loop and returns
    /// 500. A count of 2 gives 1*500 + ceil(750/250)*250 = 1250. A count of 3 gives 2*500 +
    /// ceil(1875/250)*250 = 1000 + 8*250 = 3000. A count of 4 gives 1500 + 18*250 = 6000.
    /// </summary>
    public int GetAlienPrice()
    {
        int alienCount = DataMaskManager.GetDecryptedInt(ALIENSBOUGHT, 1);
        int price = 500;
        for (int i = 1; i < alienCount; i++)
        {
            // Each step adds i*500 to one and a half times the previous price, rounded up to the
            // next multiple of 250.
            price = i * 500 + Mathf.CeilToInt(Mathf.CeilToInt(price * 1.5f / 250f)) * 250; // 500 progression * 250 progression
        }
        // The result is capped at 50000 coins however many purchases were made.
        return Mathf.Min(price, 50000);
    }
    
    /// <summary>
    /// No balance check is done here. The price is computed before the counter moves, and AddCoins
    /// clamps at 0, so buying with too few coins still counts the purchase and leaves 0 coins.
    /// </summary>
    public void BuyAlienUnlock()
    {
        int price = -GetAlienPrice();
        AddCoins(price);
        int alienCount = DataMaskManager.GetDecryptedInt(ALIENSBOUGHT, 1);
        alienCount++;
        DataMaskManager.SetEncryptedInt(ALIENSBOUGHT, alienCount);
        PlayerPrefs.Save();
        // Runs after the save, so Camera.main must exist and carry a UISceneHandler or this line
        // throws with the purchase already stored. UpdateCoins receives the negative price.
        Camera.main.GetComponent<UISceneHandler>().UpdateCoins(price);
    }

    /// <summary>
    /// Returns the stored install date, creating it on first call so later calls return the same
    /// value.
    /// </summary>
    public DateTime GetInstallTime()
    {
        string time = DataMaskManager.GetDecryptedString(INSTALL_TIME, "null");
        // The string "null" is the missing-value marker here, not a C# null.
        if (time == "null")
        {
            // DateTime.Today is midnight of the current local date, so the stored install time has
            // a resolution of one day.
            time = DateTime.Today.Ticks.ToString();
            DataMaskManager.SetEncryptedString(INSTALL_TIME, time);
        }
        // Int64.Parse throws a FormatException if the stored string is not a whole number.
        long ticks = Int64.Parse(time);
        return new DateTime(ticks);
    }
    
    /// <summary>
    /// The rating getters and setters below store plain integers with fallback 0 and no checks.
    /// </summary>
    public int GetRatingPending()
    {
        return DataMaskManager.GetDecryptedInt(RATING_PENDING, 0);
    }

    public void SetRatingPending(int i)
    {
        DataMaskManager.SetEncryptedInt(RATING_PENDING, i);
    }

    public int GetRatingPlays()
    {
        return DataMaskManager.GetDecryptedInt(RATING_PLAYS, 0);
    }

    public void SetRatingPlays(int i)
    {
        DataMaskManager.SetEncryptedInt(RATING_PLAYS, i);
    }

    /// <summary>
    /// The boss rush flag is only read and written here, with no automatic unlock condition, unlike
    /// Endless.
    /// </summary>
    public void SetBossRushUnlocked(bool b)
    {
        DataMaskManager.SetEncryptedInt(BOSS_RUSH_UNLOCKED, b ? 1 : 0);
    }

    public bool GetBossRushUnlocked()
    {
        return DataMaskManager.GetDecryptedInt(BOSS_RUSH_UNLOCKED, 0) == 1;
    }

    /// <summary>
    /// The story purchase flag uses the same 1 and 0 encoding, with fallback 0 meaning not
    /// purchased.
    /// </summary>
    public void SetStoryPurchased(bool b)
    {
        DataMaskManager.SetEncryptedInt(FULL_STORY_PURCHASED, b ? 1 : 0);
    }
    public bool GetStoryPurchased()
    {
        return DataMaskManager.GetDecryptedInt(FULL_STORY_PURCHASED, 0) == 1;
    }

    public void SetEndlessUnlocked(bool b)
    {
        DataMaskManager.SetEncryptedInt(ENDLESS_UNLOCKED, b ? 1 : 0);
    }
    /// <summary>
    /// This getter can write. It persists the unlock as soon as the third level of the first sector
    /// has at least one star, so it needs SagaMapManager.Instance with at least one sector of three
    /// levels, or it throws. Once stored as 1, nothing here clears the flag.
    /// </summary>
    public bool GetEndlessUnlocked()
    {
        if (SagaMapManager.Instance.Sectors[0].levels[2].stars > 0) {
            SetEndlessUnlocked(true);
        }
        return DataMaskManager.GetDecryptedInt(ENDLESS_UNLOCKED, 0) == 1;
    }

    /// <summary>
    /// The one-time flags below use literal keys and fall back to false, so each reads as not yet
    /// seen until its setter stores true.
    /// </summary>
    public bool FirstUpgrade
    {
        get
        {
            return DataMaskManager.GetDecryptedInt("FirstUpgrade", 0) == 1;
        }
        set
        {
            DataMaskManager.SetEncryptedInt("FirstUpgrade", value ? 1 : 0);
        }
    }
    
    public bool FirstCharacter
    {
        get
        {
            return DataMaskManager.GetDecryptedInt("FirstCharacter", 0) == 1;
        }
        set
        {
            DataMaskManager.SetEncryptedInt("FirstCharacter", value ? 1 : 0);
        }
    }
    
    public bool FirstEndless
    {
        get
        {
            return DataMaskManager.GetDecryptedInt("FirstEndless", 0) == 1;
        }
        set
        {
            DataMaskManager.SetEncryptedInt("FirstEndless", value ? 1 : 0);
        }
    }
    
    /// <summary>
    /// When nothing is stored, the getter returns the literal fallback string given here.
    /// </summary>
    public string LastVersion
    {
        get
        {
            return DataMaskManager.GetDecryptedString("LastVersion", "1.0.0");
        }
        set
        {
            DataMaskManager.SetEncryptedString("LastVersion", value);
        }
    }

    /// <summary>
    /// Stores the given count as is, with no clamping at 0.
    /// </summary>
    public int TicketsContinue
    {
        get
        {
            return DataMaskManager.GetDecryptedInt("TicketsContinue", 0);
        }
        set
        {
            DataMaskManager.SetEncryptedInt("TicketsContinue", value);
        }
    }

    /// <summary>
    /// The key is the English name followed by "_TICKETS", with 0 read when nothing is stored.
    /// </summary>
    public int GetTicketsAlien(int index)
    {
        int tickets = DataMaskManager.GetDecryptedInt(GetEnglishName(index) + "_TICKETS", 0);
        return tickets;
    }
    
    /// <summary>
    /// Adds the value, which may be negative, with no lower bound, so the stored count can drop
    /// below 0.
    /// </summary>
    public void AddTicketsAlien(int index, int value)
    {
        int tickets = GetTicketsAlien(index);
        DataMaskManager.SetEncryptedInt(GetEnglishName(index) + "_TICKETS", tickets + value);
    }

    /// <summary>
    /// Falls back to 1, so haptic feedback is on for a fresh install.
    /// </summary>
    public bool HapticFeedback
    {
        get
        {
            return DataMaskManager.GetDecryptedInt("HapticFeedback", 1) == 1;
        }
        set
        {
            DataMaskManager.SetEncryptedInt("HapticFeedback", value ? 1 : 0);
        }
    }

    /// <summary>
    /// Falls back to 0, so touch pressure is off until set.
    /// </summary>
    public bool TouchPressure
    {
        get
        {
            return DataMaskManager.GetDecryptedInt("TouchPressure", 0) == 1;
        }
        set
        {
            DataMaskManager.SetEncryptedInt("TouchPressure", value ? 1 : 0);
        }
    }
    /// <summary>
    /// Passes -1 as the fallback. The result is true only when the GAMEPAD read yields -1, which
    /// happens when nothing was written there unless SetGamepad(-1) was called.
    /// </summary>
    public bool FirstPlay()
    {
        return DataMaskManager.GetDecryptedInt(GAMEPAD, -1) == -1;
    }
    /// <summary>
    /// Survival uses the same fallbacks as the other modes: level 1 and score 0.
    /// </summary>
    public int GetHighLvlSurvival()
    {
        return DataMaskManager.GetDecryptedInt(HIGH_LVL_SURVIVAL, 1);
    }

    public int GetHighScoreSurvival()
    {
        return DataMaskManager.GetDecryptedInt(HIGH_SCORE_SURVIVAL, 0);
    }

    /// <summary>
    /// Follows the endless pair rule: if either the score or the level is strictly higher, both
    /// values from this run replace the stored pair.
    /// </summary>
    public void SetHighScoreSurvival(int lastScore, int level)
    {
        int highscore = GetHighScoreSurvival();
        int highlvl = GetHighLvlSurvival();
        if (lastScore > highscore || level > highlvl)
        {
            DataMaskManager.SetEncryptedInt(HIGH_LVL_SURVIVAL, level);
            DataMaskManager.SetEncryptedInt(HIGH_SCORE_SURVIVAL, lastScore);
        }
    }

    public void SetSurvivalUnlocked(bool b)
    {
        DataMaskManager.SetEncryptedInt(SURVIVAL_UNLOCKED, b ? 1 : 0);
    }

    /// <summary>
    /// Unlike GetEndlessUnlocked, this only reads the stored flag and never sets it as a side
    /// effect.
    /// </summary>
    public bool GetSurvivalUnlocked()
    {
        return DataMaskManager.GetDecryptedInt(SURVIVAL_UNLOCKED, 0) == 1;
    }
}
