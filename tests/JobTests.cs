/*
 * Drives the whole game through the host with scripted input, one test per job, and checks the
 * outcome through found objects, printed stub lines, listened events and PlayerPrefs. Each test
 * calls Host.Start first so that it begins from a fresh boot. Host.Do commands such as touch,
 * land, wait and click then advance the game. Assertions read component state right after the
 * waits, so the timings in each script are part of what is being tested. The expected numbers are
 * traced from the scripted landings.
 */
using System;
using System.Linq;
using System.Text;
using Events;
using Gameplay;
using Gameplay.Perfect;
using Gameplay.Score;
using Skins;
using UI.Skins;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

/// <summary>One test for each job in shared/JOBS.md, in its order.</summary>
public class JobTests : GameTest
{
    /// <summary>
    /// The AdManager captured before the restart must be the one found afterwards, and there must
    /// be exactly one Preload object. Together these show that the preload objects survive the
    /// restart while the Game object is replaced.
    /// </summary>
    [Fact]
    public void BootLoadsGameAndKeepsPreloadAcrossRestarts()
    {
        Host.Start();
        var ads = AdManager.instance;
        Assert.Equal(1, SceneManager.sceneCount);
        var game = Find<Game>();
        Die();
        Run("click restart", "wait 0.1");
        Assert.NotSame(game, Find<Game>());
        Assert.Same(ads, Find<AdManager>());
        Assert.Single(Engine.Objects, g => g.name == "Preload");
    }

    /// <summary>
    /// A touch over UI must not start the game. The skins menu stays open, the score line stays
    /// transparent and the ball is not simulated. Only a later plain touch flips all four.
    /// </summary>
    [Fact]
    public void FirstTouchNotOverUiStartsTheGame()
    {
        Host.Start();
        var started = Listen("GameStartedEvent");
        var scoreLine = Find<ScoreLineFadeIn>().GetComponent<SpriteRenderer>();
        Run("touch ui", "release", "wait 1");
        Assert.Empty(started);
        Assert.NotNull(Find<SkinsMenu>());
        Assert.Equal(0, scoreLine.color.a);
        Assert.False(Ball.simulated);

        Run("touch", "wait 1");
        Assert.Single(started);
        Assert.Null(Find<SkinsMenu>());
        Assert.Equal(1, scoreLine.color.a, 3);
        Assert.True(Ball.simulated);
    }

    /// <summary>
    /// Setting Screen.width to 1440 and reloading the Game scene makes the camera compute its
    /// left-edge shift for that width before the first frame.
    /// </summary>
    [Fact]
    public void CameraFollowsBallWithLeftEdgeShiftAndDezooms()
    {
        Host.Start();
        Screen.width = 1440;
        SceneManager.LoadScene("Game");
        Engine.Frame();
        var camera = Camera.main;
        // The expected shift is 5/9·16 − 5/1080·1440 ≈ 8.89 − 6.67 = 2.22. The camera is therefore
        // expected at x ≈ 6 − 2.22 = 3.78, and later at the ball's x plus that same offset.
        var shift = 5f / 9 * 16 - 5f / 1080 * 1440;
        Assert.Equal(6 - shift, camera.transform.position.x, 3);

        Run("touch", "land 0 0", "wait 1");
        Assert.Equal(Ball.transform.position.x + 6 - shift, camera.transform.position.x, 3);
        Assert.Equal(5, camera.orthographicSize);

        // Lifting the ball to y = 9 widens the view from size 5 to 7. The expected camera y is 9 −
        // 2 + 2·0.5 = 8.
        Ball.transform.position = new Vector3(Ball.transform.position.x, 9);
        Run("wait 0.1");
        Assert.Equal(7, camera.orthographicSize, 3);
        Assert.Equal(9 - 2 + 2 * 0.5f, camera.transform.position.y, 3);
    }

    /// <summary>
    /// The ball is driven at 60 units per second for 5 seconds so that terrain pieces fall behind
    /// the view. The pool must stay between 2 and 10 pieces, which means pieces are reused rather
    /// than added without limit.
    /// </summary>
    [Fact]
    public void TerrainCoversTheViewAndReusesPiecesLeftBehind()
    {
        Host.Start();
        Run("touch", "land 0 0");
        Ball.velocity = new Vector2(60, 0);
        Run("wait 5");
        var pieces = Find<EndlessTerrain>().gameObject.GetComponentsInChildren<Gameplay.Terrain>();
        Assert.InRange(pieces.Length, 2, 10);
        var shown = pieces.Where(p => p.gameObject.activeSelf).OrderBy(p => p.GetLeft()).ToList();
        var cameraX = Camera.main.transform.position.x;
        // 8.9 is just above the 16:9 half-width 80/9 ≈ 8.89 used in the camera test. The first
        // shown piece must start left of the view and the last must start past its right edge. The
        // loop that follows checks that shown pieces touch end to end with no gaps.
        Assert.True(shown[0].GetLeft() < cameraX - 8.9f && shown.Last().GetLeft() >= cameraX + 8.9f);
        for (var i = 1; i < shown.Count; i++)
            Assert.Equal(shown[i - 1].GetRight(), shown[i].GetLeft(), 3);
    }

    [Fact]
    public void ParallaxTilesTheViewBothWaysWithPooledCopies()
    {
        Host.Start();
        Run("touch", "land 0 0");
        // The cases run forward, backward, and forward after a 100-unit jump. The pool of 3 to 5
        // copies must re-tile in every case, including a jump larger than the tiled span.
        foreach (var (speed, jump) in new[] { (60, 0), (-60, 0), (60, 100) })
        {
            Ball.velocity = new Vector2(speed, 0);
            Ball.transform.position += new Vector3(jump, 0);
            Run("wait 4");
            var copies = Find<Parallax>().gameObject.GetComponentsInChildren<SpriteRenderer>();
            Assert.InRange(copies.Length, 3, 5);
            var shown = copies.Where(c => c.gameObject.activeSelf).Select(c => c.transform.position.x).OrderBy(x => x).ToList();
            var cameraX = Camera.main.transform.position.x;
            // Copies sit 8 apart, so each covers ±4 around its x. The outermost shown copies must
            // reach past both view edges at ±8.9.
            Assert.True(shown[0] - 4 <= cameraX - 8.9f && shown.Last() + 4 >= cameraX + 8.9f);
            for (var i = 1; i < shown.Count; i++)
                Assert.Equal(8, shown[i] - shown[i - 1], 3);
        }
    }

    [Fact]
    public void PerfectStreakStepsTheMultiplierAndResets()
    {
        Host.Start();
        var seen = Listen("PerfectEvent.ENTER_MAX", "PerfectEvent.EXIT_MAX");
        Run("touch");
        // The five landings raise the multiplier 2, 3, 4 and then hold at 4. That gives exactly
        // three texts (X2–X4), three vibrations and one ENTER_MAX event.
        for (var i = 0; i < 5; i++) Run("land 5 0.1");
        var monitor = Find<PerfectMonitor>();
        Assert.Equal(4, monitor.GetMultiplier());
        for (var i = 1; i <= 3; i++)
        {
            Assert.Equal("PERFECT\nX" + (i + 1), Named("Perfect Text " + i).GetComponent<Text>().text);
            Assert.Equal("PerfectTrigger", Named("Perfect Text " + i).GetComponent<Animator>().lastTrigger);
        }
        Assert.Equal(3, Count("Handheld.Vibrate"));

        // A landing with first argument 30 resets the multiplier to 1 and fires EXIT_MAX. The
        // later landing with second argument 0.5 does not raise it, even though 5 is accepted as
        // perfect elsewhere.
        Run("land 30 0");
        Assert.Equal(1, monitor.GetMultiplier());
        Assert.Equal(new[] { "PerfectEvent.ENTER_MAX", "PerfectEvent.EXIT_MAX" }, seen.Select(e => e.Type));
        Run("land 5 0.5");
        Assert.Equal(1, monitor.GetMultiplier());
    }

    [Fact]
    public void ScoreAddsTheMultiplierAndKeepsTheBest()
    {
        Host.Start();
        // Each landing adds the current multiplier: 2 + 3 for the two perfect landings, 1 for the
        // reset, then 2, for 8 in total.
        Run("touch", "land 5 0", "land 5 0", "land 30 0", "land 5 0");
        var score = Find<ScoreManager>();
        Assert.Equal(8, score.GetScore());
        Assert.Equal("8", Named("Score").GetComponent<Text>().text);
        // After the crash and restart, one non-perfect landing scores 1. The best score 8 carries
        // over from the previous game.
        Run("land 60 0", "wait 2.1", "click restart", "wait 0.1", "touch", "land 30 0");
        score = Find<ScoreManager>();
        Assert.Equal(1, score.GetScore());
        Assert.Equal(8, score.GetBestScore());
        Assert.Equal("8", Named("Best Score").GetComponent<Text>().text);
    }

    /// <summary>
    /// Idling 59 seconds fires nothing, and by 121 seconds the event has fired exactly once.
    /// </summary>
    [Fact]
    public void StayingStillFiresOnceUnlessATouchCameFirst()
    {
        Host.Start();
        var seen = Listen("SpecialEvent.StayingStill");
        Run("wait 59");
        Assert.Empty(seen);
        Run("wait 62");
        Assert.Single(seen);

        // A second Host.Start resets the game. A touch over UI that does not start the game is
        // still enough to keep the idle event from firing.
        Host.Start();
        seen = Listen("SpecialEvent.StayingStill");
        Run("touch ui", "wait 0.1", "release", "wait 61");
        Assert.Empty(seen);
    }

    /// <summary>
    /// Both the Big Ball and Skins cohorts scale the player by 1.5. With that scale the start
    /// height goes from 2 to 3 and the trail width goes from 0.3 to 0.45.
    /// </summary>
    [Theory]
    [InlineData(null, 1, 2, 0.3f)]
    [InlineData("Big Ball", 1.5f, 3, 0.45f)]
    [InlineData("Skins", 1.5f, 3, 0.45f)]
    public void PlayerSizeFollowsTheCohort(string cohort, float scale, float startY, float trailWidth)
    {
        Host.Start(cohort: cohort);
        var player = Find<PlayerScaleController>().transform;
        Assert.Equal(scale, player.localScale.x);
        Assert.Equal(startY, Ball.transform.position.y);
        Assert.Equal(trailWidth, Named("Trail").GetComponent<TrailRenderer>().startWidth);
    }

    /// <summary>
    /// One perfect landing scores 2 before the crash at 60. The crash must stop the camera follow,
    /// remove the in-game canvas, reset the multiplier and report once to the publisher SDK with
    /// the perfect and revive counts and the three skins.
    /// </summary>
    [Fact]
    public void DeathShowsGameOverTwoSecondsLater()
    {
        Host.Start();
        var gameOver = Listen("GameOverEvent");
        Run("touch", "land 5 0", "land 60 0");
        Assert.False(Find<Follow>().enabled);
        Assert.Null(Named("In Game Canvas"));
        Assert.Equal(2, ((GameOverEvent) Assert.Single(gameOver)).Score);
        Assert.Equal(1, Count("VoodooSauce.OnGameFinished True 2 Perfect Landings=1, Revives=0, Player Skin=Default, Ground Skin=Default, Setting Skin=Default"));
        Assert.Equal(1, Find<PerfectMonitor>().GetMultiplier());
        // The game-over panel must be absent at 1.9 seconds and present by 2.1 seconds after the
        // crash.
        Run("wait 1.9");
        Assert.Null(Named("Game Over"));
        Run("wait 0.2");
        Assert.Equal("2", Named("Game Over Score").GetComponent<Text>().text);
        Assert.Equal("2", Named("Game Over Best Score").GetComponent<Text>().text);
        Assert.Null(Named("Score Line"));
    }

    /// <summary>
    /// The countdown starts at 5 and drops by one each second.
    /// </summary>
    [Fact]
    public void ReviveByVideoResumesTheBallOnce()
    {
        Host.Start();
        Die();
        Assert.Equal("5", Named("Countdown").GetComponent<Text>().text);
        Run("wait 1");
        Assert.Equal("4", Named("Countdown").GetComponent<Text>().text);
        // After the revive click the ball stays unsimulated for up to 0.5 seconds before play
        // resumes with the follow re-enabled.
        Run("click revive", "wait 0.1");
        Assert.Equal(1, Count("Reviving player!"));
        Assert.Null(Named("Game Over"));
        Assert.NotNull(Named("In Game Canvas"));
        Assert.False(Ball.simulated);
        Run("wait 0.5");
        Assert.True(Ball.simulated);
        Assert.True(Find<Follow>().enabled);
        Assert.Equal(1, Find<Game>().GetRevivesCount());

        // The second death must not offer the revive button again. The finish report must carry
        // Revives=1.
        Run("land 60 0", "wait 2.1");
        Assert.Null(Named("Revive Button"));
        Assert.Contains("Revives=1,", Output);
    }

    /// <summary>
    /// Before the first 30 seconds have passed, a restart reloads the game immediately and shows no
    /// interstitial.
    /// </summary>
    [Fact]
    public void RestartShowsAnInterstitialOnceTheFirstDelayHasPassed()
    {
        Host.Start();
        Die();
        var game = Find<Game>();
        Run("click restart", "wait 0.1");
        Assert.NotSame(game, Find<Game>());
        Assert.Equal(0, Count("MoPub.showInterstitialAd sandbox-interstitial"));

        Run("wait 30");
        Die();
        game = Find<Game>();
        // Once the delay has passed, the click does not reload right away. The same Game stays
        // until the interstitial is shown, and the new Game appears by the next 0.1 seconds.
        Run("click restart");
        Assert.Same(game, Find<Game>());
        Run("wait 0.1");
        Assert.Equal(1, Count("MoPub.showInterstitialAd sandbox-interstitial"));
        Assert.NotSame(game, Find<Game>());
    }

    [Fact]
    public void PremiumStopsInterstitialsAlsoAfterARestart()
    {
        Host.Start();
        // DisableAds hides the banner once and stops interstitials even after 31 seconds and a
        // restart. FetchInterstitials is still counted only once.
        AdManager.instance.DisableAds();
        Assert.Equal(1, Count("MoPub.showBanner sandbox-banner False"));
        Run("wait 31");
        Die();
        Run("click restart", "wait 0.1");
        Assert.Equal(0, Count("MoPub.showInterstitialAd sandbox-interstitial"));
        Assert.Equal(1, Count("FetchInterstitials"));

        // Reloading the boot scene must keep ads disabled, so the premium state is persisted.
        // EnableAds then clears the PlayerPrefs flag and fetches interstitials a second time.
        SceneManager.LoadScene(0);
        Run("wait 0.1");
        Assert.False(AdManager.instance.AreAdsEnable());
        AdManager.instance.EnableAds();
        Assert.Equal(0, PlayerPrefs.GetInt("AdManager.IsPremium"));
        Assert.Equal(2, Count("FetchInterstitials"));
    }

    [Fact]
    public void AdCallbacksFetchAgainAndReportClicks()
    {
        Host.Start();
        Run("wait 0.1");
        Assert.True(AdManager.instance.HasIntersitialReady());
        Assert.True(AdManager.instance.HasRewardedVideoReady());
        // Each of the four rewarded-video failure or close callbacks triggers a new fetch, adding
        // to the fetch made at boot for 5 in total. The two interstitial callbacks likewise bring
        // that count to 3.
        MoPubManager.onRewardedVideoExpiredEvent("unit");
        MoPubManager.onRewardedVideoFailedToPlayEvent("unit");
        MoPubManager.onRewardedVideoClosedEvent("unit");
        MoPubManager.onRewardedVideoFailedEvent("error");
        Assert.Equal(5, Count("FetchVideos"));
        MoPubManager.onInterstitialFailedEvent("error");
        MoPubManager.onInterstitialExpiredEvent("unit");
        Assert.Equal(3, Count("FetchInterstitials"));
        // All three click callbacks report a click, but only one of them also tracks the Ad
        // Clicked custom event.
        MoPubManager.onRewardedVideoClickedEvent("unit");
        MoPubManager.onInterstitialClickedEvent("unit");
        MoPubManager.onAdClickedEvent("unit");
        Assert.Equal(3, Count("VoodooSauce.OnAdClicked"));
        Assert.Equal(1, Count("VoodooSauce.TrackCustomEvent Ad Clicked"));
        // One banner-disabled message is already logged before this call, and the explicit
        // ShowBanner call adds the second.
        AdManager.instance.ShowBanner();
        Assert.Equal(2, Count("Banners are disabled, aborting fetch."));
    }

    /// <summary>
    /// Opening the skins menu moves the camera to y = −20 and hides the best score.
    /// </summary>
    [Fact]
    public void SkinsMenuMovesTheCameraAndFadesTheScore()
    {
        Host.Start();
        var seen = Listen("SkinMenuEvent.Open", "SkinMenuEvent.Close");
        Run("click skins", "wait 1");
        Assert.Equal(-20, Camera.main.transform.position.y, 3);
        Assert.Equal(0, Named("Best Score").GetComponent<Text>().color.a, 3);
        // After back, the Close event is still missing at 0.4 seconds and present by 0.9 seconds,
        // so it fires only when the camera has returned to y = 0. The best score and its icon fade
        // back to 0.6 and 0.8 alpha.
        Run("click back", "wait 0.4");
        Assert.Single(seen);
        Run("wait 0.5");
        Assert.Equal(new[] { "SkinMenuEvent.Open", "SkinMenuEvent.Close" }, seen.Select(e => e.Type));
        Assert.Equal(0, Camera.main.transform.position.y, 3);
        Assert.True(Find<Follow>().enabled);
        Assert.Equal(0.6f, Named("Best Score").GetComponent<Text>().color.a, 3);
        Assert.Equal(0.8f, Named("Best Score Icon").GetComponent<Image>().color.a, 3);
    }

    [Fact]
    public void SkinSelectorScrollsToTappedItemAndShowsItsDetails()
    {
        Host.Start();
        // Red receives two views before the menu opens. This test expects the third item to still
        // read 0/3, while the next test uses those two views to unlock red.
        var red = (RewardedVideoSkin) SkinsManager.Instance.GetSkin(SkinType.Player, SkinId.Red);
        red.AddView();
        red.AddView();
        Run("click skins", "wait 1");
        var content = Named("Container").transform;
        Assert.Equal(3, content.gameObject.GetComponentsInChildren<SkinSelectorItemRenderer>().Length);
        // The three items sit at content x = 500, 0 and −500, so tapping item 2 scrolls to −500.
        Assert.Equal(500, content.localPosition.x);
        Run("item 1", "wait 1", "item 2", "wait 1");
        Assert.Equal(-500, content.localPosition.x, 3);
        Assert.Equal("Watch 3 videos to unlock", Named("Instructions").GetComponent<Text>().text);
        Assert.Equal("0/3", Named("Progress").GetComponent<Text>().text);
        Assert.True(Named("Unlock Button").GetComponent<Button>().interactable);
        Assert.False(Named("Use Button").GetComponent<Button>().interactable);
        // Switching to the ground tab must disable the unlock button that was enabled for the
        // player item.
        Run("click ground", "wait 1");
        Assert.False(Named("Unlock Button").GetComponent<Button>().interactable);
    }

    [Fact]
    public void UsingASkinMakesItCurrentAndReportsIt()
    {
        Host.Start();
        // Two views are enough to unlock red, so Use can select it. The later finish report must
        // name it as the player skin.
        var red = (RewardedVideoSkin) SkinsManager.Instance.GetSkin(SkinType.Player, SkinId.Red);
        red.AddView();
        red.AddView();
        Run("click skins", "wait 1", "item 1", "wait 1", "click use");
        Assert.Same(red, SkinsManager.Instance.CurrentPlayerSkin);
        Assert.True(red.IsSelected());
        Run("click back", "wait 1");
        Die();
        Assert.Contains("Player Skin=Red, Ground Skin=Default", Output);
    }

    [Fact]
    public void WatchingVideosUnlocksTheSelectedSkin()
    {
        Host.Start();
        // Each unlock click plays one video and raises red's progress by one. After the second
        // video red is unlocked, the unlock button fades to alpha 0 and Use becomes enabled.
        Run("click skins", "wait 1", "item 1", "wait 1", "click unlock", "wait 0.5");
        Assert.Equal("1/2", Named("Progress").GetComponent<Text>().text);
        Assert.True(Named("Unlock Button").GetComponent<Button>().interactable);
        Run("click unlock", "wait 0.5");
        Assert.Equal("2/2", Named("Progress").GetComponent<Text>().text);
        Assert.True(SkinsManager.Instance.GetSkin(SkinType.Player, SkinId.Red).IsUnlocked());
        Assert.Equal(0, Named("Unlock Button").GetComponent<CanvasGroup>().alpha);
        Assert.True(Named("Use Button").GetComponent<Button>().interactable);
    }

    [Fact]
    public void MixpanelReportsTheIntegrationOnce()
    {
        Host.Start();
        Run("wait 1");
        // Exactly one WWW request line may be printed. Its data query parameter is base64 JSON
        // carrying the Integration event and the example token as distinct_id.
        var line = Assert.Single(Output.Split('\n'), l => l.StartsWith("WWW "));
        var json = Encoding.UTF8.GetString(Convert.FromBase64String(line.Trim().Split("?data=")[1]));
        Assert.Contains("\"event\":\"Integration\"", json);
        Assert.Contains("\"distinct_id\":\"example-token\"", json);
    }
}
