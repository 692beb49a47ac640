/*
 * Checks the edge rules behind the job tests: preload loading, interstitial pacing, the per-cohort
 * perfect threshold, the revive countdown and slider, and skin menu snapping and text. Each test
 * boots through Host.Start, then scripts input and reads printed lines or component state.
 */
using Gameplay;
using Gameplay.Perfect;
using Skins;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

/// <summary>The rules and branches that the jobs rest on.</summary>
public class RuleTests : GameTest
{
    const string InterstitialShown = "MoPub.showInterstitialAd sandbox-interstitial";

    [Fact]
    public void GameSceneAloneLoadsPreloadOnTopOnce()
    {
        // Game.Start runs before AdManager.Start here and throws (see README).
        ExceptionExpected = true;
        // Starting from scene 1 instead of the boot scene must load the preload scene on top once,
        // leaving two scenes with a single Preload and a single Game object.
        Host.Start(1);
        Assert.Equal(2, SceneManager.sceneCount);
        Assert.Single(Engine.Objects, g => g.name == "Preload");
        Assert.Single(Engine.Objects, g => g.name == "Game");
    }

    [Fact]
    public void InterstitialNeedsALoadedAdThenEnoughGamesOrTime()
    {
        Host.Start();
        // After 30 seconds, an expired interstitial blocks the first restart's ad. The next
        // restart shows one.
        Run("wait 30");
        Die();
        MoPubManager.onInterstitialExpiredEvent("unit");
        Run("click restart", "wait 0.1");
        Assert.Equal(0, Count(InterstitialShown));

        Die();
        Run("click restart", "wait 0.1");
        Assert.Equal(1, Count(InterstitialShown));
        // After an ad, restarts 1 and 2 show none and restart 3 shows the second ad, giving counts
        // of 1, 1 and 2. Waiting 60 seconds then allows a third ad on the very next restart.
        for (var game = 1; game <= 3; game++)
        {
            Die();
            Run("click restart", "wait 0.1");
            Assert.Equal(game < 3 ? 1 : 2, Count(InterstitialShown));
        }

        Run("wait 60");
        Die();
        Run("click restart", "wait 0.1");
        Assert.Equal(3, Count(InterstitialShown));
    }

    /// <summary>
    /// In this table, 12 passes as perfect only under Intermediate Mode 1, and 17 only under
    /// Intermediate Mode 2.
    /// </summary>
    [Theory]
    [InlineData(null, "land 12 0", 1)]
    [InlineData("Intermediate Mode 1", "land 12 0", 2)]
    [InlineData("Intermediate Mode 1", "land 17 0", 1)]
    [InlineData("Intermediate Mode 2", "land 17 0", 2)]
    public void CohortsReplaceTheMaxAngleForPerfect(string cohort, string landing, int multiplier)
    {
        Host.Start(cohort: cohort);
        Run("touch", landing);
        Assert.Equal(multiplier, Find<PerfectMonitor>().GetMultiplier());
    }

    [Fact]
    public void ReviveCountdownEndsAtZeroAndFadesTheButtonOut()
    {
        Host.Start();
        Die();
        Run("wait 5");
        Assert.Equal("0", Named("Countdown").GetComponent<Text>().text);
        // Once the countdown reads 0, the revive button is gone within 0.6 seconds.
        Run("wait 0.6");
        Assert.Null(Named("Revive Button"));
    }

    [Fact]
    public void SecondChanceCohortUsesTheSliderButton()
    {
        // This cohort hides the usual revive button and uses a slider instead. The slider reads
        // about 0.5 after 2.5 seconds, and clicking revive still revives once.
        Host.Start(cohort: "Second Chance RV");
        Die();
        Assert.Null(Named("Revive Button"));
        var slider = Named("Slider").GetComponent<Slider>();
        Run("wait 2.5");
        Assert.Equal(0.5f, slider.value, 1);
        Run("click revive", "wait 0.1");
        Assert.Equal(1, Count("Reviving player!"));
    }

    [Fact]
    public void ReviveTapWithoutAVideoRestarts()
    {
        Host.Start();
        Die();
        var game = Find<Game>();
        // With the rewarded video expired, a revive tap logs the missing video and restarts into a
        // new Game.
        MoPubManager.onRewardedVideoExpiredEvent("unit");
        Run("click revive", "wait 0.1");
        Assert.Equal(1, Count("No rewarded video available!"));
        Assert.NotSame(game, Find<Game>());
    }

    [Fact]
    public void DragSnapsToWholePagesForOddCountsAndHalfPagesForEven()
    {
        Host.Start();
        Run("click skins", "wait 1");
        var content = Named("Container").transform;
        // Starting at 500, dragging by −380 leaves x = 120, which is nearer 0 than 500, so it
        // snaps to the middle item. That item shows progress 0/2. Dragging by −900 then clamps at
        // −500.
        Run("drag -380 0", "wait 1");
        Assert.Equal(0, content.localPosition.x, 3);
        Assert.Equal("0/2", Named("Progress").GetComponent<Text>().text);
        Run("drag -900 0", "wait 1");
        Assert.Equal(-500, content.localPosition.x, 3);
        Run("drag 0 3000", "wait 3");
        Assert.Equal(500, content.localPosition.x, 3);

        // The ground tab snaps to ±250. From 250, dragging by −200 gives 50, which snaps back to
        // 250. Dragging by −350 gives −100, which snaps to −250. Dragging by −1000 clamps at −250.
        Run("click ground", "wait 1");
        Assert.Equal(250, content.localPosition.x, 3);
        Run("drag -200 0", "wait 1");
        Assert.Equal(250, content.localPosition.x, 3);
        Run("drag -350 0", "wait 1");
        Assert.Equal(-250, content.localPosition.x, 3);
        Run("drag -1000 0", "wait 1");
        Assert.Equal(-250, content.localPosition.x, 3);
    }

    [Fact]
    public void UnlockingTextFallsBackToThePhraseAndFormatsOnlyWithAParameter()
    {
        Host.Start();
        // Scenes.Set writes the phrase and parameter fields of a new SkinAssets instance. An
        // unknown phrase is returned unchanged even when a parameter is given. A known phrase with
        // an empty parameter is returned with its {0} placeholder unformatted.
        string Text(string phrase, string parameter) => Scenes.Set(new SkinAssets(),
            new { _localizedUnlockingPhrase = phrase, _localizedUnlockingParameterValue = parameter }).GetUnlockingText();
        Assert.Equal("Skins.Untranslated", Text("Skins.Untranslated", "2"));
        Assert.Equal("Watch {0} videos to unlock", Text("Skins.UnlockByVideos", ""));
    }
}
