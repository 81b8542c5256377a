/*
 * Applies a remotely fetched game configuration to the game's static settings. LoadParametrs
 * decides whether a fetch is due: never during play or car building, at most once per analytics
 * session, and only while ConfigWasLoaded is false. loadParametrs posts the request, and one of
 * two response callbacks handles the reply. On success the body is decrypted, parsed and handed to
 * LoadConfigParam. LoadConfigParam first persists the raw parameters, then checks the 'doc'
 * timestamp against the one stored in PlayerPrefs and, if newer, routes every parameter by key to
 * a setter for prices, rewards, ads, levels or part data. ConfigWasLoaded, currentSessionCounter
 * and the two events carry the fetch state between these calls.
 */
using System.Collections.Generic;
using RC.Crypt;
using TORVATIA.Level;
using UnityEngine;

/// <summary>
/// Every member is static, so the whole game shares one fetch state and one set of applied values.
/// The order of calls is LoadParametrs, then loadParametrs, then one response callback, which calls
/// LoadConfigParam on success.
/// </summary>
public class CoreDataConfigManager
{
    /// <summary>
    /// Endpoint that loadParametrs posts to; the body of a successful reply is the encrypted
    /// configuration text.
    /// </summary>
    public const string DEFAULT_CONFIG_LINK = "http://gameconfig.example/app.android";
    /// <summary>
    /// Key passed with the raw response bytes to CryptUtils.DecryptString in wwwResponseCallback;
    /// every downloaded body is decoded with it, so changing it changes how all responses are read.
    /// </summary>
    public const ulong DEFAULT_XOR_KEY = 3735928559u;

    /// <summary>
    /// True once a fetch succeeded or was skipped because of the game state or session.
    /// LoadParametrs only posts a new request while it is false, and within this class only the two
    /// failure paths set it back to false.
    /// </summary>
    public static bool ConfigWasLoaded;
    /// <summary>
    /// Raised just before a request is posted. Because it starts as an empty delegate, Invoke works
    /// without a null check even when nobody has subscribed.
    /// </summary>
    public static System.Action LoadingConfigWasStarted = delegate { };
    /// <summary>
    /// Raised when every request ends. It carries LoadConfigParam's result on success, which is
    /// false for a stale config, and false on any download error.
    /// </summary>
    public static System.Action<bool> LoadingConfigWasComplete = delegate { };
	
	/// <summary>
	/// Analytics session count for which a fetch was last attempted; 0 means none. The failure
	/// callbacks reset it to 0, so the same session can pass the session check again.
	/// </summary>
	private static int currentSessionCounter = 0;

    /// <summary>
    ///     Загрузка конфиг-данных с сервера
    /// </summary>
    public static bool LoadConfigParam(List<ConfigParametr> gameParam, bool forceLoad = false)
    {
        // Returns false only when the list is null or its 'doc' timestamp is not newer than the
        // stored one. Otherwise it applies every parameter and returns true even if some of them
        // failed, because each failure is only logged.
        var configLoadSuccessfull = false;
        // The null check has to come before SaveTorralioParam, which iterates the list.
        if (gameParam == null) return configLoadSuccessfull;

        // The raw parameters are saved before the freshness check, so they are persisted even when
        // the method then decides the config is stale and applies nothing.
        SaveTorralioParam(gameParam);

        // Сначала нужно обработать параметр doc, что бы определить нужно ли прочитать новые данные
        foreach (var currentConfigParam in gameParam)
        {
            // This first pass looks only at 'doc', which decides whether the whole list gets
            // applied. A list without a 'doc' entry skips this check and is always applied.
            if (!currentConfigParam.Key.Equals("doc"))
                continue;

            // The timestamp is expected in the pattern given to ParseExact, with hyphens instead
            // of colons between hour, minute and second, and a trailing Z.
            var docTime = currentConfigParam.GetStringValue();
            // When the timestamp or the stored ticks fail to parse, the catch below logs the
            // problem and does not return, so the parameters are then applied as if the config
            // were new.
            try
            {
                // Проверяем, что новый, пришедший конфиг является более новым, чем ранее загруженный
                var newDateTime = System.DateTime.ParseExact(docTime, "yyyy-MM-ddTHH-mm-ss.fffZ", System.Globalization.CultureInfo.InvariantCulture);
                // The previous timestamp is kept in PlayerPrefs as a decimal tick string. A
                // missing key reads as "0", so the first config ever received always counts as
                // newer.
                var oldDateTimeTinksStr = (long)System.Convert.ToUInt64(PlayerPrefs.GetString("OldTicksTime", "0"));
                // forceLoad applies the list even when the timestamp is equal or older. It still
                // overwrites the stored ticks with the incoming value, which can move them
                // backwards.
                if ((newDateTime.Ticks > oldDateTimeTinksStr
                || forceLoad))
                {
                    // Saved before any parameter is applied. A later copy of the same config is
                    // therefore rejected even if applying this one hits errors.
                    PlayerPrefs.SetString("OldTicksTime", newDateTime.Ticks.ToString());
                    if (RC.UI.SplashDevMenu.isLogDebugInfo) Debug.Log("CoreDataConfigManager.LoadConfigParam : ConfigParser: New data was actual;");
                } else
                {
                    if (RC.UI.SplashDevMenu.isLogDebugInfo) Debug.Log("CoreDataConfigManager.LoadConfigParam : ConfigParser: New data not actual;");
                    // Stale config: apart from the raw snapshot saved above, nothing is changed.
                    return configLoadSuccessfull;
                }
            } catch (System.Exception e)
            {
                Debug.LogError("CoreDataConfigManager.LoadConfigParam : ConfigParser: problem of parsing: " + docTime + "; ex: " + e.Message);
            }
        }

        // Second pass. Each parameter is routed by its key, and the try sits inside the loop, so
        // one failing entry never stops the entries after it.
        foreach (var currentConfigParam in gameParam)
        {
            // Logged per parameter only when the developer splash menu enables debug output.
            if (RC.UI.SplashDevMenu.isLogDebugInfo) Debug.Log("CoreDataConfigManager.LoadConfigParam : Config param: " + currentConfigParam);

            try
            {
                // Keys are matched exactly and case-sensitively. Most cases read the sub-key
                // 'value' and pass the setting's current value as the default argument; the
                // exceptions use fixed defaults or none, as noted at each.
                switch (currentConfigParam.Key)
                {
                    case "game_runs_before_rateme_dialog":
                        // Plain integer copy with the current count as the default.
                        RC.CoreData.RATE_ME_COUNT =
                            currentConfigParam.GetIntValue("value", RC.CoreData.RATE_ME_COUNT);
                        break;
                    case "game_refuel_coef":
                        // REFUEL_COEF is stored as an integer in hundredths, while the config
                        // sends a float. The current value is divided by 100 to form the default,
                        // and the result is multiplied back. Example: a stored 150 gives a default
                        // of 1.5, and a config value of 1.25 becomes 125. The int cast truncates
                        // toward zero, so 1.239 becomes 123.
                        RC.CoreData.REFUEL_COEF =
                            (int) (currentConfigParam.GetFloatValue("value", (RC.CoreData.REFUEL_COEF/100f))*100.0f);
                        break;
                    case "game_coins_for_video_coef":
                        // Uses the same hundredths scaling as the refuel coefficient: a config
                        // value of 0.5 is stored as 50, and the current 50 is offered back as a
                        // default of 0.5.
                        RC.CoreData.GAME_COINS_FOR_VIDEO_COEF =
                            (int) (currentConfigParam.GetFloatValue("value", (RC.CoreData.GAME_COINS_FOR_VIDEO_COEF/100f))
                                   *100.0f);
                        break;
                    case "game_coins_in_box":
                        // This and the integer settings down to game_airtime_bonus are copied as
                        // received with no range check, so a zero or negative value from the
                        // config is stored as is.
                        RC.CoreDataShop.CoinsInDropBox = currentConfigParam.GetIntValue("value",
                                                                                        RC.CoreDataShop.
                                                                                            CoinsInDropBox);
                        break;
                    case "game_coins_for_video":
                        // The base, additive and cap values of the video coin reward come from
                        // three separate keys, each falling back to its own current value.
                        RC.CoreData.GAME_COINS_FOR_VIDEO = currentConfigParam.GetIntValue("value",
                                                                                          RC.CoreData.
                                                                                              GAME_COINS_FOR_VIDEO);
                        break;
                    case "game_coins_for_videoadd":
                        RC.CoreData.GAME_COINS_FOR_VIDEO_ADD = currentConfigParam.GetIntValue("value",
                                                                                          RC.CoreData.
                                                                                              GAME_COINS_FOR_VIDEO_ADD);
                        break;
                    case "game_coins_for_videocap":
                        RC.CoreData.GAME_COINS_FOR_VIDEO_CAP = currentConfigParam.GetIntValue("value",
                                                                                          RC.CoreData.
                                                                                              GAME_COINS_FOR_VIDEO_CAP);
                        break;
                    case "game_coins_starting_balance":
                        // Starting coin balance lives on CoreDataLoader rather than CoreData; the
                        // pattern of using the current value as the default is the same.
                        RC.CoreDataLoader.coinsStartingBalance = currentConfigParam.GetIntValue("value",
                                                                                                RC.CoreDataLoader.
                                                                                                    coinsStartingBalance);
                        break;
                    case "game_airtime_bonus":
                        // Integer bonus copied with the current value as default.
                        RC.CoreDataShop.CountOfCoinsPerTime = currentConfigParam.GetIntValue("value",
                                                                                             RC.CoreDataShop.
                                                                                                 CountOfCoinsPerTime);
                        break;
                    #region LOCATIONS

                    case "location_xmas":
                        // Each location key updates, or first creates, one level's entry in
                        // LevelsConfig through setConfigForLevel. Sub-keys the parameter does not
                        // carry keep the level's current values.
                        setConfigForLevel(Level.LevelName.XmasPlanet, currentConfigParam);
                        break;
                    case "location_halloween":
                        setConfigForLevel(Level.LevelName.HalloweenPlanet, currentConfigParam);
                        break;
                    case "location_mercury":
                        setConfigForLevel(Level.LevelName.Mercury, currentConfigParam);
                        break;
                    case "location_venus":
                        setConfigForLevel(Level.LevelName.Venus, currentConfigParam);
                        break;
                    case "location_earth":
                        setConfigForLevel(Level.LevelName.Earth, currentConfigParam);
                        break;
                    case "location_mars":
                        setConfigForLevel(Level.LevelName.Mars, currentConfigParam);
                        break;
                    case "location_pso318":
                        setConfigForLevel(Level.LevelName.PSO318, currentConfigParam);
                        break;
                    case "location_charon":
                        setConfigForLevel(Level.LevelName.Charon, currentConfigParam);
                        break;
                    case "location_cyber931":
                        setConfigForLevel(Level.LevelName.Cyber931, currentConfigParam);
                        break;
                    case "location_pandora":
                        setConfigForLevel(Level.LevelName.Pandora, currentConfigParam);
                        break;
                    case "location_moon":
                        setConfigForLevel(Level.LevelName.Moon, currentConfigParam);
                        break;
                    case "location_uranus":
                        setConfigForLevel(Level.LevelName.Uranus, currentConfigParam);
                        break;
                    case "location_neptune":
                        setConfigForLevel(Level.LevelName.Neptune, currentConfigParam);
                        break;
                    case "location_polaris":
                        setConfigForLevel(Level.LevelName.Polaris, currentConfigParam);
                        break;
                    case "location_steamcraft":
                        setConfigForLevel(Level.LevelName.Steamcraft, currentConfigParam);
                        break;
                    case "location_enceladus":
                        setConfigForLevel(Level.LevelName.Enceladus, currentConfigParam);
                        break;
                    case "location_comet":
                        setConfigForLevel(Level.LevelName.Comet, currentConfigParam);
                        break;
                    case "location_titan":
                        setConfigForLevel(Level.LevelName.Titan, currentConfigParam);
                        break;

                    #endregion

                    case "iap_coins1":
                        // Coin amount granted by each purchase pack. The pack's Purchases entry is
                        // read for the default and then written, so if looking up that pack type
                        // throws, the catch below logs it and the other parameters still run.
                        RC.CoreDataShop.Purchases[RC.CoreDataShop.PurchaseType.COINS_PACK_1].GameCoins.Money =
                            currentConfigParam.GetIntValue("value",
                                                           RC.CoreDataShop.Purchases[
                                                               RC.CoreDataShop.PurchaseType.COINS_PACK_1].GameCoins.
                                                               Money);
                        break;
                    case "iap_coins2":
                        // Second pack, same read-then-overwrite of GameCoins.Money.
                        RC.CoreDataShop.Purchases[RC.CoreDataShop.PurchaseType.COINS_PACK_2].GameCoins.Money =
                            currentConfigParam.GetIntValue("value",
                                                           RC.CoreDataShop.Purchases[
                                                               RC.CoreDataShop.PurchaseType.COINS_PACK_2].GameCoins.
                                                               Money);
                        break;
                    case "iap_coins3":
                        RC.CoreDataShop.Purchases[RC.CoreDataShop.PurchaseType.COINS_PACK_3].GameCoins.Money =
                            currentConfigParam.GetIntValue("value",
                                                           RC.CoreDataShop.Purchases[
                                                               RC.CoreDataShop.PurchaseType.COINS_PACK_3].GameCoins.
                                                               Money);
                        break;
                    case "iap_coins4":
                        RC.CoreDataShop.Purchases[RC.CoreDataShop.PurchaseType.COINS_PACK_4].GameCoins.Money =
                            currentConfigParam.GetIntValue("value",
                                                           RC.CoreDataShop.Purchases[
                                                               RC.CoreDataShop.PurchaseType.COINS_PACK_4].GameCoins.
                                                               Money);
                        break;
                    case "iap_coins5":
                        RC.CoreDataShop.Purchases[RC.CoreDataShop.PurchaseType.COINS_PACK_5].GameCoins.Money =
                            currentConfigParam.GetIntValue("value",
                                                           RC.CoreDataShop.Purchases[
                                                               RC.CoreDataShop.PurchaseType.COINS_PACK_5].GameCoins.
                                                               Money);
                        break;
                    case "iap_most_popular":
                        // The config gives a 1-based pack number, which becomes a PurchaseType by
                        // adding 3: value 1 casts to the member with underlying value 4, and value
                        // 2 to 5. No default is passed and the cast is not range-checked, so any
                        // integer yields some enum value.
                        RC.CoreDataShop.MostPopularCointPack =
                            ((RC.CoreDataShop.PurchaseType) (4 +
                                                             currentConfigParam.GetIntValue("value") - 1));
                        break;

                    case "part_prices_frame":
                        // Each part_prices_ key sets a part's purchase prices and its shown
                        // properties through setPartInfo. This is also the only place in the
                        // switch where a part missing from AllParts gets created.
                        setPartInfo(RC.CoreDataShop.PartType.box_base, currentConfigParam);
                        break;
                    case "part_prices_gyroscope":
                        setPartInfo(RC.CoreDataShop.PartType.gyroscope, currentConfigParam);
                        break;
                    case "part_prices_battery":
                        setPartInfo(RC.CoreDataShop.PartType.battery_base, currentConfigParam);
                        break;
                    case "part_prices_turbine":
                        setPartInfo(RC.CoreDataShop.PartType.turbine, currentConfigParam);
                        break;
                    case "part_prices_wheel_simple":
                        setPartInfo(RC.CoreDataShop.PartType.wheel_base, currentConfigParam);
                        break;
                    case "part_prices_wheel_steel":
                        setPartInfo(RC.CoreDataShop.PartType.wheel_steel, currentConfigParam);
                        break;
                    case "part_prices_wheel_nofriction":
                        setPartInfo(RC.CoreDataShop.PartType.wheel_nofriction, currentConfigParam);
                        break;
                    case "part_prices_wheel_roller":
                        setPartInfo(RC.CoreDataShop.PartType.wheel_roller, currentConfigParam);
                        break;
                    case "part_prices_accumulator":
                        setPartInfo(RC.CoreDataShop.PartType.battery_accumulator, currentConfigParam);
                        break;
                    case "part_prices_triframe":
                        setPartInfo(RC.CoreDataShop.PartType.corner_triframe, currentConfigParam);
                        break;
                    case "part_prices_wheel_sport":
                        setPartInfo(RC.CoreDataShop.PartType.wheel_sport, currentConfigParam);
                        break;
                    case "part_prices_skullframe":
                        setPartInfo(RC.CoreDataShop.PartType.box_skul, currentConfigParam);
                        break;
                    case "part_prices_hardyframe":
                        setPartInfo(RC.CoreDataShop.PartType.box_hardy, currentConfigParam);
                        break;
                    case "part_prices_jet":
                        setPartInfo(RC.CoreDataShop.PartType.jet, currentConfigParam);
                        break;
                    case "part_prices_exhaust":
                        setPartInfo(RC.CoreDataShop.PartType.exhaust, currentConfigParam);
                        break;
                    case "part_prices_cornerframe":
                        setPartInfo(RC.CoreDataShop.PartType.corner_base, currentConfigParam);
                        break;
                    case "part_prices_wheel_monster":
                        setPartInfo(RC.CoreDataShop.PartType.wheel_monster, currentConfigParam);
                        break;
                    case "part_prices_wheel_moto":
                        setPartInfo(RC.CoreDataShop.PartType.wheel_moto, currentConfigParam);
                        break;
                    case "part_prices_starter_wheel":
                        setPartInfo(RC.CoreDataShop.PartType.wheel_starterpack, currentConfigParam);
                        break;
                    case "part_prices_starter_battery":
                        setPartInfo(RC.CoreDataShop.PartType.battery_starterpack, currentConfigParam);
                        break;
                    case "part_prices_starter_corner":
                        setPartInfo(RC.CoreDataShop.PartType.corner_starterpack, currentConfigParam);
                        break;
                    case "part_prices_starter_frame":
                        setPartInfo(RC.CoreDataShop.PartType.box_starterpack, currentConfigParam);
                        break;
                    case "part_prices_xmas_frame_lights":
                        setPartInfo(RC.CoreDataShop.PartType.box_xmas_lights, currentConfigParam);
                        break;
                    case "part_prices_xmas_frame_ho":
                        setPartInfo(RC.CoreDataShop.PartType.box_xmas_ho, currentConfigParam);
                        break;
                    case "part_prices_xmas_corner":
                        setPartInfo(RC.CoreDataShop.PartType.corner_xmas, currentConfigParam);
                        break;
                    case "part_prices_xmas_wheel":
                        setPartInfo(RC.CoreDataShop.PartType.wheel_xmas, currentConfigParam);
                        break;
                    case "part_prices_carbon_wheel":
                        setPartInfo(RC.CoreDataShop.PartType.wheel_carbon, currentConfigParam);
                        break;
                    case "part_prices_carbon_battery":
                        setPartInfo(RC.CoreDataShop.PartType.battery_carbon, currentConfigParam);
                        break;
                    case "part_prices_carbon_corner":
                        setPartInfo(RC.CoreDataShop.PartType.corner_carbon, currentConfigParam);
                        break;
                    case "part_prices_carbon_frame":
                        setPartInfo(RC.CoreDataShop.PartType.box_carbon, currentConfigParam);
                        break;
                    case "part_prices_carbon_generator":
                        setPartInfo(RC.CoreDataShop.PartType.wheel_carbon_generator, currentConfigParam);
                        break;
                    case "part_prices_carbon_spoiler":
                        setPartInfo(RC.CoreDataShop.PartType.spoiler_carbon, currentConfigParam);
                        break;
                    case "part_prices_bigfoot_battery":
                        setPartInfo(RC.CoreDataShop.PartType.tank_bigfoot, currentConfigParam);
                        break;
                    case "part_prices_bigfoot_corner":
                        setPartInfo(RC.CoreDataShop.PartType.corner_bigfoot, currentConfigParam);
                        break;
                    case "part_prices_bigfoot_frame":
                        setPartInfo(RC.CoreDataShop.PartType.box_bigfoot, currentConfigParam);
                        break;
                    case "part_prices_bigfoot_exhaust":
                        setPartInfo(RC.CoreDataShop.PartType.exhaust_bigfoot, currentConfigParam);
                        break;
                    case "part_prices_bigfoot_half_frame":
                        setPartInfo(RC.CoreDataShop.PartType.halfBox_bigfoot, currentConfigParam);
                        break;
                    case "part_prices_bigfoot_bumper":
                        setPartInfo(RC.CoreDataShop.PartType.bumper_bigfoot, currentConfigParam);
                        break;
                    case "part_prices_bigfoot_front_wheel":
                        setPartInfo(RC.CoreDataShop.PartType.wheel_bigfoot_front, currentConfigParam);
                        break;
                    case "part_prices_bigfoot_rear_wheel":
                        setPartInfo(RC.CoreDataShop.PartType.wheel_bigfoot_back, currentConfigParam);
                        break;
                    case "part_prices_battery_halloween":
                        setPartInfo(RC.CoreDataShop.PartType.battery_halloween, currentConfigParam);
                        break;
                    case "part_prices_box_halloween":
                        setPartInfo(RC.CoreDataShop.PartType.box_halloween, currentConfigParam);
                        break;
                    case "part_prices_corner_halloween":
                        setPartInfo(RC.CoreDataShop.PartType.corner_halloween, currentConfigParam);
                        break;
                    case "part_prices_corner_halloween_light":
                        setPartInfo(RC.CoreDataShop.PartType.corner_halloween_light, currentConfigParam);
                        break;
                    case "part_prices_exhaust_halloween":
                        setPartInfo(RC.CoreDataShop.PartType.exhaust_halloween, currentConfigParam);
                        break;
                    case "part_prices_wheel_halloween_back":
                        setPartInfo(RC.CoreDataShop.PartType.wheel_halloween_back, currentConfigParam);
                        break;
                    case "part_prices_wheel_halloween_front":
                        setPartInfo(RC.CoreDataShop.PartType.wheel_halloween_front, currentConfigParam);
                        break;
                    case "part_prices_corner_snowmobile":
                        setPartInfo(RC.CoreDataShop.PartType.corner_snowmobile, currentConfigParam);
                        break;
                    case "part_prices_corner2_snowmobile":
                        setPartInfo(RC.CoreDataShop.PartType.corner2_snowmobile, currentConfigParam);
                        break;
                    case "part_prices_corner_snowmobile_windshield":
                        setPartInfo(RC.CoreDataShop.PartType.corner_snowmobile_windshield, currentConfigParam);
                        break;
                    case "part_prices_battery_snowmobile":
                        setPartInfo(RC.CoreDataShop.PartType.battery_snowmobile, currentConfigParam);
                        break;
                    case "part_prices_box_snowmobile":
                        setPartInfo(RC.CoreDataShop.PartType.box_snowmobile, currentConfigParam);
                        break;
                    case "part_prices_wheel_ski_snowmobile":
                        setPartInfo(RC.CoreDataShop.PartType.wheel_ski_snowmobile, currentConfigParam);
                        break;
                    case "part_prices_wheel_track_snowmobile":
                        setPartInfo(RC.CoreDataShop.PartType.wheel_track_snowmobile, currentConfigParam);
                        break;
                    case "part_prices_box_spxmas":
                        setPartInfo(RC.CoreDataShop.PartType.box_spXmas, currentConfigParam);
                        break;
                    case "part_prices_corner_spxmas":
                        setPartInfo(RC.CoreDataShop.PartType.corner_spXmas, currentConfigParam);
                        break;
                    case "part_prices_battery_spxmas":
                        setPartInfo(RC.CoreDataShop.PartType.battery_spXmas, currentConfigParam);
                        break;
                    case "part_prices_wheel_spxmas":
                        setPartInfo(RC.CoreDataShop.PartType.wheel_spXmas, currentConfigParam);
                        break;


                    case "part_upgrades_frame":
                        // Upgrade prices only attach to parts already in AllParts. For a part that
                        // does not exist yet, its part_prices_ entry has to come earlier in the
                        // list than its part_upgrades_ entry, or the upgrade prices are dropped.
                        setPartUpgradePrices(RC.CoreDataShop.PartType.box_base, currentConfigParam);
                        break;
                    case "part_upgrades_gyroscope":
                        setPartUpgradePrices(RC.CoreDataShop.PartType.gyroscope, currentConfigParam);
                        break;
                    case "part_upgrades_battery":
                        setPartUpgradePrices(RC.CoreDataShop.PartType.battery_base, currentConfigParam);
                        break;
                    case "part_upgrades_turbine":
                        setPartUpgradePrices(RC.CoreDataShop.PartType.turbine, currentConfigParam);
                        break;
                    case "part_upgrades_wheel_simple":
                        setPartUpgradePrices(RC.CoreDataShop.PartType.wheel_base, currentConfigParam);
                        break;
                    case "part_upgrades_wheel_steel":
                        setPartUpgradePrices(RC.CoreDataShop.PartType.wheel_steel, currentConfigParam);
                        break;
                    case "part_upgrades_wheel_nofriction":
                        setPartUpgradePrices(RC.CoreDataShop.PartType.wheel_nofriction, currentConfigParam);
                        break;
                    case "part_upgrades_wheel_roller":
                        setPartUpgradePrices(RC.CoreDataShop.PartType.wheel_roller, currentConfigParam);
                        break;
                    case "part_upgrades_accumulator":
                        setPartUpgradePrices(RC.CoreDataShop.PartType.battery_accumulator, currentConfigParam);
                        break;
                    case "part_upgrades_triframe":
                        setPartUpgradePrices(RC.CoreDataShop.PartType.corner_triframe, currentConfigParam);
                        break;
                    case "part_upgrades_wheel_sport":
                        setPartUpgradePrices(RC.CoreDataShop.PartType.wheel_sport, currentConfigParam);
                        break;
                    case "part_upgrades_skullframe":
                        setPartUpgradePrices(RC.CoreDataShop.PartType.box_skul, currentConfigParam);
                        break;
                    case "part_upgrades_hardyframe":
                        setPartUpgradePrices(RC.CoreDataShop.PartType.box_hardy, currentConfigParam);
                        break;
                    case "part_upgrades_jet":
                        setPartUpgradePrices(RC.CoreDataShop.PartType.jet, currentConfigParam);
                        break;
                    case "part_upgrades_exhaust":
                        setPartUpgradePrices(RC.CoreDataShop.PartType.exhaust, currentConfigParam);
                        break;
                    case "part_upgrades_cornerframe":
                        setPartUpgradePrices(RC.CoreDataShop.PartType.corner_base, currentConfigParam);
                        break;
                    case "part_upgrades_wheel_monster":
                        setPartUpgradePrices(RC.CoreDataShop.PartType.wheel_monster, currentConfigParam);
                        break;
                    case "part_upgrades_wheel_moto":
                        setPartUpgradePrices(RC.CoreDataShop.PartType.wheel_moto, currentConfigParam);
                        break;
                    case "part_upgrades_starter_wheel":
                        setPartUpgradePrices(RC.CoreDataShop.PartType.wheel_starterpack, currentConfigParam);
                        break;
                    case "part_upgrades_starter_battery":
                        setPartUpgradePrices(RC.CoreDataShop.PartType.battery_starterpack, currentConfigParam);
                        break;
                    case "part_upgrades_starter_corner":
                        setPartUpgradePrices(RC.CoreDataShop.PartType.corner_starterpack, currentConfigParam);
                        break;
                    case "part_upgrades_starter_frame":
                        setPartUpgradePrices(RC.CoreDataShop.PartType.box_starterpack, currentConfigParam);
                        break;
                    case "part_upgrades_xmas_frame_lights":
                        setPartUpgradePrices(RC.CoreDataShop.PartType.box_xmas_lights, currentConfigParam);
                        break;
                    case "part_upgrades_xmas_frame_ho":
                        setPartUpgradePrices(RC.CoreDataShop.PartType.box_xmas_ho, currentConfigParam);
                        break;
                    case "part_upgrades_xmas_corner":
                        setPartUpgradePrices(RC.CoreDataShop.PartType.corner_xmas, currentConfigParam);
                        break;
                    case "part_upgrades_xmas_wheel":
                        setPartUpgradePrices(RC.CoreDataShop.PartType.wheel_xmas, currentConfigParam);
                        break;
                    case "part_upgrades_carbon_wheel":
                        setPartUpgradePrices(RC.CoreDataShop.PartType.wheel_carbon, currentConfigParam);
                        break;
                    case "part_upgrades_carbon_battery":
                        setPartUpgradePrices(RC.CoreDataShop.PartType.battery_carbon, currentConfigParam);
                        break;
                    case "part_upgrades_carbon_corner":
                        setPartUpgradePrices(RC.CoreDataShop.PartType.corner_carbon, currentConfigParam);
                        break;
                    case "part_upgrades_carbon_frame":
                        setPartUpgradePrices(RC.CoreDataShop.PartType.box_carbon, currentConfigParam);
                        break;
                    case "part_upgrades_carbon_generator":
                        setPartUpgradePrices(RC.CoreDataShop.PartType.wheel_carbon_generator, currentConfigParam);
                        break;
                    case "part_upgrades_carbon_spoiler":
                        setPartUpgradePrices(RC.CoreDataShop.PartType.spoiler_carbon, currentConfigParam);
                        break;
                    case "part_upgrades_bigfoot_battery":
                        setPartUpgradePrices(RC.CoreDataShop.PartType.tank_bigfoot, currentConfigParam);
                        break;
                    case "part_upgrades_bigfoot_corner":
                        setPartUpgradePrices(RC.CoreDataShop.PartType.corner_bigfoot, currentConfigParam);
                        break;
                    case "part_upgrades_bigfoot_frame":
                        setPartUpgradePrices(RC.CoreDataShop.PartType.box_bigfoot, currentConfigParam);
                        break;
                    case "part_upgrades_bigfoot_exhaust":
                        setPartUpgradePrices(RC.CoreDataShop.PartType.exhaust_bigfoot, currentConfigParam);
                        break;
                    case "part_upgrades_bigfoot_half_frame":
                        setPartUpgradePrices(RC.CoreDataShop.PartType.halfBox_bigfoot, currentConfigParam);
                        break;
                    case "part_upgrades_bigfoot_bumper":
                        setPartUpgradePrices(RC.CoreDataShop.PartType.bumper_bigfoot, currentConfigParam);
                        break;
                    case "part_upgrades_bigfoot_front_wheel":
                        setPartUpgradePrices(RC.CoreDataShop.PartType.wheel_bigfoot_front, currentConfigParam);
                        break;
                    case "part_upgrades_bigfoot_rear_wheel":
                        setPartUpgradePrices(RC.CoreDataShop.PartType.wheel_bigfoot_back, currentConfigParam);
                        break;
                    case "part_upgrades_battery_halloween":
                        setPartUpgradePrices(RC.CoreDataShop.PartType.battery_halloween, currentConfigParam);
                        break;
                    case "part_upgrades_box_halloween":
                        setPartUpgradePrices(RC.CoreDataShop.PartType.box_halloween, currentConfigParam);
                        break;
                    case "part_upgrades_corner_halloween":
                        setPartUpgradePrices(RC.CoreDataShop.PartType.corner_halloween, currentConfigParam);
                        break;
                    case "part_upgrades_corner_halloween_light":
                        setPartUpgradePrices(RC.CoreDataShop.PartType.corner_halloween_light, currentConfigParam);
                        break;
                    case "part_upgrades_exhaust_halloween":
                        setPartUpgradePrices(RC.CoreDataShop.PartType.exhaust_halloween, currentConfigParam);
                        break;
                    case "part_upgrades_wheel_halloween_back":
                        setPartUpgradePrices(RC.CoreDataShop.PartType.wheel_halloween_back, currentConfigParam);
                        break;
                    case "part_upgrades_wheel_halloween_front":
                        setPartUpgradePrices(RC.CoreDataShop.PartType.wheel_halloween_front, currentConfigParam);
                        break;

                    case "part_upgrade_corner_snowmobile":
                        // These keys use the singular prefix part_upgrade_, unlike the
                        // part_upgrades_ keys above. Any other spelling reaches the default branch
                        // and is logged as unknown.
                        setPartUpgradePrices(RC.CoreDataShop.PartType.corner_snowmobile, currentConfigParam);
                        break;
                    case "part_upgrade_corner2_snowmobile":
                        setPartUpgradePrices(RC.CoreDataShop.PartType.corner2_snowmobile, currentConfigParam);
                        break;
                    case "part_upgrade_corner_snowmobile_windshield":
                        setPartUpgradePrices(RC.CoreDataShop.PartType.corner_snowmobile_windshield,
                                             currentConfigParam);
                        break;
                    case "part_upgrade_battery_snowmobile":
                        setPartUpgradePrices(RC.CoreDataShop.PartType.battery_snowmobile, currentConfigParam);
                        break;
                    case "part_upgrade_box_snowmobile":
                        setPartUpgradePrices(RC.CoreDataShop.PartType.box_snowmobile, currentConfigParam);
                        break;
                    case "part_upgrade_wheel_ski_snowmobile":
                        setPartUpgradePrices(RC.CoreDataShop.PartType.wheel_ski_snowmobile, currentConfigParam);
                        break;
                    case "part_upgrade_wheel_track_snowmobile":
                        setPartUpgradePrices(RC.CoreDataShop.PartType.wheel_track_snowmobile, currentConfigParam);
                        break;
                    case "part_upgrade_box_spxmas":
                        setPartUpgradePrices(RC.CoreDataShop.PartType.box_spXmas, currentConfigParam);
                        break;
                    case "part_upgrade_corner_spxmas":
                        setPartUpgradePrices(RC.CoreDataShop.PartType.corner_spXmas, currentConfigParam);
                        break;
                    case "part_upgrade_battery_spxmas":
                        setPartUpgradePrices(RC.CoreDataShop.PartType.battery_spXmas, currentConfigParam);
                        break;
                    case "part_upgrade_wheel_spxmas":
                        setPartUpgradePrices(RC.CoreDataShop.PartType.wheel_spXmas, currentConfigParam);
                        break;

                    case "cockpit_base":
                        // Cockpits are addressed by their numeric id in AllEquipComplect.
                        // setCockpitInfo sets both their price and their mass limit from the
                        // sub-keys 'price' and 'masslimit'.
                        setCockpitInfo(49, currentConfigParam);
                        break;
                    case "cockpit_hitech":
                        setCockpitInfo(181, currentConfigParam);
                        break;
                    case "cockpit_black":
                        setCockpitInfo(200, currentConfigParam);
                        break;
                    case "cockpit_xmas_sleight":
                        setCockpitInfo(95, currentConfigParam);
                        break;
                    case "cockpit_xmas_red":
                        setCockpitInfo(96, currentConfigParam);
                        break;
                    case "cockpit_carbon":
                        setCockpitInfo(242, currentConfigParam);
                        break;

                    case "cockpit_starter":
                        setCockpitInfo(262, currentConfigParam);
                        break;
                    case "cockpit_bigfoot":
                        setCockpitInfo(556, currentConfigParam);
                        break;
                    case "cockpit_halloween":
                        setCockpitInfo(611, currentConfigParam);
                        break;
                    case "cockpit_snowmobile":
                        setCockpitInfo(632, currentConfigParam);
                        break;
                    case "cockpit_spxmas":
                        setCockpitInfo(645, currentConfigParam);
                        break;

                        // Helmets

                    case "cloth_price_helmet_cosmonaut":
                        // Helmets, and the torso and legs groups that follow, only have their
                        // price changed. The number passed is the item's id in AllEquipComplect.
                        setEquipmentInfoPrice(120, currentConfigParam);
                        break;
                    case "cloth_price_helmet_hitech":
                        setEquipmentInfoPrice(119, currentConfigParam);
                        break;
                    case "cloth_price_helmet_astronaut":
                        setEquipmentInfoPrice(121, currentConfigParam);
                        break;
                    case "cloth_price_helmet_skull":
                        setEquipmentInfoPrice(124, currentConfigParam);
                        break;
                    case "cloth_price_helmet_biker":
                        setEquipmentInfoPrice(123, currentConfigParam);
                        break;
                    case "cloth_price_helmet_robot":
                        setEquipmentInfoPrice(122, currentConfigParam);
                        break;
                    case "cloth_price_helmet_horned":
                        setEquipmentInfoPrice(199, currentConfigParam);
                        break;
                    case "cloth_price_helmet_xmas":
                        setEquipmentInfoPrice(224, currentConfigParam);
                        break;
                    case "cloth_price_helmet_starter":
                        setEquipmentInfoPrice(268, currentConfigParam);
                        break;
                    case "cloth_price_helmet_carbon":
                        setEquipmentInfoPrice(248, currentConfigParam);
                        break;
                    case "cloth_price_helmet_swat":
                        setEquipmentInfoPrice(283, currentConfigParam);
                        break;
                    case "cloth_price_helmet_airforce":
                        setEquipmentInfoPrice(284, currentConfigParam);
                        break;
                    case "cloth_price_helmet_chilly":
                        setEquipmentInfoPrice(285, currentConfigParam);
                        break;
                    case "cloth_price_helmet_cyber":
                        setEquipmentInfoPrice(282, currentConfigParam);
                        break;
                    case "cloth_price_helmet_prot":
                        setEquipmentInfoPrice(288, currentConfigParam);
                        break;
                    case "cloth_price_helmet_shark":
                        setEquipmentInfoPrice(281, currentConfigParam);
                        break;
                    case "cloth_price_helmet_diver":
                        setEquipmentInfoPrice(286, currentConfigParam);
                        break;
                    case "cloth_price_helmet_deadahead":
                        setEquipmentInfoPrice(287, currentConfigParam);
                        break;
                    case "cloth_price_helmet_ufo":
                        setEquipmentInfoPrice(289, currentConfigParam);
                        break;
                    case "cloth_price_helmet_monk":
                        setEquipmentInfoPrice(304, currentConfigParam);
                        break;
                    case "cloth_price_helmet_assassin":
                        setEquipmentInfoPrice(303, currentConfigParam);
                        break;
                    case "cloth_price_helmet_watery":
                        setEquipmentInfoPrice(431, currentConfigParam);
                        break;
                    case "cloth_price_helmet_franky":
                        setEquipmentInfoPrice(435, currentConfigParam);
                        break;
                    case "cloth_price_helmet_skelly":
                        setEquipmentInfoPrice(423, currentConfigParam);
                        break;
                    case "cloth_price_helmet_witch":
                        setEquipmentInfoPrice(426, currentConfigParam);
                        break;
                    case "cloth_price_helmet_death":
                        setEquipmentInfoPrice(436, currentConfigParam);
                        break;
                    case "cloth_price_helmet_devil":
                        setEquipmentInfoPrice(432, currentConfigParam);
                        break;
                    case "cloth_price_helmet_ghost":
                        setEquipmentInfoPrice(430, currentConfigParam);
                        break;
                    case "cloth_price_helmet_mummy":
                        setEquipmentInfoPrice(428, currentConfigParam);
                        break;
                    case "cloth_price_helmet_werwolf":
                        setEquipmentInfoPrice(425, currentConfigParam);
                        break;
                    case "cloth_price_helmet_zombie":
                        setEquipmentInfoPrice(424, currentConfigParam);
                        break;
                    case "cloth_price_helmet_deer":
                        setEquipmentInfoPrice(522, currentConfigParam);
                        break;
                    case "cloth_price_helmet_elf":
                        setEquipmentInfoPrice(521, currentConfigParam);
                        break;
                    case "cloth_price_helmet_krampus":
                        setEquipmentInfoPrice(523, currentConfigParam);
                        break;
                    case "cloth_price_helmet_snowman":
                        setEquipmentInfoPrice(520, currentConfigParam);
                        break;
                    case "cloth_price_helmet_dino":
                        setEquipmentInfoPrice(586, currentConfigParam);
                        break;
                    case "cloth_price_helmet_alien":
                        setEquipmentInfoPrice(583, currentConfigParam);
                        break;
                    case "cloth_price_helmet_halloween":
                        setEquipmentInfoPrice(612, currentConfigParam);
                        break;

                        // Torso

                    case "cloth_price_torso_hitech":
                        // Torso items get the same price-only update, keyed by AllEquipComplect
                        // id.
                        setEquipmentInfoPrice(163, currentConfigParam);
                        break;
                    case "cloth_price_torso_astronaut":
                        setEquipmentInfoPrice(164, currentConfigParam);
                        break;
                    case "cloth_price_torso_cosmonaut":
                        setEquipmentInfoPrice(165, currentConfigParam);
                        break;
                    case "cloth_price_torso_xmas":
                        setEquipmentInfoPrice(189, currentConfigParam);
                        break;
                    case "cloth_price_torso_starter":
                        setEquipmentInfoPrice(264, currentConfigParam);
                        break;
                    case "cloth_price_torso_carbon":
                        setEquipmentInfoPrice(250, currentConfigParam);
                        break;
                    case "cloth_price_torso_watery":
                        setEquipmentInfoPrice(475, currentConfigParam);
                        break;
                    case "cloth_price_torso_franky":
                        setEquipmentInfoPrice(329, currentConfigParam);
                        break;
                    case "cloth_price_torso_skelly":
                        setEquipmentInfoPrice(333, currentConfigParam);
                        break;
                    case "cloth_price_torso_witch":
                        setEquipmentInfoPrice(342, currentConfigParam);
                        break;
                    case "cloth_price_torso_death":
                        setEquipmentInfoPrice(327, currentConfigParam);
                        break;
                    case "cloth_price_torso_devil":
                        setEquipmentInfoPrice(326, currentConfigParam);
                        break;
                    case "cloth_price_torso_ghost":
                        setEquipmentInfoPrice(334, currentConfigParam);
                        break;
                    case "cloth_price_torso_mummy":
                        setEquipmentInfoPrice(331, currentConfigParam);
                        break;
                    case "cloth_price_torso_werwolf":
                        setEquipmentInfoPrice(339, currentConfigParam);
                        break;
                    case "cloth_price_torso_zombie":
                        setEquipmentInfoPrice(343, currentConfigParam);
                        break;
                    case "cloth_price_torso_deer":
                        setEquipmentInfoPrice(481, currentConfigParam);
                        break;
                    case "cloth_price_torso_elf":
                        setEquipmentInfoPrice(483, currentConfigParam);
                        break;
                    case "cloth_price_torso_krampus":
                        setEquipmentInfoPrice(484, currentConfigParam);
                        break;
                    case "cloth_price_torso_snowman":
                        setEquipmentInfoPrice(480, currentConfigParam);
                        break;
                    case "cloth_price_torso_dino":
                        setEquipmentInfoPrice(565, currentConfigParam);
                        break;
                    case "cloth_price_torso_alien":
                        setEquipmentInfoPrice(563, currentConfigParam);
                        break;

                        // Legs

                    case "cloth_price_legs_hitech":
                        // Leg items get a price-only update like the helmet and torso groups. An
                        // id the collection does not hold throws inside the helper, and the catch
                        // below logs it as a warning.
                        setEquipmentInfoPrice(160, currentConfigParam);
                        break;
                    case "cloth_price_legs_astronaut":
                        setEquipmentInfoPrice(162, currentConfigParam);
                        break;
                    case "cloth_price_legs_cosmonaut":
                        setEquipmentInfoPrice(161, currentConfigParam);
                        break;
                    case "cloth_price_legs_xmas":
                        setEquipmentInfoPrice(190, currentConfigParam);
                        break;
                    case "cloth_price_legs_starter":
                        setEquipmentInfoPrice(263, currentConfigParam);
                        break;
                    case "cloth_price_legs_carbon":
                        setEquipmentInfoPrice(249, currentConfigParam);
                        break;
                    case "cloth_price_legs_watery":
                        setEquipmentInfoPrice(476, currentConfigParam);
                        break;
                    case "cloth_price_legs_franky":
                        setEquipmentInfoPrice(328, currentConfigParam);
                        break;
                    case "cloth_price_legs_skelly":
                        setEquipmentInfoPrice(330, currentConfigParam);
                        break;
                    case "cloth_price_legs_witch":
                        setEquipmentInfoPrice(340, currentConfigParam);
                        break;
                    case "cloth_price_legs_death":
                        setEquipmentInfoPrice(332, currentConfigParam);
                        break;
                    case "cloth_price_legs_devil":
                        setEquipmentInfoPrice(335, currentConfigParam);
                        break;
                    case "cloth_price_legs_ghost":
                        setEquipmentInfoPrice(341, currentConfigParam);
                        break;
                    case "cloth_price_legs_mummy":
                        setEquipmentInfoPrice(337, currentConfigParam);
                        break;
                    case "cloth_price_legs_werwolf":
                        setEquipmentInfoPrice(338, currentConfigParam);
                        break;
                    case "cloth_price_legs_zombie":
                        setEquipmentInfoPrice(336, currentConfigParam);
                        break;
                    case "cloth_price_legs_deer":
                        setEquipmentInfoPrice(485, currentConfigParam);
                        break;
                    case "cloth_price_legs_elf":
                        setEquipmentInfoPrice(486, currentConfigParam);
                        break;
                    case "cloth_price_legs_krampus":
                        setEquipmentInfoPrice(482, currentConfigParam);
                        break;
                    case "cloth_price_legs_snowman":
                        setEquipmentInfoPrice(487, currentConfigParam);
                        break;
                    case "cloth_price_legs_dino":
                        setEquipmentInfoPrice(564, currentConfigParam);
                        break;
                    case "cloth_price_legs_alien":
                        setEquipmentInfoPrice(566, currentConfigParam);
                        break;

                    case "ad_before_starts":
                        // The ad pacing values that follow are copied as integers, each with its
                        // current value as the default.
                        RC.CoreDataSocial.AdBeforeStartsIteration = currentConfigParam.GetIntValue("value",
                                                                                                   RC.CoreDataSocial.
                                                                                                       AdBeforeStartsIteration);
                        break;
                    case "ad_before_hours":
                        RC.CoreDataSocial.AdBeforeHours = currentConfigParam.GetIntValue("value",
                                                                                         RC.CoreDataSocial.AdBeforeHours);
                        break;
                    case "ad_stopads_enabled":
                        // Only an exact 1 enables the flag. Any other number, or a parameter
                        // without 'value' (0 is passed as the default), disables it.
                        RC.CoreDataSocial.AdStopEnabled = currentConfigParam.GetIntValue("value",
                                                                                         0) == 1
                                                              ? true
                                                              : false;
                        break;
                    case "ad_timer":
                        // Integer copy with the current timer as default; no range is enforced
                        // here.
                        RC.CoreDataSocial.AdTimer = currentConfigParam.GetIntValue("value",
                                                                                   RC.CoreDataSocial.AdTimer);
                        break;
                    case "ad_warmup":
                        RC.CoreDataSocial.AdWarmup = currentConfigParam.GetIntValue("value",
                                                                                    RC.CoreDataSocial.AdWarmup);
                        break;
                    case "game_coins_rewardvideo_coef":
                        // Unlike the hundredths coefficients above, this one is stored directly as
                        // a float: 1.5 stays 1.5.
                        RC.CoreDataSocial.GameCoinsRewardvideoCoef = currentConfigParam.GetFloatValue("value",
                                                                                                      RC.
                                                                                                          CoreDataSocial.
                                                                                                          GameCoinsRewardvideoCoef);
                        break;
                    case "ad_video_checkpoint_prob":
                        // Integer copy; the value is not clamped to any probability range here.
                        RC.CoreDataSocial.AdVideoCheckpointProb = currentConfigParam.GetIntValue("value",
                                                                                                 RC.CoreDataSocial.
                                                                                                     AdVideoCheckpointProb);
                        break;
                    case "everyplay_enabled":
                        // Same exact-1 rule as ad_stopads_enabled, also with 0 as the default.
                        RC.CoreDataOptions.EveryplayIsEnable = currentConfigParam.GetIntValue("value",
                                                                                             0) == 1
                                                                   ? true
                                                                   : false;
                        break;
                    case "sync_enabled_android":
                        // The default here is 1, so a parameter lacking 'value' turns sync on,
                        // while any value other than 1 turns it off.
                        RC.SyncManager.IsSyncEnabled = currentConfigParam.GetIntValue("value", 1) == 1;
                        break;
                    case "tournament_enable_android":
                        // Same rule as sync: enabled by default, disabled by any value other than
                        // 1.
                        RC.GameModeTournament.IsEnable = currentConfigParam.GetIntValue("value", 1) == 1;
                        break;
                    case "ad_offer_when":
                        RC.CoreDataSocial.AdOfferWhen = currentConfigParam.GetIntValue("value",
                                                                                       RC.CoreDataSocial.AdOfferWhen);
                        break;
                    // (13) garage slots prices
                    case "garage_slot1_price":
                        // Garage slot prices are copied as integers, each with its current price
                        // as the default.
                        RC.UI.GarageController.GarageSlot1Price =
                            currentConfigParam.GetIntValue("value", RC.UI.GarageController.GarageSlot1Price);
                        break;
                    case "garage_slot2_price":
                        RC.UI.GarageController.GarageSlot2Price =
                            currentConfigParam.GetIntValue("value", RC.UI.GarageController.GarageSlot2Price);
                        break;
                    case "garage_slot3_price":
                        RC.UI.GarageController.GarageSlot3Price =
                            currentConfigParam.GetIntValue("value", RC.UI.GarageController.GarageSlot3Price);
                        break;
                    case "iap_carbonpack_options":
                        // Integer option copied with its current value as default.
                        RC.CoreDataShop.IapCarbonpackOptions = currentConfigParam.GetIntValue("value", RC.CoreDataShop.IapCarbonpackOptions);
                        break;
                    case "sector1":
                        // Each sector key passes its 1-based index, the integer 'value' and the
                        // float 'prob' sub-keys to Sectors.LoadConfigParam. No defaults are given
                        // here, so a missing sub-key gets whatever ConfigParametr returns without
                        // one.
                        RC.MiniGame.Sectors.LoadConfigParam(1, currentConfigParam.GetIntValue("value"), currentConfigParam.GetFloatValue("prob"));
                        break;
                    case "sector2":
                        RC.MiniGame.Sectors.LoadConfigParam(2, currentConfigParam.GetIntValue("value"), currentConfigParam.GetFloatValue("prob"));
                        break;
                    case "sector3":
                        RC.MiniGame.Sectors.LoadConfigParam(3, currentConfigParam.GetIntValue("value"), currentConfigParam.GetFloatValue("prob"));
                        break;
                    case "sector4":
                        RC.MiniGame.Sectors.LoadConfigParam(4, currentConfigParam.GetIntValue("value"), currentConfigParam.GetFloatValue("prob"));
                        break;
                    case "sector5":
                        RC.MiniGame.Sectors.LoadConfigParam(5, currentConfigParam.GetIntValue("value"), currentConfigParam.GetFloatValue("prob"));
                        break;
                    case "sector6":
                        RC.MiniGame.Sectors.LoadConfigParam(6, currentConfigParam.GetIntValue("value"), currentConfigParam.GetFloatValue("prob"));
                        break;
                    case "sector7":
                        RC.MiniGame.Sectors.LoadConfigParam(7, currentConfigParam.GetIntValue("value"), currentConfigParam.GetFloatValue("prob"));
                        break;
                    case "sector8":
                        RC.MiniGame.Sectors.LoadConfigParam(8, currentConfigParam.GetIntValue("value"), currentConfigParam.GetFloatValue("prob"));
                        break;
                    case "sector9":
                        RC.MiniGame.Sectors.LoadConfigParam(9, currentConfigParam.GetIntValue("value"), currentConfigParam.GetFloatValue("prob"));
                        break;
                    case "sector10":
                        RC.MiniGame.Sectors.LoadConfigParam(10, currentConfigParam.GetIntValue("value"), currentConfigParam.GetFloatValue("prob"));
                        break;
                    case "sector11":
                        RC.MiniGame.Sectors.LoadConfigParam(11, currentConfigParam.GetIntValue("value"), currentConfigParam.GetFloatValue("prob"));
                        break;
                    case "sector12":
                        RC.MiniGame.Sectors.LoadConfigParam(12, currentConfigParam.GetIntValue("value"), currentConfigParam.GetFloatValue("prob"));
                        break;
                    case "sector13":
                        RC.MiniGame.Sectors.LoadConfigParam(13, currentConfigParam.GetIntValue("value"), currentConfigParam.GetFloatValue("prob"));
                        break;
                    case "sector14":
                        RC.MiniGame.Sectors.LoadConfigParam(14, currentConfigParam.GetIntValue("value"), currentConfigParam.GetFloatValue("prob"));
                        break;
                    case "sector15":
                        RC.MiniGame.Sectors.LoadConfigParam(15, currentConfigParam.GetIntValue("value"), currentConfigParam.GetFloatValue("prob"));
                        break;
                    case "sector16":
                        RC.MiniGame.Sectors.LoadConfigParam(16, currentConfigParam.GetIntValue("value"), currentConfigParam.GetFloatValue("prob"));
                        break;
                    case "game_roulette_max_free_spins":
                        // The fallback is the constant 3, not the current setting, so a parameter
                        // without 'value' resets the maximum to 3.
                        RC.MiniGame.MiniGames.MaxCountOfSpins = currentConfigParam.GetIntValue("value", 3);
                        break;
                    case "roulette_hours":
                        // Replaces the whole list of spin times; the format is described at
                        // setRouletteTimeIntervalValue.
                        setRouletteTimeIntervalValue(currentConfigParam);
                        break;
                    case "challenge_tier1":
                        // Tiers 1 to 14 fall back to GetDefaultRewadOfTier rather than the current
                        // reward, so an entry without 'value' restores that tier's default.
                        RC.CoreData.GameModes.Moon.ChallengeData.SetRewardOfTier(1, currentConfigParam.GetIntValue("value", RC.ChallengeData.GetDefaultRewadOfTier(1)));
                        break;
                    case "challenge_tier2":
                        RC.CoreData.GameModes.Moon.ChallengeData.SetRewardOfTier(2, currentConfigParam.GetIntValue("value", RC.ChallengeData.GetDefaultRewadOfTier(2)));
                        break;
                    case "challenge_tier3":
                        RC.CoreData.GameModes.Moon.ChallengeData.SetRewardOfTier(3, currentConfigParam.GetIntValue("value", RC.ChallengeData.GetDefaultRewadOfTier(3)));
                        break;
                    case "challenge_tier4":
                        RC.CoreData.GameModes.Moon.ChallengeData.SetRewardOfTier(4, currentConfigParam.GetIntValue("value", RC.ChallengeData.GetDefaultRewadOfTier(4)));
                        break;
                    case "challenge_tier5":
                        RC.CoreData.GameModes.Moon.ChallengeData.SetRewardOfTier(5, currentConfigParam.GetIntValue("value", RC.ChallengeData.GetDefaultRewadOfTier(5)));
                        break;
                    case "challenge_tier6":
                        RC.CoreData.GameModes.Moon.ChallengeData.SetRewardOfTier(6, currentConfigParam.GetIntValue("value", RC.ChallengeData.GetDefaultRewadOfTier(6)));
                        break;
                    case "challenge_tier7":
                        RC.CoreData.GameModes.Moon.ChallengeData.SetRewardOfTier(7, currentConfigParam.GetIntValue("value", RC.ChallengeData.GetDefaultRewadOfTier(7)));
                        break;
                    case "challenge_tier8":
                        RC.CoreData.GameModes.Moon.ChallengeData.SetRewardOfTier(8, currentConfigParam.GetIntValue("value", RC.ChallengeData.GetDefaultRewadOfTier(8)));
                        break;
                    case "challenge_tier9":
                        RC.CoreData.GameModes.Moon.ChallengeData.SetRewardOfTier(9, currentConfigParam.GetIntValue("value", RC.ChallengeData.GetDefaultRewadOfTier(9)));
                        break;
                    case "challenge_tier10":
                        RC.CoreData.GameModes.Moon.ChallengeData.SetRewardOfTier(10, currentConfigParam.GetIntValue("value", RC.ChallengeData.GetDefaultRewadOfTier(10)));
                        break;
                    case "challenge_tier11":
                        RC.CoreData.GameModes.Moon.ChallengeData.SetRewardOfTier(11, currentConfigParam.GetIntValue("value", RC.ChallengeData.GetDefaultRewadOfTier(11)));
                        break;
                    case "challenge_tier12":
                        RC.CoreData.GameModes.Moon.ChallengeData.SetRewardOfTier(12, currentConfigParam.GetIntValue("value", RC.ChallengeData.GetDefaultRewadOfTier(12)));
                        break;
                    case "challenge_tier13":
                        RC.CoreData.GameModes.Moon.ChallengeData.SetRewardOfTier(13, currentConfigParam.GetIntValue("value", RC.ChallengeData.GetDefaultRewadOfTier(13)));
                        break;
                    case "challenge_tier14":
                        RC.CoreData.GameModes.Moon.ChallengeData.SetRewardOfTier(14, currentConfigParam.GetIntValue("value", RC.ChallengeData.GetDefaultRewadOfTier(14)));
                        break;
                    case "dc_maxlives":
                        // Fixed fallback of 3, as with the roulette spins, rather than the current
                        // maximum.
                        RC.CoreData.GameModes.Moon.Data.MaxAttempts = currentConfigParam.GetIntValue("value", 3);
                        break;
                    case "dc_life_spawntime_seconds":
                        // The float is stored without conversion or range check, with the current
                        // value as the default.
                        TimerPresets.Life_spawntime = currentConfigParam.GetFloatValue("value", TimerPresets.Life_spawntime);
                        break;
                    case "dc_life_price":
                        // The life price and its increment are separate integers, each defaulting
                        // to its current value.
                        RC.ChallengeData.LIFE_PRICE = currentConfigParam.GetIntValue("value",RC.ChallengeData.LIFE_PRICE);
                        break;
                    case "dc_life_priceadd":
                        RC.ChallengeData.LIFE_PRICEADD = currentConfigParam.GetIntValue("value",
                                                                                      RC.ChallengeData.LIFE_PRICEADD);
                        break;
                    // 'doc' was consumed by the first pass. This empty case keeps it out of the
                    // default branch, which would log it as unknown.
                    case "doc":
                        break;
                    default:
                        // Any unrecognised key throws so that the catch below reports it; the
                        // remaining parameters are still processed.
                        throw new System.Exception("Parametr key not found in the handler list");
                }
            } catch (System.Exception e)
            {
                // Warnings are logged and never rethrown, which is why the method's result does
                // not reflect failures of individual parameters.
                Debug.LogWarning("CoreDataConfigManager.LoadConfigParam : RC CoreDataLoader: problem of parsing param : " + currentConfigParam + "; " + e.Message);
            }
        }

        // Reached whenever the freshness check passed, regardless of how many parameters failed.
        configLoadSuccessfull = true;

        if (RC.UI.SplashDevMenu.isLogDebugInfo) Debug.Log("CoreDataConfigManager.LoadConfigParam : CoreDataConfigLoader: LoadConfigParam complete.");
        return configLoadSuccessfull;
    }

    /// <summary>
    /// Entry point for fetching the config. It returns early without a request while a round is
    /// being played or a car built, or when this analytics session already attempted a fetch.
    /// Otherwise it posts a request only if ConfigWasLoaded is false.
    /// </summary>
    public static void LoadParametrs()
    {
        if (RC.UI.SplashDevMenu.isLogDebugInfo) Debug.Log("CoreDataConfigManager.LoadParametrs : Start LoadParametrs");

        // Any of these states means play or car building is in progress, so the fetch is skipped
        // and ConfigWasLoaded is set to true. Because the flag stays true, later calls outside
        // these states also end at the 'already loaded' branch unless a failure callback has
        // cleared it.
        if (RC.CoreData.gameState == RC.CoreData.GameState.criticalAltitude || RC.CoreData.gameState == RC.CoreData.GameState.finish || RC.CoreData.gameState == RC.CoreData.GameState.fuelEmpty || RC.CoreData.gameState == RC.CoreData.GameState.gameRuning || RC.CoreData.gameState == RC.CoreData.GameState.pause || RC.CoreData.gameState == RC.CoreData.GameState.pilotDown || RC.CoreData.gameState == RC.CoreData.GameState.restart || RC.CoreData.gameState == RC.CoreData.GameState.restartFromCheckpoint || RC.CoreData.gameState == RC.CoreData.GameState.returnToGame || RC.CoreData.gameState == RC.CoreData.GameState.timeIsOwer || RC.CoreData.gameState == RC.CoreData.GameState.carBuild || RC.CoreData.gameState == RC.CoreData.GameState.startGame)
        {
            if (RC.UI.SplashDevMenu.isLogDebugInfo) Debug.Log("CoreDataConfigManager.LoadParametrs : profileCheck CoreData.gameState:" + RC.CoreData.gameState + " not loading new param!");
            ConfigWasLoaded = true;
            return;
        }

		// Without the session key this guard is skipped entirely, and only ConfigWasLoaded
		// decides.
		if (PlayerPrefs.HasKey("Analytics.sessionCount"))
		{
			// Example: the stored count is 5 and the field is 0, so they differ, the field becomes
			// 5 and the fetch proceeds. A second call in the same session finds 5 equal to 5 and
			// returns. The default of 1 is never used because HasKey was checked.
			if (currentSessionCounter == PlayerPrefs.GetInt("Analytics.sessionCount",1))
            {
				if (RC.UI.SplashDevMenu.isLogDebugInfo) Debug.Log("CoreDataConfigManager.LoadParametrs : CoreDataConfigManager.LoadParametrs not load currentSessionCounter equals oldSession: " + currentSessionCounter);
				ConfigWasLoaded = true;
				return;
			}
			// Recorded as soon as a fetch is about to be attempted, not when it succeeds; the
			// session check is not reached when the game-state check returned first.
			currentSessionCounter = PlayerPrefs.GetInt("Analytics.sessionCount",1);
		}

        if (!ConfigWasLoaded)
        {
            // The started event fires before the request object exists, so its subscribers run
            // synchronously before the post is created.
            LoadingConfigWasStarted.Invoke();
            loadParametrs();
        }
        else
        {
            if (RC.UI.SplashDevMenu.isLogDebugInfo) Debug.Log("CoreDataConfigManager.LoadParametrs : Config already loaded");
        }
    }

    /// <summary>
    /// Creates a POST request to DEFAULT_CONFIG_LINK through WWWManager and attaches both
    /// completion handlers. Which of the two runs is decided by WWWPost.
    /// </summary>
    private static void loadParametrs()
    {
        if (RC.UI.SplashDevMenu.isLogDebugInfo) Debug.Log("CoreDataConfigManager.loadParametrs : Start loading config from server: http://gameconfig.example/app.android");
        var post = RC.WWWManager.Instance.NewPOSTRequest(DEFAULT_CONFIG_LINK);
        // Each handler removes both subscriptions first, so whichever fires leaves the request
        // with no handlers from this class, and a second completion of the same request is not
        // handled.
        post.WWWResponse += wwwResponseCallback;
        post.WWWResponseWithError += wwwResponseErrorCallback;
    }

    /// <summary>
    /// Success handler. A response with an empty error is decrypted with DEFAULT_XOR_KEY, parsed
    /// into parameters and applied. A response carrying an error string instead marks the config as
    /// not loaded and reports false.
    /// </summary>
    private static void wwwResponseCallback(RC.WWWPost post, WWW www, Dictionary<string, string> specialData)
    {
        // Unsubscribed before any processing, so even an exception later in this method leaves no
        // handler attached to the request.
        post.WWWResponse -= wwwResponseCallback;
        post.WWWResponseWithError -= wwwResponseErrorCallback;

        if (RC.UI.SplashDevMenu.isLogDebugInfo) Debug.Log("CoreDataConfigManager.wwwResponseCallBack : Config server callback");

        var confisWasLoaded = false;

        // A null or empty error string is treated as a usable body; anything else goes to the
        // failure branch.
        if (string.IsNullOrEmpty(www.error)) //условие загрузки конфига
        {
            // Decryption and parsing run outside any try here, so an exception from them leaves
            // this method before ConfigWasLoaded or the complete event are updated.
            var configData = CryptUtils.DecryptString(www.bytes, DEFAULT_XOR_KEY);
            // LoadConfigParam returns false for a null result, so a parse that yields null is
            // reported as not applied.
            var gameSettings = ConfigParser.ParseStringToParametrs(configData);
            // forceLoad stays false, so the 'doc' timestamp decides whether the values are
            // applied.
            confisWasLoaded = LoadConfigParam(gameSettings);
            // Set to true even when LoadConfigParam rejected a stale config, because the server
            // did answer. The event argument is what tells the two outcomes apart.
            ConfigWasLoaded = true;
            LoadingConfigWasComplete.Invoke(confisWasLoaded);
            if (RC.UI.SplashDevMenu.isLogDebugInfo) Debug.Log("CoreDataConfigManager.wwwResponseCallBack : ConfigWasApply: " + confisWasLoaded);
            // Registers an alarm named CanLoadedNewConfig; the 2 * 60f argument evaluates to 120.
            RC.GlobalTimeCounter.AddNewAlarm("CanLoadedNewConfig", 2 * 60f, false);
        }
        else
        {
            // Clearing the flag lets the next LoadParametrs call post again.
            ConfigWasLoaded = false;
            // The session is not counted as loaded, so a later LoadParametrs tries again.
            currentSessionCounter = 0;
            // confisWasLoaded is still false in this branch, so listeners receive false.
            LoadingConfigWasComplete.Invoke(confisWasLoaded);
            Debug.LogWarning("CoreDataConfigManager.wwwResponseCallBack : Loader: Error when downloading config " + www.error);
        }
    }

    /// <summary>
    /// Handler for WWWResponseWithError. It does the same as the error branch of
    /// wwwResponseCallback: unsubscribes both handlers, clears the flag and session counter and
    /// reports false.
    /// </summary>
    private static void wwwResponseErrorCallback(RC.WWWPost post, WWW www, Dictionary<string, string> specialData)
    {
        post.WWWResponse -= wwwResponseCallback;
        post.WWWResponseWithError -= wwwResponseErrorCallback;
        // Both fields are reset, so the next LoadParametrs in the same session passes the session
        // check and the ConfigWasLoaded check and posts again.
        ConfigWasLoaded = false;
        currentSessionCounter = 0;
        LoadingConfigWasComplete.Invoke(false);
        Debug.LogWarning("CoreDataConfigManager.wwwResponseErrorCallback : Error when downloading config; " + www.error);
    }

    /// <summary>
    /// Persists every parameter as two parallel PlayerPrefs string arrays. Index i of fuseParamKey
    /// is the key, and index i of fuseParamValue is that parameter's ParametrsToString text.
    /// Setting torralioParam to 1 marks that a snapshot exists. A null list throws in the foreach;
    /// LoadConfigParam checks for null before calling.
    /// </summary>
    public static void SaveTorralioParam(List<ConfigParametr> gameParam)
    {
        var fuseParamKey = new List<string>();
        var fuseParamValue = new List<string>();

        // Order follows the incoming list, and duplicate keys are kept as separate entries, so the
        // two arrays always have the same length.
        foreach (var configParametr in gameParam)
        {
            fuseParamKey.Add(configParametr.Key);
            fuseParamValue.Add(configParametr.ParametrsToString());
        }

        PlayerPrefsX.SetStringArray("fuseParamKey", fuseParamKey.ToArray());
        PlayerPrefsX.SetStringArray("fuseParamValue", fuseParamValue.ToArray());
        // Set after both arrays are written, so the flag is never set without the arrays.
        PlayerPrefs.SetInt("torralioParam", 1);

        if (RC.UI.SplashDevMenu.isLogDebugInfo) Debug.Log("CoreDataConfigManager.SaveTorralioParam : ConfigParser: SaveTorralioParam complete.");
    }
    
    /// <summary>
    /// Reads 'value' as hours separated by '|' and rebuilds TimerPresets.SpinsTimes as DateTime
    /// values that carry only that hour on one fixed day. Example: "9|15|21" yields three entries
    /// with hours 9, 15 and 21, while "9|x|21" yields two, since "x" fails to parse.
    /// </summary>
    private static void setRouletteTimeIntervalValue(ConfigParametr param)
    {
        string timesStr = param.GetStringValue("value", string.Empty);
        // An empty or missing value returns before Clear, so the previous spin times stay in
        // place.
        if (timesStr.Equals(string.Empty)) return;

        // Spaces are not trimmed here; int.TryParse accepts leading and trailing white space, so
        // "9 | 15" still parses both hours.
        string[] times = timesStr.Split('|');
        if (times.Length <= 0) return;

        // The list is cleared before parsing, so a value whose entries all fail to parse leaves it
        // empty.
        TimerPresets.SpinsTimes.Clear();
        for (int i = 0; i < times.Length; i++)
        {
            int timeHour;
            // DateTime(0) marks an entry that did not parse; only entries that replaced it are
            // added. Hour 0 still produces a distinct date and is kept.
            var timeDateTime = new System.DateTime(0);
            // An integer outside 0 to 23 makes the DateTime constructor throw. The exception
            // reaches LoadConfigParam's catch after the earlier hours were added, so the list
            // keeps only the entries before the bad one.
            if (int.TryParse(times[i], out timeHour)) timeDateTime = new System.DateTime(2000, 1, 1, timeHour, 0, 0);
            if (timeDateTime != new System.DateTime(0)) TimerPresets.SpinsTimes.Add(timeDateTime);
        }
    }

    /// <summary>
    /// Creates a default LevelProp for a level not yet configured, then overwrites cost, gravity,
    /// menu position and both completion awards. They come from the sub-keys price, gravity, pos,
    /// award1 and awardN, each with the level's current value as its default.
    /// </summary>
    private static void setConfigForLevel(Level.LevelName levelName, ConfigParametr param)
    {
        if (!RC.CoreDataShop.LevelsConfig.ContainsKey(levelName)) RC.CoreDataShop.LevelsConfig.Add(levelName, new RC.DataItem.LevelProp());

        // The values read below use the entry's current fields as defaults, so a newly created
        // entry falls back to whatever LevelProp's constructor set.
        var levelConf = RC.CoreDataShop.LevelsConfig[levelName];
        levelConf.Cost = param.GetIntValue("price", levelConf.Cost);
        levelConf.GravityForce = param.GetFloatValue("gravity", levelConf.GravityForce);
        levelConf.LevelPositionInMenu = param.GetIntValue("pos", levelConf.LevelPositionInMenu);
        levelConf.AwardForFirstComplete = param.GetIntValue("award1", levelConf.AwardForFirstComplete);
        levelConf.AwardForComplete = param.GetIntValue("awardN", levelConf.AwardForComplete);

        // Stored back under the same key, so the update lands in the dictionary whether LevelProp
        // is a reference type or a value type.
        RC.CoreDataShop.LevelsConfig[levelName] = levelConf;
    }

    //пример "part_upgrades_frame": { "u1":50, "u2":100, "u3":501, "u4":501}
    private static List<int> getPricesList(ConfigParametr param)
    {
        // Builds a price list from sub-keys named 'u' followed by a 1-based number. With the
        // sub-keys of the example above, u1 to u4 give the four-item list [50, 100, 501, 501]. The
        // list is sized by counting matching keys, then each uN writes index N-1.
        var allSubKeys = param.GetAllSubKeys();
        var upgradeCount = 0;

        foreach (var subKey in allSubKeys)
        {
            var upgradeNumber = 0;
            // Keys such as upgrade_coef start with 'u' but the rest is not a number, so they are
            // not counted; a bare "u" fails TryParse as well.
            if (subKey.StartsWith(@"u") && int.TryParse(subKey.Substring(1), out upgradeNumber)) upgradeCount++;
        }

        var prices = new List<int>(upgradeCount);
        // Pre-filled with zeros so the uN entries can be written by index in any order in which
        // the sub-keys arrive.
        prices.AddRange(System.Linq.Enumerable.Repeat(0, upgradeCount)); //создаем лист забитый нулевыми значениями

        foreach (var subKey in allSubKeys)
        {
            // Skipped explicitly; the TryParse check below would also reject it.
            if ("upgrade_coef".Equals(subKey))
            {
                continue;
            }
            var upgradeNumber = 0;
            // Numbering has to run without gaps from 1. With only u1 and u3 the list has two slots
            // and u3 writes index 2, which throws and is logged by LoadConfigParam's catch. u0
            // fails the same way with index -1.
            if (subKey.StartsWith(@"u") && int.TryParse(subKey.Substring(1), out upgradeNumber)) prices[upgradeNumber - 1] = param.GetPriceValue(subKey);
        }
        // With no uN sub-keys an empty list is returned.
        return prices;
    }

    /// <summary>
    /// Prices run first because setPartPrices is what adds an unknown part to AllParts, and
    /// setPartPropertiesInfo ends by writing to that entry through the indexer.
    /// </summary>
    private static void setPartInfo(RC.CoreDataShop.PartType partType, ConfigParametr param)
    {
        setPartPrices(partType, param);
        setPartPropertiesInfo(partType, param);
    }

    private static void setPartPrices(RC.CoreDataShop.PartType partType, ConfigParametr param)
    {
        // A list that fails to build throws here, before AllParts is touched, so a part seen for
        // the first time is not created from a broken entry.
        var priceList = getPricesList(param);

        // A new part is built by the PartData constructor from the price list with COINS as
        // currency. An existing part keeps its other data and only has its prices and first
        // non-zero price replaced.
        if (!RC.CoreDataShop.AllParts.ContainsKey(partType)) RC.CoreDataShop.AllParts.Add(partType, new RC.DataItem.PartData(partType, priceList, RC.Currency.CurrencyType.COINS));
        else
        {
            RC.CoreDataShop.AllParts[partType].Prices = priceList;
            // A sorted copy is used so that the stored Prices keep their upgrade order.
            var sortedPricesList = new List<int>(priceList);
            sortedPricesList.Sort();
            // Smallest positive price, or 0 when every price is zero or the list is empty.
            // Example: [0, 100, 50] sorts to [0, 50, 100] and gives 50.
            var firstNotNullPrice = System.Linq.Enumerable.FirstOrDefault(sortedPricesList, price => price > 0);
            RC.CoreDataShop.AllParts[partType].FirstNotNullPrice = firstNotNullPrice;
        }
    }

    /// <summary>
    /// Replaces the upgrade price list of a known part. For a part not in AllParts the parameter is
    /// ignored without a log entry, although getPricesList has already run and can still throw.
    /// </summary>
    private static void setPartUpgradePrices(RC.CoreDataShop.PartType partType, ConfigParametr param)
    {
        var upPrice = getPricesList(param);
        if (RC.CoreDataShop.AllParts.ContainsKey(partType)) RC.CoreDataShop.AllParts[partType].UpgradePrices = upPrice;
    }

    /// <summary>
    /// Copies localisation codes from the sub-keys 'Name', 'Short description' and 'Long
    /// description' onto the part. It starts from a fresh PartData when the part is unknown and
    /// keeps the current codes for sub-keys that are absent.
    /// </summary>
    private static void setPartAnnotation(RC.CoreDataShop.PartType partType, ConfigParametr param)
    {
        var prop = new RC.DataItem.PartData();
        if (RC.CoreDataShop.AllParts.ContainsKey(partType)) prop = RC.CoreDataShop.AllParts[partType];

        prop.LocalizationCodeName = param.GetStringValue("Name", prop.LocalizationCodeName);
        prop.LocalizationCodeAnnotation = param.GetStringValue("Short description", prop.LocalizationCodeAnnotation);
        prop.LocalizationCodeFullAnnotation = param.GetStringValue("Long description",
                                                                   prop.LocalizationCodeFullAnnotation);
        // Written back under partType whether the PartData came from AllParts or was created
        // above.
        RC.CoreDataShop.AllParts[partType] = prop;
    }

    /// <summary>
    /// Merges up to five property descriptions into the part's property list; only sub-keys present
    /// in the parameter change anything. The Consumption property is read from the sub-key
    /// "Comsumption", so the config has to use that spelling.
    /// </summary>
    private static void setPartPropertiesInfo(RC.CoreDataShop.PartType partType, ConfigParametr param)
    {
        // A part missing from AllParts starts from an empty list, but the final assignment indexes
        // AllParts, so the part must already exist. setPartInfo ensures this by running
        // setPartPrices first.
        var partProperties = new List<RC.DataItem.PartPropertyInfo>();
        if (RC.CoreDataShop.AllParts.ContainsKey(partType)) partProperties = RC.CoreDataShop.AllParts[partType].AllPartsPropertiesInfo;

        // Each call passes on the list that the previous one returned, so all five merges
        // accumulate into one list.
        partProperties = addProperty(partProperties, RC.DataItem.PartPropertyInfo.PartPropertyInfoType.Durability, "Durability", param);
        partProperties = addProperty(partProperties, RC.DataItem.PartPropertyInfo.PartPropertyInfoType.Mass, "Mass", param);
        partProperties = addProperty(partProperties, RC.DataItem.PartPropertyInfo.PartPropertyInfoType.Consumption, "Comsumption", param);
        partProperties = addProperty(partProperties, RC.DataItem.PartPropertyInfo.PartPropertyInfoType.Capacity, "Capacity", param);
        partProperties = addProperty(partProperties, RC.DataItem.PartPropertyInfo.PartPropertyInfoType.Power, "Power", param);
        RC.CoreDataShop.AllParts[partType].AllPartsPropertiesInfo = partProperties;
    }

    /// <summary>
    /// Returns the list unchanged when paramKey is absent. Otherwise it parses the sub-key text
    /// into a PartPropertyInfo of the given type, lets SetPropertyInfo merge it, and returns
    /// whatever list that gives back.
    /// </summary>
    private static List<RC.DataItem.PartPropertyInfo> addProperty(List<RC.DataItem.PartPropertyInfo> properties, RC.DataItem.PartPropertyInfo.PartPropertyInfoType propertyInfoType, string paramKey, ConfigParametr param)
    {
        if (param.HasSubKey(paramKey))
        {
            // The empty-string default is never used in practice, because HasSubKey was checked
            // just before.
            var newProperty = RC.DataItem.PartPropertyInfo.ParseFromString(propertyInfoType, param.GetStringValue(paramKey, string.Empty));
            properties = RC.DataItem.PartPropertyInfo.SetPropertyInfo(properties, newProperty);
        }
        return properties;
    }

    /// <summary>
    /// Sets an equipment item's price from the 'price' sub-key, with the current price as the
    /// default. An id the collection does not hold throws, and LoadConfigParam's catch logs it.
    /// </summary>
    private static void setEquipmentInfoPrice(int equipmentId, ConfigParametr param)
    {
        RC.CoreDataShop.AllEquipComplect[equipmentId].Price = param.GetPriceValue("price", RC.CoreDataShop.AllEquipComplect[equipmentId].Price);
    }

    /// <summary>
    /// Cockpits are equipment items that also carry a mass limit. The price is set through
    /// setEquipmentInfoPrice first, then 'masslimit' is read as a float with the current limit as
    /// its default.
    /// </summary>
    private static void setCockpitInfo(int equipmentId, ConfigParametr param)
    {
        setEquipmentInfoPrice(equipmentId, param);
        // Runs only if the price update did not throw, so a bad id leaves both fields untouched.
        RC.CoreDataShop.AllEquipComplect[equipmentId].MassLimit = param.GetFloatValue("masslimit", RC.CoreDataShop.AllEquipComplect[equipmentId].MassLimit);
    }
}
