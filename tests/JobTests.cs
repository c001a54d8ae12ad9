/*
 * Each test builds a fresh scene, drives it with text commands such as "wait", "tap", "swipe",
 * "key" and "pause", and then checks panel states, Time.timeScale, the runner's position and
 * scale, obstacle and platform layout, scores, the saved best and printed output. Play() takes a
 * round past the splash and unpauses it. Some tests deactivate the obstacles or the player so that
 * a collision cannot end the round while movement or scrolling is measured.
 */
using System;
using System.IO;
using System.Linq;
using Example;
using UnityEngine;
using Xunit;

/// <summary>
/// One test a job of ../shared/jobs.md, run from the example's scene.
/// </summary>
public class JobTests : GameTest
{
    [Fact]
    public void StartShowsSplashAndSavedBestThenARoundWaitsPaused()
    {
        // The best is saved before Start, and the best text already reads 7 right after Start.
        PlayerPrefs.SetInt(BestKey, 7);
        Start();
        Assert.Equal("7", scene.best.text);

        // Together, the 3.5 s and 3.6 s checks bracket the moment the splash gives way to the
        // paused round.
        Do("wait 3.5");
        Assert.True(scene.splash.activeSelf);

        Do("wait 0.1");
        Assert.False(scene.splash.activeSelf);
        Assert.True(scene.pause.activeSelf);
        Assert.True(scene.inGameUI.activeSelf);
        Assert.Equal(0f, Time.timeScale);
    }

    [Fact]
    public void PauseResumesAndPausesAndHidesTheInstructions()
    {
        Start();
        // Turning the instructions on before resuming checks that resuming also hides them.
        Do("wait 3.6", "instructions on", "pause");
        Assert.Equal(1f, Time.timeScale);
        Assert.False(scene.pause.activeSelf);
        Assert.False(scene.instructions.activeSelf);

        Do("pause");
        Assert.Equal(0f, Time.timeScale);
        Assert.True(scene.pause.activeSelf);
    }

    [Fact]
    public void TouchesJumpFlipAndAreDroppedInTheAir()
    {
        Play();
        // With no obstacles, nothing can kill the runner mid-jump.
        scene.obstacles.gameObject.SetActive(false);

        // The swipe comes 0.2 s after the tap, while the runner is above y 1. Because the runner
        // lands back at 0.5 rather than -0.5, the swipe was dropped.
        Do("tap", "wait 0.2", "swipe down");
        Assert.True(Runner.position.y > 1f);
        Do("wait 1");
        Assert.Equal(0.5f, Runner.position.y, 2);

        // Flipping puts the runner under the line at -0.5 and mirrors it with a negative y scale.
        Do("swipe down", "wait 0.3");
        Assert.Equal(-0.5f, Runner.position.y, 2);
        Assert.True(Runner.localScale.y < 0f);
        // On the underside, a tap jumps downward, below -1.
        Do("tap", "wait 0.2");
        Assert.True(Runner.position.y < -1f);

        Do("wait 1", "swipe up", "wait 0.3");
        Assert.Equal(0.5f, Runner.position.y, 2);
        Assert.True(Runner.localScale.y > 0f);
    }

    [Fact]
    public void ArrowKeysJumpAndFlip()
    {
        Play();
        scene.obstacles.gameObject.SetActive(false);

        // The same four moves as the touch test, made with the arrow keys.
        Do("key up", "wait 0.2");
        Assert.True(Runner.position.y > 1f);
        Do("wait 1", "key down", "wait 0.3");
        Assert.Equal(-0.5f, Runner.position.y, 2);
        Do("key down", "wait 0.2");
        Assert.True(Runner.position.y < -1f);
        Do("wait 1", "key up", "wait 0.3");
        Assert.Equal(0.5f, Runner.position.y, 2);
    }

    [Fact]
    public void ObstaclesSpawnEveryFiveUnitsScrollAndAreReused()
    {
        Play();
        // With the player inactive, the round runs the full 9 s without a death.
        scene.player.SetActive(false);
        Do("wait 9");

        // Seven batches of ten have been spawned; the first ones came back from the pool.
        float[] xs = Enumerable.Range(0, scene.obstacles.childCount).Select(i => scene.obstacles.GetChild(i).position.x).ToArray();
        // The upper bound of 69 holds only if at least one batch reused pooled obstacles instead
        // of adding ten new children.
        Assert.InRange(xs.Length, 1, 69);
        Assert.Contains(xs, x => x < -90f);
        // Obstacles at or left of -13 are pooled or about to be, so only those to the right are
        // checked for spacing.
        float[] inPlay = xs.Where(x => x > -13f).ToArray();
        Assert.True(inPlay.Max() < 9f);
        // Each in-play x must lie a whole number of 5-unit columns behind the rightmost one,
        // within 0.05 of a column. With a maximum of 8.7, x 3.7 gives exactly 1 and passes, while
        // 6.2 gives 0.5 and fails.
        Assert.All(inPlay, x => Assert.True(Math.Abs((inPlay.Max() - x) / 5f - Math.Round((inPlay.Max() - x) / 5f)) < 0.05f));
    }

    [Fact]
    public void APlatformPastTheLeftLimitMovesBehindTheLast()
    {
        Play();
        scene.player.SetActive(false);
        Do("wait 7");

        // The first two have each passed x -15 once.
        float[] xs = scene.platforms.Select(p => p.position.x).OrderBy(x => x).ToArray();
        // Moving behind the last platform is what puts platforms[1] beyond x 10.
        Assert.True(scene.platforms[1].position.x > 10f);
        // The small tolerance around 10 allows for per-frame scroll steps.
        Assert.InRange(xs[1] - xs[0], 9.9f, 10.01f);
        Assert.InRange(xs[2] - xs[1], 9.9f, 10.01f);
    }

    [Fact]
    public void PassingAirScoresOncePerLockWithItsSound()
    {
        Play();
        // A short wait lets the first batch spawn, so the Air obstacles exist.
        Do("wait 0.1");
        Transform[] air = Enumerable.Range(0, scene.obstacles.childCount).Select(i => scene.obstacles.GetChild(i))
            .Where(o => o.CompareTag("Air")).ToArray();

        // Two Air obstacles crossing together must score only once.
        air[0].position = air[1].position = new Vector3(-0.2f, 0f, 2f);
        Do("wait 0.1");
        Assert.Equal("1", scene.inGameScore.text);
        Assert.True(scene.scoreSound.isPlaying);

        // The third pass comes after a pause, so the lock has been released and it scores again.
        Do("wait 0.1");
        air[2].position = new Vector3(-0.2f, 0f, 2f);
        Do("wait 0.1");
        Assert.Equal("2", scene.inGameScore.text);
    }

    [Fact]
    public void DeathShowsTheEndPanelLaterAndKeepsAHigherBest()
    {
        Play();
        // One point against the fresh prefs file's best of 0 makes a higher best.
        scene.main.UpdateScore();
        // Obstacles stay active, so the runner dies by running into one.
        Until(() => !scene.player.activeSelf);

        Assert.True(scene.audio[2].isPlaying);
        Assert.NotNull(GameObject.Find("DeathParticle"));
        // The end panel is still hidden at 1.15 s after death and shown by 1.25 s, and by then the
        // death particle is gone.
        Do("wait 1.15");
        Assert.False(scene.endGame.activeSelf);
        Do("wait 0.1");
        Assert.True(scene.endGame.activeSelf);
        Assert.Equal("1", scene.endScore.text);
        Assert.Equal("1", scene.best.text);
        Assert.Null(GameObject.Find("DeathParticle"));

        // A rebuilt scene reads the best back from the same prefs file.
        Start();
        Assert.Equal("1", scene.best.text);
    }

    [Fact]
    public void ANewRoundStartsClean()
    {
        Play();
        // Flipping first makes the restart prove that the runner's position and upright scale are
        // restored.
        Do("swipe down", "wait 1");
        scene.main.OnEndGame();
        Do("wait 1.2", "restart");

        Assert.Equal("0", scene.inGameScore.text);
        Assert.True(scene.inGameUI.activeSelf);
        Assert.False(scene.endGame.activeSelf);
        Assert.Equal(new Vector3(-0.495f, 0.543f, 1f), Runner.position);
        Assert.True(Runner.localScale.y > 0f);
        PoolHandler pool = scene.pool;
        // After the restart, every obstacle child is in exactly one of the five pools.
        Assert.Equal(scene.obstacles.childCount, pool.topSinglePool.Count + pool.botSinglePool.Count + pool.topLongPool.Count + pool.botLongPool.Count + pool.air.Count);
        Assert.All(Enumerable.Range(0, scene.obstacles.childCount), i => Assert.True(scene.obstacles.GetChild(i).position.x < -150f));
    }

    [Fact]
    public void EverySixthFinishedRoundShowsAnAdvert()
    {
        Play();

        // Each death and restart is one finished round, and no advert may be printed before the
        // sixth finishes.
        for (int round = 1; round <= 6; round++)
        {
            Assert.DoesNotContain("Advert", Printed);
            Until(() => !scene.player.activeSelf);
            Until(() => scene.endGame.activeSelf);
            Do("restart");
        }

        Assert.Contains("Advert shown", Printed);
    }

    [Fact]
    public void LoginShowsTheShareIconAndLogoutHidesIt()
    {
        Start();
        Do("wait 3.6", "login");
        Assert.True(FB.IsLoggedIn);
        Assert.True(scene.shareIcon.gameObject.activeSelf);

        // A second login toggles back to logged out.
        Do("login");
        Assert.False(FB.IsLoggedIn);
        Assert.False(scene.shareIcon.gameObject.activeSelf);
    }

    [Fact]
    public void SharePostsTheScoreOnlyWhenLoggedIn()
    {
        Start();
        Do("wait 3.6");
        // Two calls make the score 2, which the shared text must contain.
        scene.main.UpdateScore();
        scene.main.UpdateScore();
        Do("share");
        Assert.DoesNotContain("Feed story", Printed);

        Do("login", "share");
        Assert.Contains("I just scored 2 on SwipeLine", Printed);
    }

    [Fact]
    public void MenuPanelsTurnOnAndOff()
    {
        Start();
        Do("instructions on");
        Assert.True(scene.instructions.activeSelf);
        Do("instructions off");
        Assert.False(scene.instructions.activeSelf);

        // No command exists for the in-game UI toggle, so it is called directly.
        scene.menu.SetInGameUIState(true);
        Assert.True(scene.inGameUI.activeSelf);
        scene.menu.SetInGameUIState(false);
        Assert.False(scene.inGameUI.activeSelf);
    }

    [Fact]
    public void AnOrthographicCameraIsSizedAndAPerspectiveOneLeftAlone()
    {
        Start();
        AspectManager aspect = scene.camera.GetComponent<AspectManager>();
        // A half-height of 4.5 and a half-width of 8 give a 16 by 9 view.
        Assert.Equal(4.5f, scene.camera.orthographicSize, 3);
        Assert.Equal(-8f, aspect.BottomLeft.x, 3);
        Assert.Equal(4.5f, aspect.TopRight.y, 3);

        GameObject perspective = new GameObject("Perspective");
        Camera camera = perspective.AddComponent<Camera>();
        // The new camera keeps its default perspective mode, so AspectManager reports width 0 and
        // the size stays at 5.
        Assert.Equal(0f, perspective.AddComponent<AspectManager>().Width);
        Assert.Equal(5f, camera.orthographicSize);
    }

    [Fact]
    public void QuitEndsTheStart()
    {
        TextReader input = Console.In;
        // Console input is replaced by a command script so that Main runs unattended, and it is
        // restored afterwards so later tests are unaffected.
        Console.SetIn(new StringReader("quit\nwait 1\n"));
        Program.Main(new[] { "--offline" });
        Console.SetIn(input);

        Assert.Equal(2, Printed.Split('\n').Count(l => l.StartsWith("score")));
    }
}
