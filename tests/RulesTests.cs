/*
 * The rules that need no scene: saving and loading, PlayerPrefsManager, the number and colour
 * helpers, Chinese numbers, aspect ratio bands and the theme fallback.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class RulesTests
{
    [Fact]
    public void SaveGameSystemGivesBackWhatItSaved()
    {
        using var game = new Game();
        var save = new MainSave { score = 120, multiplier = 3, UndoCount = 2, CurrentLevel = 4, XPCount = 17, Version = 1 };
        // The slots include a null and an empty string, so both kinds of empty entry must come
        // back as saved.
        save.slots = new[] { ",1,2", null, string.Empty, ",5" };
        save.PowerupPoints = new[] { 1, 2, 3, 4, 5 };
        SaveGameSystem.SaveGame(save, "MainSave");

        // LoadGame returns an object, which is cast back to MainSave.
        var loaded = (MainSave)SaveGameSystem.LoadGame("MainSave");

        Assert.Equal((120, 3, 2, 4, 17, 1), (loaded.score, loaded.multiplier, loaded.UndoCount, loaded.CurrentLevel, loaded.XPCount, loaded.Version));
        Assert.Equal(save.slots, loaded.slots);
        Assert.Equal(save.PowerupPoints, loaded.PowerupPoints);
        Assert.True(SaveGameSystem.DoesSaveGameExist("MainSave"));
        // Existence is checked per name, and only MainSave was written in this fresh data folder.
        Assert.False(SaveGameSystem.DoesSaveGameExist("FirstUndo"));
    }

    [Fact]
    public void PlayerPrefsManagerWritesScoresOnlyInRegularMode()
    {
        using var game = new Game();
        // In challenge mode the three setters store nothing and the getters return 0. Only regular
        // mode keeps score, high score and multiplier.
        Global.GameMode = Global.eGameMode.challenge;
        PlayerPrefsManager.SetScore(5);
        PlayerPrefsManager.SetHighScore(6);
        PlayerPrefsManager.SetMultiplier(7);
        Assert.Equal((0, 0, 0), (PlayerPrefsManager.GetScore(), PlayerPrefsManager.GetHighScore(), PlayerPrefsManager.GetMultiplier()));

        Global.GameMode = Global.eGameMode.regular;
        PlayerPrefsManager.SetScore(5);
        PlayerPrefsManager.SetHighScore(6);
        PlayerPrefsManager.SetMultiplier(7);
        Assert.Equal((5, 6, 7), (PlayerPrefsManager.GetScore(), PlayerPrefsManager.GetHighScore(), PlayerPrefsManager.GetMultiplier()));

        // The unlocked themes and completed challenges are stored whatever the mode.
        PlayerPrefsManager.SetUnlockedThemes(new List<string> { "a", "b" });
        PlayerPrefsManager.SetCompletedChallenge(new List<string> { "c" });
        Assert.Equal(new[] { "a", "b" }, PlayerPrefsManager.GetUnlockedThemes());
        Assert.Equal(new[] { "c" }, PlayerPrefsManager.GetCompletedChallenges());
    }

    [Theory]
    [InlineData(9999, "9999")]
    [InlineData(10000, "10.00K")]
    [InlineData(999999, "1,000.00K")]
    [InlineData(1000000, "1.00M")]
    [InlineData(1000000000, "1.00B")]
    public void ToDisplayShortensAtEachThreshold(int value, string shown)
    {
        // Values below 10000 are shown whole. From 10000 the value is divided by 1000 and shown
        // with two places and a K, so 999999 rounds to "1,000.00K" and is not shown as M. M starts
        // at exactly 1000000, and B at 1000000000.
        Assert.Equal(shown, value.ToDisplay());
    }

    [Fact]
    public void FloatToDisplayKeepsMorePlacesForMillionsAndBillions()
    {
        // A float below the K threshold is rounded to a whole number: 9.6 becomes "10". Millions
        // keep three places and billions four.
        Assert.Equal("10", 9.6f.ToDisplay());
        Assert.Equal("1.500M", 1500000f.ToDisplay());
        Assert.Equal("2.0000B", 2000000000f.ToDisplay());
    }

    [Fact]
    public void HexAndColorConvertBothWays()
    {
        // Six hex digits are read as RGB with alpha 1. Text that cannot be parsed gives
        // Color.clear. ColorToHex writes eight digits, with alpha as FF.
        Assert.Equal(new Color(1, 0, 0, 1), "FF0000".HexToColor());
        Assert.Equal(Color.clear, "nothex".HexToColor());
        Assert.Equal("336699FF", "336699".HexToColor().ColorToHex());
    }

    [Theory]
    [InlineData(7, "七")]
    [InlineData(10, "一十")]
    [InlineData(2048, "二千零四十八")]
    [InlineData(10005, "一万零五")]
    [InlineData(130000, "一十三万")]
    public void ChineseNumbersSpellOut(int number, string chinese)
    {
        // Ten is written with a leading one as "一十". A run of zero digits inside the number is
        // written as a single 零, as in 2048 and 10005. 130000 is grouped by 万.
        Assert.Equal(chinese, ChineseNumbers.GetString(number));
    }

    [Theory]
    [InlineData(0.46f, AspectRatioX.AspectRatio.Aspect9by19_5)]
    [InlineData(0.48f, AspectRatioX.AspectRatio.Aspect9by19)]
    [InlineData(0.5f, AspectRatioX.AspectRatio.Aspect9by18)]
    [InlineData(0.5625f, AspectRatioX.AspectRatio.Aspect9by16)]
    [InlineData(0.7f, AspectRatioX.AspectRatio.Aspect9by16Nav)]
    [InlineData(0.75f, AspectRatioX.AspectRatio.Aspect3by4)]
    [InlineData(1f, AspectRatioX.AspectRatio.Aspect5by4)]
    [InlineData(1.4f, AspectRatioX.AspectRatio.Aspect4by3)]
    [InlineData(1.6f, AspectRatioX.AspectRatio.Aspect16by10)]
    [InlineData(1.78f, AspectRatioX.AspectRatio.Aspect16by9)]
    public void AspectRatioBands(float ratio, AspectRatioX.AspectRatio band)
    {
        // The ratio is width over height, and each value falls into one band. For example, 0.5625
        // is exactly 9/16, while 0.7 lands in the 9:16 band with a navigation bar.
        Assert.Equal(band, AspectRatioX.GetAspectRatio(ratio));
    }

    [Fact]
    public void AspectSettingsWithoutTheRatioNorNineBySixteenTakeTheirFirstEntry()
    {
        // The settings hold only a 9:19.5 entry. Asking for 4:3 finds neither that ratio nor a
        // 9:16 entry, so the first entry is returned.
        var settings = ScriptableObject.CreateInstance<AspectRatioSettings>();
        var only = new AspectRatioSettings.AspectDatum { aspectRatio = AspectRatioX.AspectRatio.Aspect9by19_5, cameraSize = 8.2f };
        settings.AspectRatioData = new List<AspectRatioSettings.AspectDatum> { only };
        Assert.Equal(only, settings.GetAspectRatioDatum(AspectRatioX.AspectRatio.Aspect4by3));
    }

    [Fact]
    public void ThemeSettingsFallBackToTheDefaultTheme()
    {
        using var game = new Game();
        // Register makes ThemeSettings loadable through Resources.Load. A UID that matches no
        // theme gives the Classic default.
        Assets.Register();
        var settings = Resources.Load<ThemeSettings>("ThemeSettings");
        Assert.Equal("Halloween", settings.GetTheme("theme-halloween").ThemeName);
        Assert.Equal("Classic", settings.GetTheme("no-such-theme").ThemeName);
    }
}
