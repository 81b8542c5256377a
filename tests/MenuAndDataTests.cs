/*
 * Tests for the garage, the lottery pool, the menu plane button, the notch offsetter and
 * level-info registration. Each test builds a component on an inactive object, sets its private
 * fields through Game.Set, activates it and then advances frames with Engine. Static prices and
 * screen sizes are saved before a test changes them and written back in finally, so later tests
 * start from the earlier values.
 */
using System;
using System.Collections.Generic;
using RC.Currency;
using RC2;
using RC2.UI;
using TORVATIA;
using TORVATIA.Level;
using TORVATIA.MiniGame;
using TORVATIA.UI;
using UnityEngine;
using Xunit;

public class GarageTests
{
    /// <summary>
    /// The slots are created and assigned to slot1..slot3 while the garage is inactive, so its
    /// enable logic sees them. The caller's array is filled so the test can read each slot's text.
    /// </summary>
    private static GarageController NewGarage(GarageSlot[] slots)
    {
        GarageController garage = Game.Inactive<GarageController>();
        for (int i = 0; i < 3; i++)
        {
            slots[i] = new GameObject("Slot" + (i + 1)).AddComponent<GarageSlot>();
            Game.Set(garage, "slot" + (i + 1), slots[i]);
        }
        garage.gameObject.SetActive(true);
        return garage;
    }

    private static string Price(GarageSlot slot)
    {
        // CommittedText is the text the mesh last applied, not a pending change.
        return slot.GetComponent<tk2dTextMesh>().CommittedText;
    }

    [Fact]
    public void EachOpenShowsTheCurrentPricesAndStartMakesTheYesNoBox()
    {
        Game.Fresh();
        GarageSlot[] slots = new GarageSlot[3];
        int[] saved = { GarageController.GarageSlot1Price, GarageController.GarageSlot2Price, GarageController.GarageSlot3Price };
        try
        {
            GarageController.GarageSlot1Price = 1200;
            GarageController.GarageSlot2Price = 3400;
            GarageController.GarageSlot3Price = 56000;
            GarageController garage = NewGarage(slots);
            Engine.Step();

            Assert.Equal(new[] { "1 200", "3 400", "56 000" }, Array.ConvertAll(slots, Price));
            Assert.NotNull(garage.yesNoMessageBox);
            Assert.Equal(new Vector3(0, 1, -21), garage.yesNoMessageBox.transform.position);

            garage.gameObject.SetActive(false);
            GarageController.GarageSlot2Price = 7000;
            garage.gameObject.SetActive(true);
            Assert.Equal("7 000", Price(slots[1]));
        }
        finally
        {
            GarageController.GarageSlot1Price = saved[0];
            GarageController.GarageSlot2Price = saved[1];
            GarageController.GarageSlot3Price = saved[2];
        }
    }

    [Fact]
    public void InstanceFindsTheSceneGarageAgainAfterItWasDestroyed()
    {
        Game.Fresh();
        GarageController first = NewGarage(new GarageSlot[3]);
        Assert.Same(first, GarageController.Instance);

        UnityEngine.Object.Destroy(first.gameObject);
        Engine.Step();
        GarageController second = NewGarage(new GarageSlot[3]);

        Assert.Same(second, GarageController.Instance);
    }
}

public class LotteryPoolTests
{
    /// <summary>
    /// Prize i is worth 100 × (i + 1) coins. A true status marks a prize as used, and the pool's
    /// count equals the number of statuses.
    /// </summary>
    private static LotteryPool Pool(params bool[] statuses)
    {
        List<LotteryPrize> prizes = new List<LotteryPrize>();
        for (int i = 0; i < statuses.Length; i++)
        {
            prizes.Add(new LotteryPrize(new CurrencyItem(100 * (i + 1), CurrencyType.COINS)));
        }
        LotteryPool pool = new LotteryPool(1, prizes, statuses.Length);
        pool.PoolPrizeStatusList.AddRange(statuses);
        return pool;
    }

    [Fact]
    public void DrawsTheUnusedPrizeAndRemembersItsIndex()
    {
        Game.Fresh();
        // Only index 1 is unused, so the random draw has a single possible result.
        LotteryPool pool = Pool(true, false, true);
        LotteryPoolData.CurrentPoolValue = pool;

        LotteryPrize prize = pool.GetRandomUnusedRealPrize();

        Assert.Same(pool.poolPrizeList[1], prize);
        Assert.Equal(1, LotteryPoolData.CurrentPoolValue.poolRealPrizeIndex);
        Assert.Equal(1, PlayerPrefs.GetInt("LotteryPoolRealPrizeIndex", -1));
        // Assigning a new pool keeps the real-prize index at 1, the value also saved in
        // PlayerPrefs.
        LotteryPoolData.CurrentPoolValue = Pool(false, false, false);
        Assert.Equal(1, LotteryPoolData.CurrentPoolValue.poolRealPrizeIndex);
    }

    [Theory]
    [InlineData(new bool[0])]
    [InlineData(new[] { true, true })]
    public void NoUnusedPrizeGivesNull(bool[] statuses)
    {
        Game.Fresh();
        LotteryPool pool = Pool(statuses);
        LotteryPoolData.CurrentPoolValue = pool;

        Assert.Null(pool.GetRandomUnusedRealPrize());
        Assert.Equal(-1, pool.poolRealPrizeIndex);
        Assert.Equal(-1, PlayerPrefs.GetInt("LotteryPoolRealPrizeIndex", -1));
    }
}

public class MenuPlaneTests
{
    /// <summary>
    /// counts[0] counts onDown calls and counts[1] counts onUp calls. The open/close animation is
    /// attached before activation so the plane finds it on enable.
    /// </summary>
    private static RC2StandartPlane Plane(int[] counts)
    {
        RC2StandartPlane plane = Game.Inactive<RC2StandartPlane>();
        DOEOpeningClosing animation = plane.gameObject.AddComponent<DOEOpeningClosing>();
        Game.Set(plane, "openCloseAnimation", animation);
        Game.Get<UnityEngine.Events.UnityEvent>(plane, "onDown").AddListener(() => counts[0]++);
        Game.Get<UnityEngine.Events.UnityEvent>(plane, "onUp").AddListener(() => counts[1]++);
        plane.gameObject.SetActive(true);
        return plane;
    }

    [Fact]
    public void EnterExitAnimateAndATouchRaisesEventsAndPlaysTheClickSound()
    {
        Game.Fresh();
        AudioManager.PlayAudio();
        int[] counts = new int[2];
        RC2StandartPlane plane = Plane(counts);
        plane.clickType = AudioManager.ClipNameID.UI_LevelEndFail;

        plane.OnEnter();
        Engine.Run(0.2f);
        Assert.Equal(1.1f, plane.transform.localScale.x, 3);
        plane.OnExit();
        Engine.Run(0.2f);
        Assert.Equal(1f, plane.transform.localScale.x, 3);

        plane.GetComponent<tk2dUIItem>().SimulateClick();
        Assert.Equal(new[] { 1, 1 }, counts);
        Assert.Equal(AudioManager.ClipNameID.UI_LevelEndFail, AudioManager.LastPlayedFx);
    }

    [Fact]
    public void DisablingAndEnablingDoesNotStackHandlers()
    {
        Game.Fresh();
        int[] counts = new int[2];
        RC2StandartPlane plane = Plane(counts);

        plane.gameObject.SetActive(false);
        plane.gameObject.SetActive(true);
        plane.GetComponent<tk2dUIItem>().SimulateClick();

        Assert.Equal(new[] { 1, 1 }, counts);
    }
}

public class IPhoneXOffsetterTests
{
    [Theory]
    [InlineData("Left", 2436f, 6.32f)]
    [InlineData("Right", 2436f, 3.68f)]
    [InlineData("Left", 1920f, 5f)]
    public void StartShiftsBySideOnNotchedScreens(string side, float screenWidth, float expectedX)
    {
        Game.Fresh();
        float savedWidth = CameraConfig.ScreenWidth;
        try
        {
            CameraConfig.ScreenWidth = screenWidth;
            CameraConfig.ScreenHeight = 1080f;
            iPhoneXOffsetter offsetter = Game.Inactive<iPhoneXOffsetter>();
            // Side is a private nested enum, so its value is parsed by name through reflection.
            Type sideType = typeof(iPhoneXOffsetter).GetNestedType("Side", System.Reflection.BindingFlags.NonPublic);
            Game.Set(offsetter, "_side", Enum.Parse(sideType, side));
            offsetter.transform.localPosition = new Vector3(5f, 2f, 0f);
            offsetter.gameObject.SetActive(true);
            Engine.Step();

            Assert.Equal(expectedX, offsetter.transform.localPosition.x, 3);
            Assert.Equal(2f, offsetter.transform.localPosition.y);
        }
        finally
        {
            CameraConfig.ScreenWidth = savedWidth;
        }
    }
}

public class LevelInfoTests
{
    [Fact]
    public void ALevelPrefabRegistersItsAwardsPartsExperienceAndCandy()
    {
        Game.Fresh();
        Type rc2Info = typeof(RC2StandartPlane).Assembly.GetType("RC2.LevelInfo");
        LevelInfo prefab = (LevelInfo)Engine.CreatePrefab("Level").AddComponent(rc2Info);
        Game.Set(prefab, "levelName", LevelName.Mars);
        Game.Set(prefab, "awardForFirstCompleteCount", 50);
        Game.Set(prefab, "awardForFirstCompleteCurrType", CurrencyType.CRYSTALS);
        Game.Set(prefab, "awardForCompleteCount", 300);
        Game.Set(prefab, "expCoeff", 0.5f);
        Game.Set(prefab, "numberOfCandy", 7);

        UnityEngine.Object.Instantiate(prefab);

        LevelInfo info = CoreDataShop.AllLevelsInfo[LevelName.Mars];
        Assert.NotSame(prefab, info);
        Assert.Equal(50, info.AwardForFirstComplete.Money);
        Assert.Equal(CurrencyType.CRYSTALS, info.AwardForFirstComplete.CurrencyType);
        Assert.Equal(300, info.AwardForComplete.Money);
        // The first-complete award keeps its set currency, crystals, while the complete award is
        // in coins.
        Assert.Equal(CurrencyType.COINS, info.AwardForComplete.CurrencyType);
        // With expCoeff 0.5, 123 meters give 61.5, which comes back as 61.
        Assert.Equal(61, info.getExpByMeters(123f));
        info.ExcludeParts = null;
        // Assigning null to ExcludeParts reads back as an empty collection.
        Assert.Empty(info.ExcludeParts);
        Assert.Equal(7, Game.Get<int>(info, "numberOfCandy"));
    }
}
