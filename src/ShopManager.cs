/*
 * Runs the store: it holds every price and reward amount, carries out purchases, and keeps the
 * table of character cosmetics. Awake fills the list of real-money prices and builds the cosmetic
 * table, keyed as character + "_" + cosmetic, from Inspector sprites and strings, so any reads of
 * those collections must come after Awake. In-game-currency purchases call Price.Spend and act
 * only when it returns true. Real-money purchases put the granting work inside the callback passed
 * to Price.SpendCash. Successful purchases update GameManager state, usually call
 * SettingsManager.SaveInventory, and send a Google Analytics event; other methods count affordable
 * items and manage the shop preview cameras.
 */
using I2.Loc;
using System;
using System.Collections.Generic;
using UnityEngine;

public class ShopManager : MonoBehaviour
{
    /// <summary>
    /// Set in Awake with no check for an existing instance, so if more than one ShopManager wakes,
    /// the last one to run Awake is the one every static caller uses.
    /// </summary>
    public static ShopManager instance;

    /// <summary>
    /// Each value maps to a regular and a discounted real-money Price in PurchaseSuperPower and
    /// GetPriceSuperpower, except UNLOCKWORLDS, which has only one Price and ignores the discount
    /// flag.
    /// </summary>
    public enum superPower {MIDAS, MEDALLION, PRACTICE, NOADS,  UNLOCKWORLDS };
    /// <summary>
    /// One enum is shared by all five characters; each character registers only some values. TOKYO
    /// is registered for every character but with a different resource string per character
    /// (T_NINJA, T_KIMONO, T_KUNGFU, T_CAT, T_FROG). DEFAULT is the first member, so it is also the
    /// zero value that uninitialized fields of this type hold.
    /// </summary>
    public enum cosmetic { 
        DEFAULT, 
        TOKYO, 
        SMOKING, ROCKER, DARK, 
        ASTRONAUT, 
        HIPPIE, FOOTBALL, CHICKEN, PRINCESS, 
        MONKEY, SAIYAN, ZOMBIE, DRAGON, 
        FLAT, CANDY, TRON, LOG, 
        KILL, STEAMPUNK, ROBOT}

    #region Editor
    /// <summary>
    /// Created lazily by InstantiateCamera and cleared by DeleteCamera; null means no shop camera
    /// currently exists.
    /// </summary>
    public CameraShop shopCamera;
    /// <summary>
    /// Created by InstantiateCameraChicken only while Facebook is not logged in, and cleared by
    /// DeleteCameraChicken.
    /// </summary>
    public GameObject shopCameraChicken;
    /// <summary>
    /// Parent for the chicken preview that Start builds; it must be assigned before Start runs
    /// whenever the player isn't logged in.
    /// </summary>
    public GameObject wrapperCharacterStore;
    /// <summary>
    /// Resources path that InstantiateCamera loads; the loaded asset must be a GameObject with a
    /// CameraShop component.
    /// </summary>
    public string shopCameraResource;
    /// <summary>
    /// Resources path that InstantiateCameraChicken loads and casts to GameObject.
    /// </summary>
    public string shopCameraChickenResource;

    //cosmetic Animators
    public RuntimeAnimatorController cosmeticAnimatorSmartShop;
    /// <summary>
    /// The M01 and M02 animators for these characters are Inspector slots; this class only hands
    /// out the *Shop animators, through GetShopAnimator and Start.
    /// </summary>
    public RuntimeAnimatorController cosmeticAnimatorSmartM01;
    public RuntimeAnimatorController cosmeticAnimatorSmartM02;
    public RuntimeAnimatorController cosmeticAnimatorPinkShop;
    public RuntimeAnimatorController cosmeticAnimatorPinkM01;
    public RuntimeAnimatorController cosmeticAnimatorPinkM02;
    public RuntimeAnimatorController cosmeticAnimatorLegsShop;
    public RuntimeAnimatorController cosmeticAnimatorLegsM01;
    public RuntimeAnimatorController cosmeticAnimatorLegsM02;

    /// <summary>
    /// The bicycle and dive-suit characters have only a shop animator slot here.
    /// </summary>
    public RuntimeAnimatorController cosmeticAnimatorBikeShop;

    public RuntimeAnimatorController cosmeticAnimatorSwimShop;

    /// <summary>
    /// Selected SMART cosmetic. SetInitCosmetics joins it with the character to build a
    /// tableCosmetics key, so it must be one of the values Awake registers for SMART: DEFAULT,
    /// SMOKING, ROCKER, DARK, ASTRONAUT or TOKYO.
    /// </summary>
    internal cosmetic currentCosmeticSmart;
    /// <summary>
    /// References to the entries Awake puts into tableCosmetics; a field and its table entry are
    /// the same object.
    /// </summary>
    internal Cosmetic smartDefault;
    internal Cosmetic smartSmoking;
    internal Cosmetic smartRocker;
    internal Cosmetic smartDark;
    internal Cosmetic smartAstronaut;
    /// <summary>
    /// Registered under cosmetic.TOKYO, not under its own enum value.
    /// </summary>
    internal Cosmetic smartNinja;

    /// <summary>
    /// Passed as the sixth Cosmetic constructor argument in Awake, next to the matching sprite;
    /// Inspector values must be in place before Awake reads them.
    /// </summary>
    public string cosmeticSmartDefault;
    public string cosmeticSmartAstronaut;
    public string cosmeticSmartDark;
    public string cosmeticSmartNinja;
    public string cosmeticSmartRocker;
    public string cosmeticSmartSmoking;

    /// <summary>
    /// Selected PIERNAS cosmetic; it must be one of DEFAULT, HIPPIE, FOOTBALL, CHICKEN, PRINCESS or
    /// TOKYO, or the lookup in SetInitCosmetics throws.
    /// </summary>
    internal cosmetic currentCosmeticLegs;
    internal Cosmetic legsDefault;
    internal Cosmetic legsHippie;
    internal Cosmetic legsFootball;
    internal Cosmetic legsChicken;
    internal Cosmetic legsPrincess;
    internal Cosmetic legsTokyo;

    public string cosmeticLegsDefault;
    public string cosmeticLegsHippie;
    public string cosmeticLegsFootball;
    public string cosmeticLegsChicken;
    public string cosmeticLegsPrincess;
    public string cosmeticLegsTokyo;

    /// <summary>
    /// Selected ROSA cosmetic; valid values are DEFAULT, MONKEY, SAIYAN, ZOMBIE, DRAGON and TOKYO.
    /// </summary>
    internal cosmetic currentCosmeticPink;
    internal Cosmetic pinkDefault;
    internal Cosmetic pinkMonkey;
    internal Cosmetic pinkSaiyan;
    internal Cosmetic pinkZombie;
    internal Cosmetic pinkDragon;
    internal Cosmetic pinkTokyo;

    public string cosmeticPinkDefault;
    public string cosmeticPinkMonkey;
    public string cosmeticPinkSaiyan;
    public string cosmeticPinkZombie;
    public string cosmeticPinkDragon;
    public string cosmeticPinkTokyo;

    /// <summary>
    /// Selected BICYCLE cosmetic; valid values are DEFAULT, FLAT, CANDY, TRON, LOG and TOKYO.
    /// </summary>
    internal cosmetic currentCosmeticBike;
    internal Cosmetic bikeDefault;
    internal Cosmetic bikeFlat;
    internal Cosmetic bikeCandy;
    internal Cosmetic bikeTron;
    internal Cosmetic bikeLog;
    internal Cosmetic bikeTokyo;

    public string cosmeticBikeDefault;
    public string cosmeticBikeFlat;
    public string cosmeticBikeCandy;
    public string cosmeticBikeTron;
    public string cosmeticBikeLog;
    public string cosmeticBikeTokyo;

    /// <summary>
    /// Selected DIVESUIT cosmetic; valid values are DEFAULT, SMOKING, KILL, STEAMPUNK, ROBOT and
    /// TOKYO.
    /// </summary>
    internal cosmetic currentCosmeticSwim;
    internal Cosmetic swimDefault;
    internal Cosmetic swimSmoking;
    internal Cosmetic swimKill;
    internal Cosmetic swimSteampunk;
    internal Cosmetic swimRobot;
    internal Cosmetic swimTokyo;

    public string cosmeticSwimDefault;
    public string cosmeticSwimSmoking;
    public string cosmeticSwimKill;
    public string cosmeticSwimSteampunk;
    public string cosmeticSwimRobot;
    public string cosmeticSwimTokyo;

    /// <summary>
    /// Passed as the fifth Cosmetic constructor argument in Awake, one sprite per registered
    /// cosmetic.
    /// </summary>
    public Sprite cosmeticSpriteSmartDefault;
    public Sprite cosmeticSpriteSmartAstronaut;
    public Sprite cosmeticSpriteSmartDark;
    public Sprite cosmeticSpriteSmartNinja;
    public Sprite cosmeticSpriteSmartRocker;
    public Sprite cosmeticSpriteSmartSmoking;

    public Sprite cosmeticSpriteLegsDefault;
    public Sprite cosmeticSpriteLegsHippie;
    public Sprite cosmeticSpriteLegsFootball;
    public Sprite cosmeticSpriteLegsChicken;
    public Sprite cosmeticSpriteLegsPrincess;
    public Sprite cosmeticSpriteLegsTokyo;

    public Sprite cosmeticSpritePinkDefault;
    public Sprite cosmeticSpritePinkMonkey;
    public Sprite cosmeticSpritePinkSaiyan;
    public Sprite cosmeticSpritePinkZombie;
    public Sprite cosmeticSpritePinkDragon;
    public Sprite cosmeticSpritePinkTokyo;

    public Sprite cosmeticSpriteBikeDefault;
    public Sprite cosmeticSpriteBikeFlat;
    public Sprite cosmeticSpriteBikeCandy;
    public Sprite cosmeticSpriteBikeTron;
    public Sprite cosmeticSpriteBikeLog;
    public Sprite cosmeticSpriteBikeTokyo;

    public Sprite cosmeticSpriteSwimDefault;
    public Sprite cosmeticSpriteSwimSmoking;
    public Sprite cosmeticSpriteSwimKill;
    public Sprite cosmeticSpriteSwimSteampunk;
    public Sprite cosmeticSpriteSwimRobot;
    public Sprite cosmeticSpriteSwimTokyo;

    #endregion

    #region Powerup pricing
    /// <summary>
    /// Each array is indexed by the current level, so entry i is the cost of going from level i to
    /// i+1. For example, magnet at level 2 costs magnetLevelPrice[2] = 3500 coins. Each array has
    /// five entries, covering levels 0 through 4.
    /// </summary>
    Price[] magnetLevelPrice = new Price[] { new Price(Price.Currency.coins, 150), new Price(Price.Currency.coins, 1500), new Price(Price.Currency.coins, 3500), new Price(Price.Currency.coins, 15000),  new Price(Price.Currency.coins, 32000) };
    Price[] boostLevelPrice = new Price[] { new Price(Price.Currency.coins, 200), new Price(Price.Currency.coins, 2000), new Price(Price.Currency.coins, 4000), new Price(Price.Currency.coins, 20000), new Price(Price.Currency.coins, 43000) };
    Price[] shieldLevelPrice = new Price[] { new Price(Price.Currency.coins, 200), new Price(Price.Currency.coins, 2000), new Price(Price.Currency.coins, 4000), new Price(Price.Currency.coins, 20000), new Price(Price.Currency.coins, 43000) };
    Price[] coinsx2LevelPrice = new Price[] { new Price(Price.Currency.coins, 200), new Price(Price.Currency.coins, 2000), new Price(Price.Currency.coins, 4000), new Price(Price.Currency.coins, 20000), new Price(Price.Currency.coins, 43000) };
    /// <summary>
    /// Coin-colour upgrades use their own, steeper price curve: 1500 coins for the first level up
    /// to 50000 for the fifth.
    /// </summary>
    Price[] coinColorLevelPrice = new Price[] { new Price(Price.Currency.coins, 1500), new Price(Price.Currency.coins, 6000), new Price(Price.Currency.coins, 12000), new Price(Price.Currency.coins, 30000), new Price(Price.Currency.coins, 50000) };
    #endregion

    #region singleUse pricing
    /// <summary>
    /// Coin prices for single-use items. These objects are returned directly by
    /// GetPriceSingleUseItem and used by PurchaseSingleUseItem and GetBuyableItemCountConsumable.
    /// </summary>
    private Price boostPrice = new Price(Price.Currency.coins, 1500);
    private Price superBoostPrice = new Price(Price.Currency.coins, 3500);
    private Price doubleCoinsPrice = new Price(Price.Currency.coins, 1500);
    private Price revivePrice = new Price(Price.Currency.coins, 5000);
    private Price bombPrice = new Price(Price.Currency.coins, 2000);

    #region powerup accessors
    /// <summary>
    /// The properties are plain wrappers. PurchaseSingleUseItem increments the backing fields
    /// directly, and the counts live only in memory until SettingsManager.SaveInventory runs.
    /// </summary>
    public int BoostCount {
        get { return boostCount; } set { boostCount = value; }
    }
    public int SuperBoostCount{
        get { return superBoostCount; } set { superBoostCount = value; }
    }
    public int DoubleCoinsCount {
        get { return doubleCoinsCount; } set { doubleCoinsCount = value; }
    }
    public int ReviveCount {
        get { return reviveCount; } set { reviveCount = value; }
    }
    public int BombCount {
        get { return bombCount; } set { bombCount = value; }
    }
    #endregion

    private int boostCount = 0;
    private int superBoostCount = 0;
    private int doubleCoinsCount = 0;
    private int reviveCount = 0;
    private int bombCount = 0;
    #endregion

    #region superPower pricing
    /// <summary>
    /// Real-money prices: the arguments are SKU, display text, numeric value, currency code and a
    /// flag that is false for superpowers and true for the coin and diamond packs. UpdateCashPrice
    /// can replace the text, value and currency code, matched by SKU, for prices that Awake lists
    /// in cashPrices.
    /// </summary>
    Price midasPrice = new Price("superpower_doublecoins", "$4.99", 4.99f, "USD", false);
    Price medallionPrice = new Price("superpower_revive", "$6.99", 6.99f, "USD", false);
    Price practicePrice = new Price("superpower_unlockpractice", "$3.99", 3.99f, "USD", false);
    Price noAdsPrice = new Price("superpower_removeads", "$2.99", 2.99f, "USD", false);
    /// <summary>
    /// Not added to cashPrices in Awake, so UpdateCashPrice never changes it; RestoreSuperPower
    /// still matches its SKU.
    /// </summary>
    Price unlockWorldsPrice = new Price("superpower_unlockworlds", "$1.99", 1.99f, "USD", false);

    /// <summary>
    /// Discount variants have their own SKUs, and RestoreSuperPower accepts either SKU for the same
    /// superpower.
    /// </summary>
    Price midasPriceDiscount = new Price("superpower_doublecoins_discount", "$3.99", 3.99f, "USD", false);
    Price medallionPriceDiscount = new Price("superpower_revive_discount", "$4.99", 4.99f, "USD", false);
    Price practicePriceDiscount = new Price("superpower_unlockpractice_discount", "$2.99", 2.99f, "USD", false);
    Price noAdsPriceDiscount = new Price("superpower_removeads_discount", "$1.99", 1.99f, "USD", false);

    #endregion

    #region world pricing
    /// <summary>
    /// Purchase prices that PurchaseWorld charges only while the world is not yet owned; after that
    /// it charges ambientActivatePrice instead.
    /// </summary>
    Price barcelonaPrice = new Price(Price.Currency.coins, 0);
    Price londonPrice = new Price(Price.Currency.coins, 30000);
    Price tokyoPrice = new Price(Price.Currency.coins, 45000);
    Price moscowPrice = new Price(Price.Currency.coins, 60000);
    #endregion

    #region diamond powerups
    /// <summary>
    /// Public so other code can read it, but hidden from the Inspector, so the value set here is
    /// used unless code changes it.
    /// </summary>
    [HideInInspector]
    public Price reviveDiamondsPrice = new Price(Price.Currency.diamonds, 1);
    #endregion

    #region world activate
    /// <summary>
    /// One shared object for every world. ChangeActivateAmbientFree sets its value to 0, which
    /// affects every later activation.
    /// </summary>
    Price ambientActivatePrice = new Price(Price.Currency.diamonds, 3);
    #endregion

    #region hook prices
    /// <summary>
    /// Charged by PurchaseHookCoin and returned by GetPriceHook.
    /// </summary>
    Price hookPrice = new Price(2500);
    #endregion

    #region mission prices
    /// <summary>
    /// Inputs to GetPriceMissionUnlock's formula: a base price plus 350 for every three missions
    /// completed.
    /// </summary>
    int unlockMissionPrice = 2000;
    int unlockMissionPriceMulitplier = 350;
    #endregion

    #region consumable pricing
    /// <summary>
    /// Each pack pairs a real-money Price with the amount granted. GetCoinsPricePerTier and
    /// GetCoinsAmountPerTier map tiers 1–5 onto these pairs.
    /// </summary>
    Price coinsTier1Price = new Price("coins_tier1", "$0.99", 0.99f, "USD", true);
    int coinsTier1Amount = 9000;

    Price coinsTier2Price = new Price("coins_tier2", "$4.99", 4.99f, "USD", true);
    int coinsTier2Amount = 40000;

    Price coinsTier3Price = new Price("coins_tier3", "$19.99", 19.99f, "USD", true);
    int coinsTier3Amount = 215000;

    Price coinsTier4Price = new Price("coins_tier4", "$49.99", 49.99f, "USD", true);
    int coinsTier4Amount = 650000;

    Price coinsTier5Price = new Price("coins_tier5", "$99.99", 99.99f, "USD", true);
    int coinsTier5Amount = 1500000;

    /// <summary>
    /// Diamond packs use the same tier scheme through GetDiamondsPricePerTier and
    /// GetDiamondsAmountPerTier.
    /// </summary>
    Price diamondsTier1Price = new Price("diamonds_tier1", "$2.99", 2.99f, "USD", true);
    int diamondsTier1Amount = 10;
    Price diamondsTier2Price = new Price("diamonds_tier2", "$4.99", 4.99f, "USD", true);
    int diamondsTier2Amount = 20;
    Price diamondsTier3Price = new Price("diamonds_tier3", "$19.99", 19.99f, "USD", true);
    int diamondsTier3Amount = 100;
    Price diamondsTier4Price = new Price("diamonds_tier4", "$49.99", 49.99f, "USD", true);
    int diamondsTier4Amount = 300;
    Price diamondsTier5Price = new Price("diamonds_tier5", "$99.99", 99.99f, "USD", true);
    int diamondsTier5Amount = 650;

    /// <summary>
    /// Reward amounts exposed only through the GetDiamondsAmountVideo, GetCoinsAmountFB and
    /// GetCoinsAmountTW getters.
    /// </summary>
    int diamondsVideoAmount = 2;

    int coinsFBAmount = 300; // to like
    int coinsTWAmount = 300; // to tweet


    #endregion



    //local vars
    private List<Price> cashPrices = new List<Price>();

    /// <summary>
    /// Keys are built by joining two enums as strings, e.g. "SMART_TOKYO". Awake uses
    /// Dictionary.Add, so a duplicate key would throw during Awake.
    /// </summary>
    internal Dictionary<string, Cosmetic> tableCosmetics = new Dictionary<string, Cosmetic>();
    /// <summary>
    /// Filled once in Awake with the ten lower-priced cosmetics; neither premium-priced nor DEFAULT
    /// entries are added.
    /// </summary>
    internal List<Cosmetic> cosmeticsNoPremiumNotOwned = new List<Cosmetic>();


    /// <summary>
    /// Set to true by PurchasePowerupLevel when the matching level goes up; nothing in this class
    /// sets them back to false.
    /// </summary>
    internal bool magnetImproved = false;
    internal bool boostImproved = false;
    internal bool tempShieldImproved = false;
    internal bool coinsx2PowerupImproved = false;

    /// <summary>
    /// Chicken-legs preview built in Start when the player isn't logged in to Facebook, and
    /// replayed by ResetChickenAnim.
    /// </summary>
    GameObject previewLegsChicken;

    /// <summary>
    /// The singleton is set first, so code that reaches ShopManager.instance during the rest of
    /// Awake sees this object.
    /// </summary>
    void Awake(){
        instance = this;

        //init cash prices list
        cashPrices.Add(midasPrice);
        // Eighteen prices go into the list: four superpowers, each in regular and discount form,
        // plus five coin packs and five diamond packs. Only these are updated by UpdateCashPrice.
        cashPrices.Add(midasPriceDiscount);
        cashPrices.Add(medallionPrice);
        cashPrices.Add(medallionPriceDiscount);
        cashPrices.Add(practicePrice);
        cashPrices.Add(practicePriceDiscount);
        cashPrices.Add(noAdsPrice);
        cashPrices.Add(noAdsPriceDiscount);
        cashPrices.Add(coinsTier1Price);
        cashPrices.Add(coinsTier2Price);
        cashPrices.Add(coinsTier3Price);
        cashPrices.Add(coinsTier4Price);
        cashPrices.Add(coinsTier5Price);
        cashPrices.Add(diamondsTier1Price);
        cashPrices.Add(diamondsTier2Price);
        cashPrices.Add(diamondsTier3Price);
        cashPrices.Add(diamondsTier4Price);
        cashPrices.Add(diamondsTier5Price);


        // Each cosmetic gets its character, enum value, text key, price, sprite and Inspector
        // string; the DEFAULT entries pass true as the last argument and the others pass false.
        // Each is then registered under "CHARACTER_COSMETIC".
        smartDefault = new Cosmetic(PlayerController.character.SMART, cosmetic.DEFAULT, "Cosmetic/T_DEFAULT", new Price(0), cosmeticSpriteSmartDefault, cosmeticSmartDefault, true);
        tableCosmetics.Add(PlayerController.character.SMART + "_" + cosmetic.DEFAULT, smartDefault);

        // Prices mix currencies: this one costs 7 diamonds, while the single-int Price constructor
        // used for most other cosmetics takes only an amount.
        smartSmoking = new Cosmetic(PlayerController.character.SMART, cosmetic.SMOKING, "Cosmetic/T_SMOKING", new Price(Price.Currency.diamonds, 7), cosmeticSpriteSmartSmoking, cosmeticSmartSmoking, false);
        tableCosmetics.Add(PlayerController.character.SMART + "_" + cosmetic.SMOKING, smartSmoking);

        smartRocker = new Cosmetic(PlayerController.character.SMART, cosmetic.ROCKER, "Cosmetic/T_ROCKER", new Price(5600), cosmeticSpriteSmartRocker, cosmeticSmartRocker, false);
        tableCosmetics.Add(PlayerController.character.SMART + "_" + cosmetic.ROCKER, smartRocker);

        smartDark = new Cosmetic(PlayerController.character.SMART, cosmetic.DARK, "Cosmetic/T_DARK", new Price(100000), cosmeticSpriteSmartDark, cosmeticSmartDark, false);
        tableCosmetics.Add(PlayerController.character.SMART + "_" + cosmetic.DARK, smartDark);

        smartAstronaut = new Cosmetic(PlayerController.character.SMART, cosmetic.ASTRONAUT, "Cosmetic/T_ASTRONAUT", new Price(30000), cosmeticSpriteSmartAstronaut, cosmeticSmartAstronaut, false);
        tableCosmetics.Add(PlayerController.character.SMART + "_" + cosmetic.ASTRONAUT, smartAstronaut);

        smartNinja = new Cosmetic(PlayerController.character.SMART, cosmetic.TOKYO, "Cosmetic/T_NINJA", new Price(35000), cosmeticSpriteSmartNinja, cosmeticSmartNinja, false);
        tableCosmetics.Add(PlayerController.character.SMART + "_" + cosmetic.TOKYO, smartNinja);


        legsDefault = new Cosmetic(PlayerController.character.PIERNAS, cosmetic.DEFAULT, "Cosmetic/T_DEFAULT", new Price(0), cosmeticSpriteLegsDefault, cosmeticLegsDefault, true);
        tableCosmetics.Add(PlayerController.character.PIERNAS + "_" + cosmetic.DEFAULT, legsDefault);

        legsHippie = new Cosmetic(PlayerController.character.PIERNAS, cosmetic.HIPPIE, "Cosmetic/T_HIPPIE", new Price(7000), cosmeticSpriteLegsHippie, cosmeticLegsHippie, false);
        tableCosmetics.Add(PlayerController.character.PIERNAS + "_" + cosmetic.HIPPIE, legsHippie);

        legsFootball = new Cosmetic(PlayerController.character.PIERNAS, cosmetic.FOOTBALL, "Cosmetic/T_FOOTBALL", new Price(5500), cosmeticSpriteLegsFootball, cosmeticLegsFootball, false);
        tableCosmetics.Add(PlayerController.character.PIERNAS + "_" + cosmetic.FOOTBALL, legsFootball);

        // The only cosmetic built with the eight-argument form, which ends in an extra true. It is
        // priced at 0 and is also the object Start instantiates as the chicken preview.
        legsChicken = new Cosmetic(PlayerController.character.PIERNAS, cosmetic.CHICKEN, "Cosmetic/T_CHICKEN", new Price(0), cosmeticSpriteLegsChicken, cosmeticLegsChicken, false, true);
        tableCosmetics.Add(PlayerController.character.PIERNAS + "_" + cosmetic.CHICKEN, legsChicken);

        legsPrincess = new Cosmetic(PlayerController.character.PIERNAS, cosmetic.PRINCESS, "Cosmetic/T_PRINCESS", new Price(100000), cosmeticSpriteLegsPrincess, cosmeticLegsPrincess, false);
        tableCosmetics.Add(PlayerController.character.PIERNAS + "_" + cosmetic.PRINCESS, legsPrincess);

        // The legs TOKYO cosmetic uses the T_KIMONO key and costs 16 diamonds.
        legsTokyo = new Cosmetic(PlayerController.character.PIERNAS, cosmetic.TOKYO, "Cosmetic/T_KIMONO", new Price(Price.Currency.diamonds, 16), cosmeticSpriteLegsTokyo, cosmeticLegsTokyo, false);
        tableCosmetics.Add(PlayerController.character.PIERNAS + "_" + cosmetic.TOKYO, legsTokyo);


        pinkDefault = new Cosmetic(PlayerController.character.ROSA, cosmetic.DEFAULT, "Cosmetic/T_DEFAULT", new Price(0), cosmeticSpritePinkDefault, cosmeticPinkDefault, true);
        tableCosmetics.Add(PlayerController.character.ROSA + "_" + cosmetic.DEFAULT, pinkDefault);

        pinkMonkey = new Cosmetic(PlayerController.character.ROSA, cosmetic.MONKEY, "Cosmetic/T_MONKEY", new Price(3000), cosmeticSpritePinkMonkey, cosmeticPinkMonkey, false);
        tableCosmetics.Add(PlayerController.character.ROSA + "_" + cosmetic.MONKEY, pinkMonkey);

        pinkSaiyan = new Cosmetic(PlayerController.character.ROSA, cosmetic.SAIYAN, "Cosmetic/T_SAIYAN", new Price(5000), cosmeticSpritePinkSaiyan, cosmeticPinkSaiyan, false);
        tableCosmetics.Add(PlayerController.character.ROSA + "_" + cosmetic.SAIYAN, pinkSaiyan);

        pinkZombie = new Cosmetic(PlayerController.character.ROSA, cosmetic.ZOMBIE, "Cosmetic/T_ZOMBIE", new Price(20000), cosmeticSpritePinkZombie, cosmeticPinkZombie, false);
        tableCosmetics.Add(PlayerController.character.ROSA + "_" + cosmetic.ZOMBIE, pinkZombie);

        pinkDragon = new Cosmetic(PlayerController.character.ROSA, cosmetic.DRAGON, "Cosmetic/T_DRAGON", new Price(Price.Currency.diamonds, 50), cosmeticSpritePinkDragon, cosmeticPinkDragon, false);
        tableCosmetics.Add(PlayerController.character.ROSA + "_" + cosmetic.DRAGON, pinkDragon);

        pinkTokyo = new Cosmetic(PlayerController.character.ROSA, cosmetic.TOKYO, "Cosmetic/T_KUNGFU", new Price(35000), cosmeticSpritePinkTokyo, cosmeticPinkTokyo, false);
        tableCosmetics.Add(PlayerController.character.ROSA + "_" + cosmetic.TOKYO, pinkTokyo);



        bikeDefault = new Cosmetic(PlayerController.character.BICYCLE, cosmetic.DEFAULT, "Cosmetic/T_DEFAULT", new Price(0), cosmeticSpriteBikeDefault, cosmeticBikeDefault, true);
        tableCosmetics.Add(PlayerController.character.BICYCLE + "_" + cosmetic.DEFAULT, bikeDefault);

        bikeFlat = new Cosmetic(PlayerController.character.BICYCLE, cosmetic.FLAT, "Cosmetic/T_FLAT", new Price(6000), cosmeticSpriteBikeFlat, cosmeticBikeFlat, false);
        tableCosmetics.Add(PlayerController.character.BICYCLE + "_" + cosmetic.FLAT, bikeFlat);

        bikeCandy = new Cosmetic(PlayerController.character.BICYCLE, cosmetic.CANDY, "Cosmetic/T_CANDY", new Price(12000), cosmeticSpriteBikeCandy, cosmeticBikeCandy, false);
        tableCosmetics.Add(PlayerController.character.BICYCLE + "_" + cosmetic.CANDY, bikeCandy);

        // The TRON cosmetic uses the T_NEON key, and swim KILL below uses T_KENDO, so the enum
        // name and the text key differ.
        bikeTron = new Cosmetic(PlayerController.character.BICYCLE, cosmetic.TRON, "Cosmetic/T_NEON", new Price(225000), cosmeticSpriteBikeTron, cosmeticBikeTron, false);
        tableCosmetics.Add(PlayerController.character.BICYCLE + "_" + cosmetic.TRON, bikeTron);

        bikeLog = new Cosmetic(PlayerController.character.BICYCLE, cosmetic.LOG, "Cosmetic/T_LOG", new Price(40000), cosmeticSpriteBikeLog, cosmeticBikeLog, false);
        tableCosmetics.Add(PlayerController.character.BICYCLE + "_" + cosmetic.LOG, bikeLog);

        bikeTokyo = new Cosmetic(PlayerController.character.BICYCLE, cosmetic.TOKYO, "Cosmetic/T_CAT", new Price(70000), cosmeticSpriteBikeTokyo, cosmeticBikeTokyo, false);
        tableCosmetics.Add(PlayerController.character.BICYCLE + "_" + cosmetic.TOKYO, bikeTokyo);


        swimDefault = new Cosmetic(PlayerController.character.DIVESUIT, cosmetic.DEFAULT, "Cosmetic/T_DEFAULT", new Price(0), cosmeticSpriteSwimDefault, cosmeticSwimDefault, true);
        tableCosmetics.Add(PlayerController.character.DIVESUIT + "_" + cosmetic.DEFAULT, swimDefault);

        swimSmoking = new Cosmetic(PlayerController.character.DIVESUIT, cosmetic.SMOKING, "Cosmetic/T_SMOKING", new Price(8000), cosmeticSpriteSwimSmoking, cosmeticSwimSmoking, false);
        tableCosmetics.Add(PlayerController.character.DIVESUIT + "_" + cosmetic.SMOKING, swimSmoking);

        swimKill = new Cosmetic(PlayerController.character.DIVESUIT, cosmetic.KILL, "Cosmetic/T_KENDO", new Price(11000), cosmeticSpriteSwimKill, cosmeticSwimKill, false);
        tableCosmetics.Add(PlayerController.character.DIVESUIT + "_" + cosmetic.KILL, swimKill);

        swimSteampunk = new Cosmetic(PlayerController.character.DIVESUIT, cosmetic.STEAMPUNK, "Cosmetic/T_STEAMPUNK", new Price(40000), cosmeticSpriteSwimSteampunk, cosmeticSwimSteampunk, false);
        tableCosmetics.Add(PlayerController.character.DIVESUIT + "_" + cosmetic.STEAMPUNK, swimSteampunk);

        swimRobot = new Cosmetic(PlayerController.character.DIVESUIT, cosmetic.ROBOT, "Cosmetic/T_ROBOT", new Price(225000), cosmeticSpriteSwimRobot, cosmeticSwimRobot, false);
        tableCosmetics.Add(PlayerController.character.DIVESUIT + "_" + cosmetic.ROBOT, swimRobot);

        swimTokyo = new Cosmetic(PlayerController.character.DIVESUIT, cosmetic.TOKYO, "Cosmetic/T_FROG", new Price(70000), cosmeticSpriteSwimTokyo, cosmeticSwimTokyo, false);
        tableCosmetics.Add(PlayerController.character.DIVESUIT + "_" + cosmetic.TOKYO, swimTokyo);


        // Collects the lower-priced cosmetics that aren't owned yet; HookPrize.CalculateSubType
        // drops those owned later (loaded or bought).
        if (!smartSmoking.owned) cosmeticsNoPremiumNotOwned.Add(smartSmoking);
        if (!smartRocker.owned) cosmeticsNoPremiumNotOwned.Add(smartRocker);
        if (!legsHippie.owned) cosmeticsNoPremiumNotOwned.Add(legsHippie);
        if (!legsFootball.owned) cosmeticsNoPremiumNotOwned.Add(legsFootball);
        if (!pinkMonkey.owned) cosmeticsNoPremiumNotOwned.Add(pinkMonkey);
        if (!pinkSaiyan.owned) cosmeticsNoPremiumNotOwned.Add(pinkSaiyan);
        if (!bikeFlat.owned) cosmeticsNoPremiumNotOwned.Add(bikeFlat);
        if (!bikeCandy.owned) cosmeticsNoPremiumNotOwned.Add(bikeCandy);
        if (!swimSmoking.owned) cosmeticsNoPremiumNotOwned.Add(swimSmoking);
        if (!swimKill.owned) cosmeticsNoPremiumNotOwned.Add(swimKill);
    }

    #region Shop get purchasables
    /// <summary>
    /// Uses two switches on the same type: the first picks the Price, and the second, which runs
    /// only if Spend returns true, adds one to the matching held count and logs analytics. The
    /// inventory is saved only on success, and a false return leaves all counts untouched.
    /// </summary>
    public bool PurchaseSingleUseItem(Powerup.singleUseType type){
        Price price = null;
        switch (type){
            case Powerup.singleUseType.BOOST:
                price = boostPrice;
                break;
            case Powerup.singleUseType.SUPERBOOST:
                price = superBoostPrice;
                break;
            case Powerup.singleUseType.DOUBLE_COINS:
                price = doubleCoinsPrice;
                break;
            case Powerup.singleUseType.REVIVE:
                price = revivePrice;
                break;
            case Powerup.singleUseType.BOMB:
                price = bombPrice;
                break;
        }

        if (price.Spend())
        {
            switch (type){
                case Powerup.singleUseType.BOOST:
                    boostCount++;
                    GoogleAnalytics.Client.SendEventHit("Store", "Purchase", "HeadStart", -1);
                    break; 
                case Powerup.singleUseType.SUPERBOOST:
                    superBoostCount++;
                    GoogleAnalytics.Client.SendEventHit("Store", "Purchase", "SuperHeadStart", -1);
                    break;
                case Powerup.singleUseType.DOUBLE_COINS:
                    doubleCoinsCount++;
                    GoogleAnalytics.Client.SendEventHit("Store", "Purchase", "DoubleCoins", -1);
                    break;
                case Powerup.singleUseType.REVIVE:
                    reviveCount++;
                    GoogleAnalytics.Client.SendEventHit("Store", "Purchase", "HeartRevive", -1);
                    break;
                case Powerup.singleUseType.BOMB:
                    bombCount++;
                    GoogleAnalytics.Client.SendEventHit("Store", "Purchase", "Bomb", -1);
                    break;
            }

            SettingsManager.SaveInventory("Shop Manager, PurchaseSingleUseItem");

            return true;
        }
        return false;
    }
    /// <summary>
    /// Nothing is granted here directly: the coin grant and CoinBuyHandler run only when SpendCash
    /// invokes the lambda. The tier is captured, so the amount is looked up through
    /// ShopManager.instance at that time. For tier 3, that is 215000 coins added through
    /// AddCoinsStore.
    /// </summary>
    public void PurchaseCoins(int tier, System.Action CoinBuyHandler)
    {
        Price price = GetCoinsPricePerTier(tier);

        price.SpendCash(() =>{
            GameManager.SharedInstance().AddCoinsStore(instance.GetCoinsAmountPerTier(tier));
            CoinBuyHandler();
        });
    }
    /// <summary>
    /// Same flow as PurchaseCoins but with diamond tiers; for example, tier 5 grants 650 diamonds
    /// through AddDiamondsStore once SpendCash calls back.
    /// </summary>
    public void PurchaseDiamonds(int tier, System.Action DiamondBuyHandler)
    {
        Price price = GetDiamondsPricePerTier(tier);

        price.SpendCash(() => {
            GameManager.SharedInstance().AddDiamondsStore(instance.GetDiamondsAmountPerTier(tier));
            DiamondBuyHandler();
        });
    }
    /// <summary>
    /// The discount flag switches between the regular and discounted SKU, except for UNLOCKWORLDS.
    /// The superpower flag is set on GameManager, the inventory is saved and SuperpowerBuyHandler
    /// is called, in that order, all inside the SpendCash callback.
    /// </summary>
    public void PurchaseSuperPower(superPower sPower, bool discount, System.Action SuperpowerBuyHandler)
    {
        Price price = null;
        switch (sPower)
        {
            case superPower.MIDAS:
                price = discount ? midasPriceDiscount : midasPrice;
                break;
            case superPower.MEDALLION:
                price = discount ? medallionPriceDiscount : medallionPrice;
                break;
            case superPower.PRACTICE:
                price = discount ? practicePriceDiscount : practicePrice;
                break;
            case superPower.NOADS:
                price = discount ? noAdsPriceDiscount : noAdsPrice;
                break;
            case superPower.UNLOCKWORLDS:
                price = unlockWorldsPrice;
                break;
        }

        price.SpendCash(() => {
            switch (sPower)
            {
                case superPower.MIDAS:
                    GameManager.SharedInstance().HasMidas = true;
                    break;
                case superPower.MEDALLION:
                    GameManager.SharedInstance().HasMedallion = true;
                    break;
                case superPower.PRACTICE:
                    GameManager.SharedInstance().HasPractice = true;
                    break;
                case superPower.NOADS:
                    GameManager.SharedInstance().HasNoAds = true;
                    break;
                case superPower.UNLOCKWORLDS:
                    GameManager.SharedInstance().HasUnlockWorlds = true;
                    break;
            }

            SettingsManager.SaveInventory("Shop Manager, PurchaseSuperPower");

            SuperpowerBuyHandler();
        });
    }
    /// <summary>
    /// Each SKU is checked against both the regular and the discount Price, so a restored
    /// discounted purchase grants the same flag. The checks are independent ifs, and SaveInventory
    /// runs even when the SKU matches none of them.
    /// </summary>
    public void RestoreSuperPower(string sku)
    {
        if (sku == midasPrice.sku || sku == midasPriceDiscount.sku)
        {
            GameManager.SharedInstance().HasMidas = true;
        }
        if (sku == medallionPrice.sku || sku == medallionPriceDiscount.sku)
        {
            GameManager.SharedInstance().HasMedallion = true;
        }
        if (sku == practicePrice.sku || sku == practicePriceDiscount.sku)
        {
            GameManager.SharedInstance().HasPractice = true;
        }
        if (sku == noAdsPrice.sku || sku == noAdsPriceDiscount.sku)
        {
            GameManager.SharedInstance().HasNoAds = true;
        }
        if (sku == unlockWorldsPrice.sku)
        {
            GameManager.SharedInstance().HasUnlockWorlds = true;
        }
        SettingsManager.SaveInventory("Shop Manager, RestoreSuperPower");
    }
    #endregion

    #region In game Purchased managers
    /// <summary>
    /// Each branch first checks that the next level stays within maxPowerupLevel. Because of
    /// &amp;&amp; short-circuiting, the price is neither looked up nor spent once the powerup is at
    /// the cap. On success, the level goes up, the spawn value resets to 1, the inventory is saved,
    /// analytics logs the new level and the tracks re-place powerups.
    /// </summary>
    public bool PurchasePowerupLevel(Powerup.powerupType type)
    {
        switch (type) {
            case Powerup.powerupType.MAGNET:
                // Example: MagnetLevel 4 with maxPowerupLevel 5 passes because 5 <= 5, and it
                // spends magnetLevelPrice[4], which is 32000 coins.
                if (GameManager.SharedInstance().MagnetLevel + 1 <= GameManager.SharedInstance().maxPowerupLevel && GetPricePowerup(type).Spend())
                {
                    GameManager.SharedInstance().MagnetLevel++;
                    magnetImproved = true;
                    GameManager.SharedInstance().curMagnetSpawnProc = 1;

                    SettingsManager.SaveInventory("ShopManager. Purchase Ability Level ( " + type + " )");
                    GoogleAnalytics.Client.SendEventHit("Store", "Purchase", "MagnetLevel " + GameManager.SharedInstance().MagnetLevel, -1);
                    GameManager.SharedInstance().levelManager.IterateTracksToPlacePowerups();
                    
                    return true;
                }
                break;
            // All three boost variants share BoostLevel and boostLevelPrice, so buying through any
            // one of them upgrades them all.
            case Powerup.powerupType.BOOSTMG2:
            case Powerup.powerupType.BOOSTMG4:
            case Powerup.powerupType.BOOSTMG1:
                if (GameManager.SharedInstance().BoostLevel + 1 <= GameManager.SharedInstance().maxPowerupLevel && GetPricePowerup(type).Spend())
                {
                    GameManager.SharedInstance().BoostLevel++;
                    boostImproved = true;
                    GameManager.SharedInstance().curBoostSpawnProc = 1;

                    SettingsManager.SaveInventory("ShopManager. Purchase Ability Level ( " + type + " )");
                    GoogleAnalytics.Client.SendEventHit("Store", "Purchase", "BoostLevel " + GameManager.SharedInstance().BoostLevel, -1);
                    GameManager.SharedInstance().levelManager.IterateTracksToPlacePowerups();

                    return true;
                }
                break;
            case Powerup.powerupType.SHIELD:
                if (GameManager.SharedInstance().ShieldLevel + 1 <= GameManager.SharedInstance().maxPowerupLevel && GetPricePowerup(type).Spend())
                {
                    GameManager.SharedInstance().ShieldLevel++;
                    tempShieldImproved = true;
                    GameManager.SharedInstance().curTempShieldSpawnProc = 1;

                    SettingsManager.SaveInventory("ShopManager. Purchase Ability Level ( " + type + " )");
                    GoogleAnalytics.Client.SendEventHit("Store", "Purchase", "ShieldLevel " + GameManager.SharedInstance().ShieldLevel, -1);
                    GameManager.SharedInstance().levelManager.IterateTracksToPlacePowerups();

                    return true;
                }
                break;
            case Powerup.powerupType.COINSX2:
                if (GameManager.SharedInstance().Coinsx2Level + 1 <= GameManager.SharedInstance().maxPowerupLevel && GetPricePowerup(type).Spend())
                {
                    GameManager.SharedInstance().Coinsx2Level++;
                    coinsx2PowerupImproved = true;
                    GameManager.SharedInstance().curCoinsx2PowerupSpawnProc = 1;

                    SettingsManager.SaveInventory("ShopManager. Purchase Ability Level ( " + type + " )");
                    GoogleAnalytics.Client.SendEventHit("Store", "Purchase", "Coins2XLevel " + GameManager.SharedInstance().Coinsx2Level, -1);
                    GameManager.SharedInstance().levelManager.IterateTracksToPlacePowerups();

                    return true;
                }
                break;

            // Coin colour has no improved flag and no spawn value. It recalculates coin colour
            // distances instead of re-placing powerups.
            case Powerup.powerupType.COIN_COLOR:
                if (GameManager.SharedInstance().CoinColorLevel + 1 <= GameManager.SharedInstance().maxPowerupLevel && GetPricePowerup(type).Spend())
                {
                    GameManager.SharedInstance().CoinColorLevel++;
                    GameManager.SharedInstance().SetCoinColorDistances();

                    SettingsManager.SaveInventory("ShopManager. Purchase Ability Level ( " + type + " )");
                    GoogleAnalytics.Client.SendEventHit("Store", "Purchase", "CoinColorLevel " + GameManager.SharedInstance().CoinColorLevel, -1);

                    return true;
                }
                break;
        }

        // Reached when the level is already at the cap, when Spend fails, or when the type matches
        // no case.
        return false;
    }
    /// <summary>
    /// Starts from the world's purchase price, then switches to the diamond activation price if the
    /// world is already owned. On success, it sets the ownership flag (which has no effect for an
    /// owned world), logs analytics, switches AmbientManager to that world and saves the inventory.
    /// </summary>
    public bool PurchaseWorld(AmbientManager.world world)
    {
        Price price = GetPriceWorld(world);

        if (world == AmbientManager.world.Barcelona && GameManager.SharedInstance().HasBarcelona)
            price = GetPriceWorldActivation(world);
        if (world == AmbientManager.world.London && GameManager.SharedInstance().HasLondon)
            price = GetPriceWorldActivation(world);
        if (world == AmbientManager.world.Tokyo && GameManager.SharedInstance().HasTokyo)
            price = GetPriceWorldActivation(world);
        if (world == AmbientManager.world.Moscow && GameManager.SharedInstance().HasMoscow)
            price = GetPriceWorldActivation(world);

        if (price.Spend())
        {
            switch (world)
            {
                case AmbientManager.world.Barcelona:
                    GameManager.SharedInstance().HasBarcelona = true;
                    GoogleAnalytics.Client.SendEventHit("Store", "Purchase", "Barcelona", -1);
                    AmbientManager.Instance.ChangeWorld(AmbientManager.world.Barcelona);
                    break;
                case AmbientManager.world.London:
                    GameManager.SharedInstance().HasLondon = true;
                    GoogleAnalytics.Client.SendEventHit("Store", "Purchase", "London", -1);
                    AmbientManager.Instance.ChangeWorld(AmbientManager.world.London);
                    break;
                case AmbientManager.world.Tokyo:
                    GameManager.SharedInstance().HasTokyo = true;
                    GoogleAnalytics.Client.SendEventHit("Store", "Purchase", "Tokyo", -1);
                    AmbientManager.Instance.ChangeWorld(AmbientManager.world.Tokyo);
                    break;
                case AmbientManager.world.Moscow:
                    GameManager.SharedInstance().HasMoscow = true;
                    GoogleAnalytics.Client.SendEventHit("Store", "Purchase", "Moscow", -1);
                    AmbientManager.Instance.ChangeWorld(AmbientManager.world.Moscow);
                    break;
            }

            SettingsManager.SaveInventory("Shop Manager, PurchaseWorld");

            return true;
        }

        return false;
    }

    //hook
    public bool PurchaseHookCoin()
    {
        if (hookPrice.Spend())
        {
            GoogleAnalytics.Client.SendEventHit("Store", "Purchase", "HookCoin", -1);
            return true;
        }
        return false;
    }

    //mission
    public bool PurchaseMission(int idMission)
    {
        if (GetPriceMissionUnlock().Spend())
        {
            GoogleAnalytics.Client.SendEventHit("Store", "Purchase", "UnlockMission:" + idMission, -1);
            return true;
        }
        return false;
    }

    #endregion

    #region ShopUI get Price
    /// <summary>
    /// Returns the shared field objects themselves, so anything that changes a returned Price also
    /// changes what PurchaseSingleUseItem charges. Unknown types return null.
    /// </summary>
    public Price GetPriceSingleUseItem(Powerup.singleUseType singleUseType)
    {
        switch (singleUseType)
        {
            case (Powerup.singleUseType.BOOST):
                return boostPrice;
            case (Powerup.singleUseType.SUPERBOOST):
                return superBoostPrice;
            case (Powerup.singleUseType.DOUBLE_COINS):
                return doubleCoinsPrice;
            case (Powerup.singleUseType.REVIVE):
                return revivePrice;
            case (Powerup.singleUseType.BOMB):
                return bombPrice;
            default:
                return null;
        }
    }
    /// <summary>
    /// Unlike PurchaseSuperPower, the discount parameter here is named offer, but it selects
    /// between the same regular and discounted objects.
    /// </summary>
    public Price GetPriceSuperpower(superPower superpowerType, bool offer = false)
    {
        switch (superpowerType)
        {
            case (superPower.MIDAS):
                return offer ? midasPriceDiscount : midasPrice;
            case (superPower.MEDALLION):
                return offer ? medallionPriceDiscount : medallionPrice;
            case (superPower.PRACTICE):
                return offer ? practicePriceDiscount : practicePrice;
            case (superPower.NOADS):
                return offer ? noAdsPriceDiscount : noAdsPrice;
            case (superPower.UNLOCKWORLDS):
                return unlockWorldsPrice;
            default:
                return null;
        }
    }
    /// <summary>
    /// Returns the price of the next level, indexed by the current level in GameManager. Callers
    /// that may be at the cap should check the level first, as PurchasePowerupLevel and
    /// GetBuyableItemCountPowerups do.
    /// </summary>
    public Price GetPricePowerup(Powerup.powerupType powerupType)
    {
        switch (powerupType)
        {
            case (Powerup.powerupType.MAGNET):
                return magnetLevelPrice[GameManager.SharedInstance().MagnetLevel];
            case (Powerup.powerupType.BOOSTMG2):
            case (Powerup.powerupType.BOOSTMG4):
            case (Powerup.powerupType.BOOSTMG1):
                return boostLevelPrice[GameManager.SharedInstance().BoostLevel];
            case (Powerup.powerupType.SHIELD):
                return shieldLevelPrice[GameManager.SharedInstance().ShieldLevel];
            case (Powerup.powerupType.COINSX2):
                return coinsx2LevelPrice[GameManager.SharedInstance().Coinsx2Level];
            case (Powerup.powerupType.COIN_COLOR):
                return coinColorLevelPrice[GameManager.SharedInstance().CoinColorLevel];
            default:
                return null;
        }
    }
    /// <summary>
    /// Passes the current level to a per-powerup helper that maps levels 0–5 to localized text.
    /// Unknown types, or levels outside 0–5, give an empty string.
    /// </summary>
    public string GetDescriptionPowerup(Powerup.powerupType powerupType)
    {
        switch (powerupType)
        {
            case (Powerup.powerupType.MAGNET):
                return getMagnetDescription(GameManager.SharedInstance().MagnetLevel);
            case (Powerup.powerupType.BOOSTMG2):
            case (Powerup.powerupType.BOOSTMG4):
            case (Powerup.powerupType.BOOSTMG1):
                return getBoostDescription(GameManager.SharedInstance().BoostLevel);
            case (Powerup.powerupType.SHIELD):
                return getShieldDescription(GameManager.SharedInstance().ShieldLevel);
            case (Powerup.powerupType.COINSX2):
                return getCoinX2Description(GameManager.SharedInstance().Coinsx2Level);
            case (Powerup.powerupType.COIN_COLOR):
                return getCoinColorDescription(GameManager.SharedInstance().CoinColorLevel);
            default:
                return string.Empty;
        }
    }

    /// <summary>
    /// Returns the full purchase price whether or not the world is already owned; PurchaseWorld
    /// makes the owned-versus-unowned choice itself.
    /// </summary>
    public Price GetPriceWorld(AmbientManager.world world)
    {
        switch (world)
        {
            case (AmbientManager.world.Barcelona):
                return barcelonaPrice;
            case (AmbientManager.world.London):
                return londonPrice;
            case (AmbientManager.world.Tokyo):
                return tokyoPrice;
            case (AmbientManager.world.Moscow):
                return moscowPrice;
            default:
                return null;
        }
    }

    /// <summary>
    /// The world argument is ignored; every world shares the single ambientActivatePrice object.
    /// </summary>
    public Price GetPriceWorldActivation(AmbientManager.world world)
    {
        return ambientActivatePrice;
    }
    public Price GetPriceHook()
    {
        return hookPrice;
    }
    /// <summary>
    /// A new Price is built on each call with integer division. For example, 7 missions completed
    /// gives 7 / 3 = 2, so the price is 2000 + 350 × 2 = 2700; 0–2 missions cost 2000.
    /// </summary>
    public Price GetPriceMissionUnlock()
    {
        return new Price(unlockMissionPrice + (unlockMissionPriceMulitplier * (GameManager.SharedInstance().collectableManager.MissionsCompletedEver / 3)));
    }

    #endregion

    #region Shop get purchasable count

    /// <summary>
    /// Adds up consumables, powerup levels plus worlds, and cosmetics. Superpowers are counted
    /// separately by GetBuyableItemCountSuperpowers and are not included here.
    /// </summary>
    public int GetBuyableItemCount(){
        int total = 0;
        total += GetBuyableItemCountConsumable();
        total += GetBuyableItemCountPowerups();
        total += GetBuyableItemCountCosmetics();

        return total;
    }

    /// <summary>
    /// Each check tests the level against the cap before indexing the price array. The four worlds
    /// are counted here too, but only while unowned; with a 0-coin price, Barcelona counts whenever
    /// it is unowned and TotalCoins is at least 0.
    /// </summary>
    public int GetBuyableItemCountPowerups()
    {
        int count = 0;
        if (GameManager.SharedInstance().MagnetLevel < GameManager.SharedInstance().maxPowerupLevel && CanBuy(magnetLevelPrice[GameManager.SharedInstance().MagnetLevel]))
        {
            count++;
        }
        if (GameManager.SharedInstance().BoostLevel < GameManager.SharedInstance().maxPowerupLevel && CanBuy(boostLevelPrice[GameManager.SharedInstance().BoostLevel]))
        {
            count++;
        }
        if (GameManager.SharedInstance().ShieldLevel < GameManager.SharedInstance().maxPowerupLevel && CanBuy(shieldLevelPrice[GameManager.SharedInstance().ShieldLevel]))
        {
            count++;
        }
        if (GameManager.SharedInstance().Coinsx2Level < GameManager.SharedInstance().maxPowerupLevel && CanBuy(coinsx2LevelPrice[GameManager.SharedInstance().Coinsx2Level]))
        {
            count++;
        }
        if (GameManager.SharedInstance().CoinColorLevel < GameManager.SharedInstance().maxPowerupLevel && CanBuy(coinColorLevelPrice[GameManager.SharedInstance().CoinColorLevel]))
        {
            count++;
        }
        if (!GameManager.SharedInstance().HasBarcelona && CanBuy(barcelonaPrice))
        {
            count++;
        }
        if (!GameManager.SharedInstance().HasLondon && CanBuy(londonPrice))
        {
            count++;
        }
        if (!GameManager.SharedInstance().HasTokyo && CanBuy(tokyoPrice))
        {
            count++;
        }
        if (!GameManager.SharedInstance().HasMoscow && CanBuy(moscowPrice))
        {
            count++;
        }
        return count;
    }
    /// <summary>
    /// An item counts only when the player holds none of it and can afford one. The first check
    /// reads through the BoostCount property, and the others read the fields directly, which gives
    /// the same values.
    /// </summary>
    public int GetBuyableItemCountConsumable(){
        int count = 0;
        if (BoostCount == 0 && CanBuy(boostPrice))
        {
            count++;
        }
        if (superBoostCount == 0 && CanBuy(superBoostPrice))
        {
            count++;
        }
        if (doubleCoinsCount == 0 && CanBuy(doubleCoinsPrice))
        {
            count++;
        }
        if (reviveCount == 0 && CanBuy(revivePrice))
        {
            count++;
        }
        if (bombCount == 0 && CanBuy(bombPrice))
        {
            count++;
        }
        return count;
    }
    /// <summary>
    /// Reads the table through ShopManager.instance rather than this object. It counts every
    /// affordable entry that is neither owned nor marked giftFb, across all characters.
    /// </summary>
    public int GetBuyableItemCountCosmetics(){
        int count = 0;
        foreach (string key in ShopManager.instance.tableCosmetics.Keys)
        {
            if (CanBuy(instance.tableCosmetics[key].price) && !instance.tableCosmetics[key].owned && !instance.tableCosmetics[key].giftFb)
            {
                count++;
            }
        }
        return count;

    }
    /// <summary>
    /// Counts unowned superpowers without any affordability check; CanBuy only handles coin and
    /// diamond prices, and these are real-money prices.
    /// </summary>
    public int GetBuyableItemCountSuperpowers()
    {
        int count = 0;
        if (!GameManager.SharedInstance().HasNoAds)
        {
            count++;
        }
        if (!GameManager.SharedInstance().HasMidas)
        {
            count++;
        }
        if (!GameManager.SharedInstance().HasMedallion)
        {
            count++;
        }
        if (!GameManager.SharedInstance().HasPractice)
        {
            count++;
        }
        if (!GameManager.SharedInstance().HasUnlockWorlds)
        {
            count++;
        }
        return count;

    }
    #endregion

    #region Coins and Diamonds
    /// <summary>
    /// Tiers 1–5 map to the pack fields; any other tier gives 0.
    /// </summary>
    public int GetCoinsAmountPerTier(int tier)
    {
        switch (tier)
        {
            case (1):
                return coinsTier1Amount;
            case (2):
                return coinsTier2Amount;
            case (3):
                return coinsTier3Amount;
            case (4):
                return coinsTier4Amount;
            case (5):
                return coinsTier5Amount;
            default:
                return 0;
        }
    }
    /// <summary>
    /// Tiers outside 1–5 return null.
    /// </summary>
    public Price GetCoinsPricePerTier(int tier)
    {
        switch (tier)
        {
            case (1):
                return coinsTier1Price;
            case (2):
                return coinsTier2Price;
            case (3):
                return coinsTier3Price;
            case (4):
                return coinsTier4Price;
            case (5):
                return coinsTier5Price;
            default:
                return null;
        }
    }
    public int GetDiamondsAmountPerTier(int tier)
    {
        switch (tier)
        {
            case (1):
                return diamondsTier1Amount;
            case (2):
                return diamondsTier2Amount;
            case (3):
                return diamondsTier3Amount;
            case (4):
                return diamondsTier4Amount;
            case (5):
                return diamondsTier5Amount;
            default:
                return 0;
        }
    }
    public Price GetDiamondsPricePerTier(int tier)
    {
        switch (tier)
        {
            case (1):
                return diamondsTier1Price;
            case (2):
                return diamondsTier2Price;
            case (3):
                return diamondsTier3Price;
            case (4):
                return diamondsTier4Price;
            case (5):
                return diamondsTier5Price;
            default:
                return null;
        }
    }
    public int GetDiamondsAmountVideo()
    {
        return diamondsVideoAmount;
    }
    public int GetCoinsAmountFB()
    {
        return coinsFBAmount;
    }
    public int GetCoinsAmountTW()
    {
        return coinsTWAmount;
    }
    #endregion
    /// <summary>
    /// Loops over the whole list without stopping at the first match, so every entry with that SKU
    /// is updated. An unknown SKU changes nothing.
    /// </summary>
    public void UpdateCashPrice(string sku, string price, float priceValue, string currencyCode)
    {
        for (int i = 0; i < cashPrices.Count; i++)
        {
            if (cashPrices[i].sku.Equals(sku))
            {
                cashPrices[i].SetNewPrice(price, priceValue, currencyCode);
            }
        }
    }

    /// <summary>
    /// Applies the selected cosmetics to the players of three minigames, matching each player by
    /// character. Each lookup uses the dictionary indexer, so a current cosmetic that isn't
    /// registered for that character throws KeyNotFoundException. The DEFAULT value of the fields
    /// is always registered.
    /// </summary>
    public void SetInitCosmetics()
    {
        List<PlayerController> playersM01 = GameManager.SharedInstance().minigame01Manager.players;
        List<PlayerController> playersM02 = GameManager.SharedInstance().minigame02Manager.players;
        List<PlayerController> playersM04 = GameManager.SharedInstance().minigame04Manager.players;

        for (int i = 0; i < playersM01.Count; i++)
        {
            if (playersM01[i].currentCharacter == PlayerController.character.PIERNAS)
            {
                playersM01[i].ChangeCosmetic(tableCosmetics[PlayerController.character.PIERNAS + "_" + currentCosmeticLegs]);
            }
            if (playersM01[i].currentCharacter == PlayerController.character.SMART)
            {
                playersM01[i].ChangeCosmetic(tableCosmetics[PlayerController.character.SMART + "_" + currentCosmeticSmart]);
            }
            if (playersM01[i].currentCharacter == PlayerController.character.ROSA)
            {
                playersM01[i].ChangeCosmetic(tableCosmetics[PlayerController.character.ROSA + "_" + currentCosmeticPink]);
            }
        }
        // A bicycle player gets its own cosmetic plus the current SMART, PIERNAS and ROSA
        // cosmetics as passengers, applied one after another.
        for (int i = 0; i < playersM02.Count; i++)
        {
            if (playersM02[i].currentCharacter == PlayerController.character.BICYCLE)
            {
                playersM02[i].ChangeCosmetic(tableCosmetics[PlayerController.character.BICYCLE + "_" + currentCosmeticBike]);
                playersM02[i].ChangeCosmeticPassenger(tableCosmetics[PlayerController.character.SMART + "_" + currentCosmeticSmart]);
                playersM02[i].ChangeCosmeticPassenger(tableCosmetics[PlayerController.character.PIERNAS + "_" + currentCosmeticLegs]);
                playersM02[i].ChangeCosmeticPassenger(tableCosmetics[PlayerController.character.ROSA + "_" + currentCosmeticPink]);
            }
        }
        // SET COSMETICS TO M04
        for (int i = 0; i < playersM04.Count; i++)
        {
            if (playersM04[i].currentCharacter == PlayerController.character.DIVESUIT)
            {
                playersM04[i].ChangeCosmetic(tableCosmetics[PlayerController.character.DIVESUIT + "_" + currentCosmeticSwim]);
            }
        }
    }

    /// <summary>
    /// Maps a character to its shop-preview animator; any character without a case falls back to
    /// the legs animator.
    /// </summary>
    public RuntimeAnimatorController GetShopAnimator(PlayerController.character character)
    {
        switch (character)
        {
            case (PlayerController.character.PIERNAS):
                return cosmeticAnimatorLegsShop;
            case (PlayerController.character.ROSA):
                return cosmeticAnimatorPinkShop;
            case (PlayerController.character.SMART):
                return cosmeticAnimatorSmartShop;
            case (PlayerController.character.BICYCLE):
                return cosmeticAnimatorBikeShop;
            case (PlayerController.character.DIVESUIT):
                return cosmeticAnimatorSwimShop;
            default:
                return cosmeticAnimatorLegsShop;

        }
    }

    /// <summary>
    /// Creates the camera only if none exists and parents it under this manager. Calling it again
    /// before DeleteCamera does nothing.
    /// </summary>
    public void InstantiateCamera()
    {
        if (shopCamera == null) {
            shopCamera = ((GameObject)Instantiate(Resources.Load(shopCameraResource))).GetComponent<CameraShop>();
            shopCamera.transform.SetParent(this.transform);
        }
    }

    public void InstantiateCameraChicken()
    {
        
        // Skipped while logged in to Facebook, and also when a chicken camera already exists.
        if(shopCameraChicken == null && FacebookManager.Instance.isLoggedIn == false)
        {
            shopCameraChicken = (GameObject)Instantiate(Resources.Load(shopCameraChickenResource));
            shopCameraChicken.transform.SetParent(this.transform);     
        }
    }

    public void ResetChickenAnim()
    {
        // Restarts the idle state on layer 0 from normalized time 0. It does nothing if no preview
        // exists or the player is logged in.
        if (previewLegsChicken != null && FacebookManager.Instance.isLoggedIn == false)
        { previewLegsChicken.GetComponent<Animator>().Play("SHOP_IDLE_CHICKEN", 0, 0); }
    }

    /// <summary>
    /// Setting the field to null after Destroy lets the next InstantiateCamera call create a fresh
    /// camera, since Unity's Destroy completes later in the frame.
    /// </summary>
    public void DeleteCamera()
    {
        if(shopCamera != null)
        {
            Destroy(shopCamera.gameObject);
            shopCamera = null;
        }
    }

    public void DeleteCameraChicken()
    {
        if (shopCameraChicken != null)
        {
            Destroy(shopCameraChicken.gameObject);
            shopCameraChicken = null;
        }
    }

    /// <summary>
    /// Changes the shared activation Price in place, so every world activation costs 0 from then
    /// on; nothing in this class restores the value of 3.
    /// </summary>
    public void ChangeActivateAmbientFree()
    {
        this.ambientActivatePrice.value = 0;
    }

    /// <summary>
    /// Runs after Awake has built legsChicken. It asks InAppManager for product data, then, if the
    /// player isn't logged in, builds the chicken preview under wrapperCharacterStore.
    /// </summary>
    void Start()
    {
        InAppManager.Instance.RequestProductData();

        if (FacebookManager.Instance.isLoggedIn == false)
        {
            previewLegsChicken = legsChicken.InstantiateCosmetic();
            if (previewLegsChicken != null)
            {
                previewLegsChicken.transform.parent = instance.wrapperCharacterStore.transform;
                // Only x is moved, to 100 in local space, and y and z are kept. Layers are then
                // switched recursively so the whole hierarchy renders on the ShopCharacter layer.
                previewLegsChicken.transform.localPosition = new Vector3(100f, previewLegsChicken.transform.localPosition.y, previewLegsChicken.transform.localPosition.z);
                Util.ChangeLayersRecursively(previewLegsChicken.transform, "ShopCharacter");
                // Hides the magnet backpack and shield accessories when they are present, so the
                // preview shows only the cosmetic.
                if (previewLegsChicken.GetComponent<CharacterAccessoriesReference>().magnetBackpack)
                    previewLegsChicken.GetComponent<CharacterAccessoriesReference>().magnetBackpack.SetActive(false);
                if (previewLegsChicken.GetComponent<CharacterAccessoriesReference>().shield)
                    previewLegsChicken.GetComponent<CharacterAccessoriesReference>().shield.SetActive(false);

                // The legs shop animator must be assigned before SHOP_IDLE_CHICKEN is played.
                previewLegsChicken.GetComponent<Animator>().runtimeAnimatorController = cosmeticAnimatorLegsShop;
                previewLegsChicken.GetComponent<Animator>().Play("SHOP_IDLE_CHICKEN");
            }
        }
    }
    /// <summary>
    /// Compares the price with GameManager's coin or diamond total; equal amounts count as
    /// affordable. Any other currency, such as a real-money price, returns false.
    /// </summary>
    private bool CanBuy(Price price)
    {
        if (price.currency == Price.Currency.coins && price.value <= GameManager.SharedInstance().TotalCoins)
            return true;
        if (price.currency == Price.Currency.diamonds && price.value <= GameManager.SharedInstance().TotalDiamonds)
            return true;

        return false;
    }


    /// <summary>
    /// Level 0 and level 5 both return the magnet's first description, while levels 1–4 return the
    /// shared increment text. The shield, boost and coins-x2 helpers below follow the same pattern
    /// with their own keys.
    /// </summary>
    string getMagnetDescription(int index)
    {
        switch (index)
        {
            case (0):
                return ScriptLocalization.Get("Shop/T_SHOP_MAGNET_1_DESC");
            case (1):
                return ScriptLocalization.Get("Shop/T_SHOP_POWERUP_INCREMENT");
            case (2):
                return ScriptLocalization.Get("Shop/T_SHOP_POWERUP_INCREMENT");
            case (3):
                return ScriptLocalization.Get("Shop/T_SHOP_POWERUP_INCREMENT");
            case (4):
                return ScriptLocalization.Get("Shop/T_SHOP_POWERUP_INCREMENT");
            case (5):
                return ScriptLocalization.Get("Shop/T_SHOP_MAGNET_1_DESC");
            default:
                return string.Empty;
        }
    }
    string getShieldDescription(int index)
    {
        switch (index)
        {
            case (0):
                return ScriptLocalization.Get("Shop/T_SHOP_SHIELD_1_DESC");
            case (1):
                return ScriptLocalization.Get("Shop/T_SHOP_POWERUP_INCREMENT");
            case (2):
                return ScriptLocalization.Get("Shop/T_SHOP_POWERUP_INCREMENT");
            case (3):
                return ScriptLocalization.Get("Shop/T_SHOP_POWERUP_INCREMENT");
            case (4):
                return ScriptLocalization.Get("Shop/T_SHOP_POWERUP_INCREMENT");
            case (5):
                return ScriptLocalization.Get("Shop/T_SHOP_SHIELD_1_DESC");
            default:
                return string.Empty;
        }
    }
    string getBoostDescription(int index)
    {
        switch (index)
        {
            case (0):
                return ScriptLocalization.Get("Shop/T_SHOP_BOOST_1_DESC");
            case (1):
                return ScriptLocalization.Get("Shop/T_SHOP_POWERUP_INCREMENT");
            case (2):
                return ScriptLocalization.Get("Shop/T_SHOP_POWERUP_INCREMENT");
            case (3):
                return ScriptLocalization.Get("Shop/T_SHOP_POWERUP_INCREMENT");
            case (4):
                return ScriptLocalization.Get("Shop/T_SHOP_POWERUP_INCREMENT");
            case (5):
                return ScriptLocalization.Get("Shop/T_SHOP_BOOST_1_DESC");
            default:
                return string.Empty;
        }
    }
    /// <summary>
    /// Unlike the other helpers, each coin-colour level has its own text key, and level 5 uses a
    /// separate completed-state key.
    /// </summary>
    string getCoinColorDescription(int index)
    {
        switch (index)
        {
            case (0):
                return ScriptLocalization.Get("Shop/T_SHOP_COINCOLOR_1_DESC");
            case (1):
                return ScriptLocalization.Get("Shop/T_SHOP_COINCOLOR_2_DESC");
            case (2):
                return ScriptLocalization.Get("Shop/T_SHOP_COINCOLOR_3_DESC");
            case (3):
                return ScriptLocalization.Get("Shop/T_SHOP_COINCOLOR_4_DESC");
            case (4):
                return ScriptLocalization.Get("Shop/T_SHOP_COINCOLOR_5_DESC");
            case (5):
                return ScriptLocalization.Get("Shop/T_SHOP_COINCOLOR_COMPLETO_DESC");
            default:
                return string.Empty;
        }
    }
    string getCoinX2Description(int index)
    {
        switch (index)
        {
            case (0):
                return ScriptLocalization.Get("Shop/T_SHOP_COINSX2_1_DESC");
            case (1):
                return ScriptLocalization.Get("Shop/T_SHOP_POWERUP_INCREMENT");
            case (2):
                return ScriptLocalization.Get("Shop/T_SHOP_POWERUP_INCREMENT");
            case (3):
                return ScriptLocalization.Get("Shop/T_SHOP_POWERUP_INCREMENT");
            case (4):
                return ScriptLocalization.Get("Shop/T_SHOP_POWERUP_INCREMENT");
            case (5):
                return ScriptLocalization.Get("Shop/T_SHOP_COINSX2_1_DESC");
            default:
                return string.Empty;
        }
    }
}
