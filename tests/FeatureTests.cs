/*
 * Drives the whole game as a player would and checks what GameController shows, what User and Map
 * hold, what was saved under GameConfig.PREF_USER and what was printed. Act runs two seconds of
 * game time after each line, while a bare Program.Act stops mid-animation, which lets tests catch
 * sliding tiles or an open fade. Tests whose progress must outlive a restart pass a temp prefs
 * file to Start, write it with Engine.Quit and delete it at the end.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using GooglePlayGames;
using UnityEngine;
using Xunit;

public class FeatureTests : GameTest
{
    [Fact]
    public void StartOpensTheMenuOnTheSavedThemeAndUnlocksOwnedSkus()
    {
        // Both Starts use this file, so what Engine.Quit writes after the first session is what
        // the second one loads.
        string prefs = Path.GetTempFileName();
        Start(prefs);
        User.Instance.themeOpen[2] = 1;
        User.Instance.AddGold(120);
        User.Instance.currentTheme = 2;
        User.Instance.UpdatePlayData(1, 300, 5);
        Engine.Quit();
        // Owned marks the witch SKU as bought before the second Start, so theme 3 opens without a
        // purchase and its banner shows the plain sprite name.
        AndroidJavaObject.Owned.Add(GameConfig.SKU_WITCH);

        Start(prefs);

        Assert.True(game.menuObject.activeSelf);
        Assert.Equal(2, game.themeIdx);
        Assert.True(game.banners[2].borderObj.activeSelf);
        // The last argument of UpdatePlayData(1, 300, 5) comes back as the menu's level count out
        // of 12.
        Assert.Equal("5/12", game.menuLevelText.text);
        Assert.Equal("300", game.bestScoreText.text);
        Assert.Equal("120", game.goldText.text);
        Assert.Equal(1, User.Instance.themeOpen[3]);
        Assert.Equal("banner3", Sprite(game.banners[3].gameObject));
        File.Delete(prefs);
    }

    [Fact]
    public void BannerClickSelectsItsThemeAndComingSoonFades()
    {
        Start();
        // Theme 1 is still closed, so selecting it turns play into buy with its 3000 price, and
        // the banner shows its " 1" sprite.
        Act("banner1.OnClick");
        Assert.True(game.banners[1].borderObj.activeSelf);
        Assert.False(game.banners[0].borderObj.activeSelf);
        Assert.Equal("buy", Sprite(game.playSprite.gameObject));
        Assert.Equal("3000", game.menuGoldText.text);
        Assert.Equal("banner1 1", Sprite(game.banners[1].gameObject));

        // The bare Program.Act lets the test sample the coming-soon notice half a second in and
        // again after two seconds, when it has closed.
        Program.Act("OnStoryClick -1");
        Engine.Run(0.5f);
        Assert.True(game.commingObj.activeSelf);
        Assert.False(game.playSprite.gameObject.activeSelf);
        Engine.Run(1.5f);
        Assert.False(game.commingObj.activeSelf);
    }

    [Fact]
    public void PlayClosesTheMenuAndLaysTwoTiles()
    {
        Play();
        Assert.False(game.menuObject.activeSelf);
        Assert.Equal(2, TileCount());
        Assert.Equal(MAP_STATE.WAIT, Map.Instance.state);
    }

    [Fact]
    public void ArrowKeySlidesAndMergesThenScoresAndAddsATile()
    {
        Play();
        // Row 0's two 2s merge into one 3 at the left edge, and row 1's lone 1 slides across the
        // whole row.
        SetBoard(". 2 . 2", ". . . 1");
        Key(KeyCode.LeftArrow);
        Assert.Equal("3 . . .", Row(0));
        Assert.Equal("1 . . .", Row(1));
        // Key runs one frame, so the board already shows the move, but the score, the new tile and
        // the sound only come after Engine.Run(2).
        Assert.Equal(0, Map.Instance.score);
        Engine.Run(2);
        Assert.Equal(8, Map.Instance.score);
        Assert.Equal("8", game.scoreText.text);
        Assert.Equal(3, TileCount());
        Assert.Contains("[sound] soundLevelUp", Printed());
    }

    [Theory]
    [InlineData("drag 50 40", 3, 1)]
    [InlineData("drag 50 -40", 1, 3)]
    [InlineData("drag -50 40", 1, 0)]
    [InlineData("drag -50 -40", 0, 1)]
    public void DiagonalDragMovesAsTheArrowKey(string drag, int x, int y)
    {
        Play();
        SetBoard(". . . .", ". 1 . .");
        Program.Act("drag 50 0");
        Program.Act("drag 15 10");
        Assert.Equal(1, Map.Instance.cells[1, 1].val);
        // Cells are [y, x] with row 0 on top, so the data reads (50, 40) as right, (50, -40) as
        // down, (-50, 40) as up and (-50, -40) as left.
        Program.Act(drag);
        Assert.Equal(1, Map.Instance.cells[y, x].val);
    }

    [Fact]
    public void CoinsCollectedByMergesPayGold()
    {
        Play();
        // Each of the three top rows is a pair that merges on LeftArrow; the loop puts a coin on
        // one tile of each pair, at (0,0), (1,1) and (2,0), worth 1 + 2 + 3 = 9.
        SetBoard("1 1 . .", "1 1 . .", "1 1 . .");
        int[] coins = { 1, 2, 3 };
        for (int y = 0; y < 3; y++)
        {
            Tile tile = Map.Instance.cells[y, y % 2];
            tile.goldAnim = new GameObject("coin").AddComponent<tk2dSpriteAnimator>();
            tile.goldVal = coins[y];
        }
        Key(KeyCode.LeftArrow);
        Engine.Run(2);
        Assert.Equal(9, Map.Instance.mapGold);
        Assert.Equal(9, User.Instance.GetGold());
    }

    [Fact]
    public void NoMoveLeftEndsTheRoundWithItsResult()
    {
        Play();
        User.Instance.UpdatePlayData(1, 500, 0);
        // No two neighbours are equal, so once LeftArrow fills the one gap the round is expected
        // to end in FAIL.
        SetBoard(". 2 3 4", "3 4 5 6", "4 5 6 7", "5 6 7 8");
        Map.Instance.score = 100;
        Key(KeyCode.LeftArrow);
        Engine.Run(2);
        Assert.Equal(MAP_STATE.FAIL, Map.Instance.state);
        Assert.True(game.resultObject.activeSelf);
        Assert.Equal("100", game.resultScoreText.text);
        Assert.Equal("0", game.resultGoldText.text);
        // Stage 8 is the highest tile, so it sets the result sprite and maxLevels0, while the
        // round's 100 stays below the saved 500.
        Assert.Equal("lavel_8", Sprite(game.resultLevelSprite.gameObject));
        Assert.Equal(500, Saved("maxScore"));
        Assert.Equal(8, Saved("maxLevels0"));
        Assert.Equal(2, Saved("playCount"));

        Act("OnDarkClick");
        Assert.False(game.resultObject.activeSelf);
        Assert.Equal(2, TileCount());
        Assert.Equal(0, Map.Instance.score);
    }

    [Fact]
    public void RestartIsConfirmedDuringPlayButNotOfferedWhileTilesMove()
    {
        Play();
        SetBoard("1 . . 1");
        Key(KeyCode.LeftArrow);
        // The bare Program.Act clicks while the slide still runs, so no confirmation opens; after
        // the run the same click opens it.
        Program.Act("OnRestartClick");
        Assert.False(game.restartObject.activeSelf);
        Engine.Run(2);
        Act("OnRestartClick");
        Assert.True(game.restartObject.activeSelf);
        Act("OnRestartYesClick");
        Assert.False(game.restartObject.activeSelf);
        Assert.Equal(2, TileCount());
        Assert.Equal(0, Map.Instance.score);
    }

    [Fact]
    public void EscapeAsksToQuitAndQuittingSaves()
    {
        string prefs = Path.GetTempFileName();
        Start(prefs);
        Act("Escape");
        Assert.True(game.quitObject.activeSelf);
        Act("OnQuitNoClick");
        Assert.False(game.quitObject.activeSelf);
        Assert.True(game.menuObject.activeSelf);
        Act("Escape");
        Act("OnQuitYesClick");
        // Quitting only sets QuitRequested; the explicit Engine.Quit writes the file, which holds
        // the option and user keys, each followed by a tab.
        Assert.True(Engine.QuitRequested);
        Engine.Quit();
        string saved = File.ReadAllText(prefs);
        Assert.Contains("option\t", saved);
        Assert.Contains(GameConfig.PREF_USER + "\t", saved);
        File.Delete(prefs);
    }

    [Fact]
    public void OptionsSoundLanguageAndCredit()
    {
        string prefs = Path.GetTempFileName();
        Start(prefs);
        Act("OnPlayClick");
        Act("OnOptionClick");
        Assert.True(game.optionObject.activeSelf);
        // With sound off, the music stops at once, and the clicks up to Escape print no sound
        // line.
        Act("OnSoundClick");
        Assert.Contains("[music] off", Printed());
        Act("OnLangClick");
        Assert.Equal("quitObject_ko", Sprite(game.quitObject));
        Assert.Equal("info0_ko", Sprite(game.banners[0].infoObj));
        Assert.Equal("button_sound_off_ko", Sprite(game.optionSoundObject));
        Act("OnLangClick");
        Assert.Equal("quitObject", Sprite(game.quitObject));
        Act("OnCreditClick");
        Assert.True(game.creditObject.activeSelf);
        Act("OnDarkClick");
        Assert.False(game.creditObject.activeSelf);
        Act("Escape");
        Assert.True(game.quitObject.activeSelf);
        Assert.DoesNotContain("[sound]", Printed());
        Engine.Quit();

        // The restart loads the same file, so sound stays off: no music line, and the button shows
        // its off sprite.
        Start(prefs);
        Assert.DoesNotContain("[music]", Printed());
        Assert.Equal("button_sound_off", Sprite(game.optionSoundObject));
        File.Delete(prefs);
    }

    [Fact]
    public void HelpShowsTheStagesReachedPlain()
    {
        Start();
        // Three stages reached in theme 0 leave icons 0 to 2 plain, while the rest, checked at 3
        // and 11, carry " 1".
        User.Instance.maxLevels[0] = 3;
        Act("banner0.OnInfoClick");
        Assert.True(game.helpObject.activeSelf);
        var icons = (List<tk2dSprite>)typeof(GameController).GetField("infoObjs", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(game);
        Assert.Equal(12, icons.Count);
        Assert.Equal(new[] { "info_00", "info_01", "info_02", "info_03 1", "info_11 1" },
            new[] { 0, 1, 2, 3, 11 }.Select(i => icons[i].CurrentSprite.name));
        Act("OnDarkClick");
        Assert.True(game.menuObject.activeSelf);
    }

    [Fact]
    public void GoldUnlocksAThemeOnlyWhenEnough()
    {
        Start();
        User.Instance.AddGold(3500);
        Act("banner2.OnClick");
        // The bare Program.Act catches the lack-of-gold notice while it is up; theme 2 stays
        // closed and no gold is taken.
        Program.Act("OnPlayClick");
        Assert.True(game.lackGoldObj.activeSelf);
        Assert.Equal(0, User.Instance.themeOpen[2]);
        Assert.Equal(3500, User.Instance.GetGold());

        Act("banner1.OnClick");
        // The 3000 price comes out of 3500, leaving 500, and the play button and banner switch to
        // their plain sprites.
        Act("OnPlayClick");
        Assert.Equal(1, User.Instance.themeOpen[1]);
        Assert.Equal(500, User.Instance.GetGold());
        Assert.Equal("play", Sprite(game.playSprite.gameObject));
        Assert.Equal("0/12", game.menuLevelText.text);
        Assert.Equal("banner1", Sprite(game.banners[1].gameObject));
    }

    [Fact]
    public void PurchasesAreUnpaidUnlessATestPays()
    {
        Start();
        // With no SKU in Paid the purchase fails and adsRemoved stays 0; once the SKU is added,
        // the same click saves 1.
        Act("OnNoAdsClick");
        Assert.Equal(0, Saved("adsRemoved"));

        AndroidJavaObject.Paid.Add(GameConfig.SKU_NO_ADS);
        Act("OnNoAdsClick");
        Assert.Equal(1, Saved("adsRemoved"));
        Assert.Contains("[event] buy " + GameConfig.SKU_NO_ADS, Printed());

        AndroidJavaObject.Paid.Add(GameConfig.SKU_WITCH);
        AndroidHub.Instance.TryBuy(GameConfig.SKU_WITCH);
        Assert.Equal(1, Saved("themeOpen3"));
        Assert.Equal("banner3", Sprite(game.banners[3].gameObject));
    }

    [Fact]
    public void ResultLinksTakeTurns()
    {
        Play();
        // Successive results offer gift, game link, ad and rate links in turn; the gift pays 50
        // gold and the ad 500, making 550.
        EndRound();
        Assert.True(game.giftLinkObject.gameObject.activeSelf);
        Act("OnGiftButton");
        Assert.Equal(50, User.Instance.GetGold());

        Act("OnDarkClick");
        EndRound();
        Assert.Equal("ad_crevice", Sprite(game.gameLinkSprite.gameObject));
        Act("OnResultGameLink");
        Assert.Contains("[url] " + GameConfig.CREVICE_URL, Printed());

        Act("OnDarkClick");
        EndRound();
        Assert.True(game.adsLinkObject.gameObject.activeSelf);
        Act("OnResultAdsButton");
        Assert.Equal(550, User.Instance.GetGold());

        Act("OnDarkClick");
        EndRound();
        Assert.True(game.rateLinkSprite.gameObject.activeSelf);
        Act("OnRateButton");
        Assert.Contains("[url] " + GameConfig.MARKET_URL, Printed());

        // After rating, four more rounds pass: the rate link is not offered again, and the eighth
        // result shows the gift link.
        for (int i = 0; i < 4; i++)
        {
            Act("OnDarkClick");
            EndRound();
        }
        Assert.False(game.rateLinkSprite.gameObject.activeSelf);
        Assert.True(game.giftLinkObject.gameObject.activeSelf);
    }

    [Fact]
    public void ShareSendsTheScoreAndScreenshotOnlyAfterAResult()
    {
        Play();
        Act("OnTwitterClick");
        Assert.DoesNotContain("[share", Printed());
        Map.Instance.score = 42;
        EndRound();
        Act("OnTwitterClick");
        Act("OnFbClick");
        Act("OnShareClick");
        string[] shared = Printed().Split('\n').Where(l => l.StartsWith("[share")).ToArray();
        // Splitting on spaces and ']' picks the word after "[share", in click order.
        Assert.Equal(new[] { "twitter", "facebook", "native" }, shared.Select(l => l.Split(' ', ']')[1]));
        Assert.All(shared, l => Assert.Contains("I scored 42 ", l));
        Assert.All(shared, l => Assert.EndsWith("(720x1280)", l));

        // The next round's shot replaces the last one, which is released.
        Texture2D first = game.screenShot;
        Act("OnDarkClick");
        EndRound();
        Assert.False(first);
        Assert.True(game.screenShot);
    }

    [Fact]
    public void LeaderboardAndAchievementsNeedSignIn()
    {
        Play();
        Act("OnLeaderboardClick");
        Act("OnAchievementClick");
        // Each of the two rounds merges 3 3, yet the achievement at index 4 is printed only once.
        SetBoard("3 3 . .");
        Key(KeyCode.LeftArrow);
        Engine.Run(2);
        Act("OnRestartClick");
        Act("OnRestartYesClick");
        SetBoard("3 3 . .");
        Key(KeyCode.LeftArrow);
        Engine.Run(2);
        string printed = Printed();
        Assert.Contains("[leaderboard] ", printed);
        Assert.Contains("[achievements]", printed);
        Assert.Single(printed.Split('\n'), l => l.StartsWith("[achievement] " + GameConfig.ACHIEVEMENTS_IDS[4]));

        // When sign-in fails, a fresh Start leaves gpsLoginState at 2 and the leaderboard click
        // prints nothing.
        PlayGamesPlatform.SignInFails = true;
        Start();
        Assert.Equal(2, User.Instance.gpsLoginState);
        Act("OnLeaderboardClick");
        Assert.DoesNotContain("[leaderboard]", Printed());
    }

    [Fact]
    public void MenuClickReturnsToTheThemeMenu()
    {
        Play();
        Act("OnMenuClick");
        Assert.True(game.menuObject.activeSelf);
        Assert.Equal(0, TileCount());
        Assert.Equal(MAP_STATE.MENU, Map.Instance.state);
    }

    [Fact]
    public void InterstitialRunsItsCallbackAfterClosingOrAtOnce()
    {
        Start();
        int calls = 0;
        // The predicate returns true, and after LoadAds the first ShowAds holds the callback until
        // a frame has passed.
        AdsManager.Instance.InitAds(GameConfig.ADS_UNIT_INTER_ID, () => true);
        AdsManager.Instance.LoadAds();
        Assert.True(AdsManager.Instance.ShowAds(() => calls++));
        Assert.Contains("[ad] interstitial", Printed());
        Assert.Equal(0, calls);
        Engine.Frame();
        Assert.Equal(1, calls);

        // With no LoadAds since the last show, ShowAds returns false and runs the callback at
        // once.
        Assert.False(AdsManager.Instance.ShowAds(() => calls++));
        Assert.Equal(2, calls);
    }
}
