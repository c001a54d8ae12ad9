/*
 * Checks the lower-level rules beneath the gameplay tests: the generator's obstacle codes, batch
 * spawning as the obstacle parent scrolls, pool handout, swipe detection from raw touches, advert
 * cadence, replacement of the best score, pause guards and login setup. The generator's private
 * _obsMap is read by reflection, and Scene.Set writes private fields so that dev builds and
 * connectivity can be switched mid-test.
 */
using System.Linq;
using System.Reflection;
using Example;
using SwipeLine;
using UnityEngine;
using Xunit;

/// <summary>
/// The rules that the jobs rest on.
/// </summary>
public class RuleTests : GameTest
{
    [Fact]
    public void EveryGeneratedMapKeepsThePlacementRules()
    {
        // The scene supplies the obstacle parent, prefabs and pool that the generator needs.
        Start();
        LevelGenerator generator = new LevelGenerator(scene.obstacles, scene.prefabs, scene.pool);
        FieldInfo map = typeof(LevelGenerator).GetField("_obsMap", BindingFlags.Instance | BindingFlags.NonPublic);

        // Maps are random, so 300 of them are checked.
        for (int n = 0; n < 300; n++)
        {
            generator.GenerateMap(5);
            byte[,] codes = (byte[,])map.GetValue(generator);

            for (int x = 0; x < 100; x++)
            {
                // Only every fifth column may hold obstacles, and each such column must hold one.
                if (x % 5 != 0)
                {
                    Assert.True(codes[x, 0] == 0 && codes[x, 1] == 0);
                    continue;
                }

                Assert.True(codes[x, 0] != 0 || codes[x, 1] != 0);
                // Codes 3 and 4 name long top and long bottom obstacles in the tags table below,
                // and they never share a column.
                Assert.False(codes[x, 0] == 3 && codes[x, 1] == 4);
                // The bottom row never takes the odd codes 1 or 3, which the tags table lists as
                // top obstacles.
                Assert.Contains(codes[x, 1], new byte[] { 0, 2, 4 });

                if (x >= 10)
                {
                    // No side gets three long obstacles in three consecutive occupied columns.
                    Assert.False(codes[x, 0] == 3 && codes[x - 5, 0] == 3 && codes[x - 10, 0] == 3);
                    Assert.False(codes[x, 1] == 4 && codes[x - 5, 1] == 4 && codes[x - 10, 1] == 4);
                }
            }
        }
    }

    [Fact]
    public void ABatchOfTheNextFiveColumnsIsSpawnedOncePerFiveUnitsOfScroll()
    {
        Start();
        LevelGenerator generator = new LevelGenerator(scene.obstacles, scene.prefabs, scene.pool);
        generator.Reset();
        byte[,] codes = (byte[,])typeof(LevelGenerator).GetField("_obsMap", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(generator);
        // Indexed by obstacle code.
        string[] tags = { "Air", "TopS", "BotS", "TopL", "BotL" };

        // Moves the parent to x and runs one fixed update. When children were added, their tags
        // must match the next ten codes regardless of order.
        int SpawnedAt(float _x)
        {
            int before = scene.obstacles.childCount;
            scene.obstacles.position = new Vector3(_x, 0f, 2f);
            generator.LocalFixedUpdate();
            int after = scene.obstacles.childCount;

            if (after > before)
            {
                // Child i comes from column i / 2, row i % 2.
                Assert.Equal(Enumerable.Range(before, 10).Select(i => tags[codes[i / 2, i % 2]]).OrderBy(t => t),
                    Enumerable.Range(before, after - before).Select(i => scene.obstacles.GetChild(i).gameObject.tag).OrderBy(t => t));
            }

            return after;
        }

        // At x 0, the first batch spawns, with its last child at x 9.
        Assert.Equal(10, SpawnedAt(0f));
        Assert.Equal(9f, scene.obstacles.GetChild(9).position.x);
        // No new batch appears until the parent passes -5, and then none until it passes -10, so
        // one batch comes per 5 units of scroll.
        Assert.Equal(10, SpawnedAt(-0.9f));
        Assert.Equal(10, SpawnedAt(-4.9f));
        Assert.Equal(20, SpawnedAt(-5.2f));
        Assert.Equal(20, SpawnedAt(-5.9f));
        Assert.Equal(20, SpawnedAt(-7f));
        Assert.Equal(30, SpawnedAt(-10.1f));
    }

    [Fact]
    public void ThePoolTakesAnObstacleOnceAndHandsItOutOnTheNextSpawn()
    {
        Play();
        scene.player.SetActive(false);
        Do("wait 0.1");
        Transform air = Enumerable.Range(0, scene.obstacles.childCount).Select(i => scene.obstacles.GetChild(i)).First(o => o.CompareTag("Air"));

        // At x -12 the obstacle is past the left limit, so it is pooled and parked below -90.
        air.position = new Vector3(-12f, 0f, 2f);
        Do("wait 0.05");
        Assert.True(air.position.x < -90f);
        // Sending it past the limit again must not add a second pool entry.
        air.position = new Vector3(-12f, 0f, 2f);
        Do("wait 0.05");
        Assert.Single(scene.pool.air, air);

        // The next spawn reuses it at the rightmost column, near x 9, minus the scroll since the
        // spawn, and takes it out of the pool.
        Until(() => air.position.x > 0f);
        Assert.InRange(air.position.x, 8.8f, 9f);
        Assert.DoesNotContain(air, scene.pool.air);
    }

    [Fact]
    public void SwipesNeedTheThresholdAVerticalPartAndTheFirstFinger()
    {
        AndriodSwipe swipe = new AndriodSwipe();

        SwipeState Feed(params (int finger, TouchPhase phase, float x, float y)[] _touches)
        {
            // Input.touches is set directly, so each call acts as one frame.
            Input.touches = _touches.Select(t => new Touch { fingerId = t.finger, phase = t.phase, position = new Vector2(t.x, t.y) }).ToArray();
            return swipe.LocalUpdate();
        }

        Feed((0, TouchPhase.Began, 0f, 0f));
        // A vertical move of 15 is still below the threshold and ends as a tap.
        Assert.Equal(SwipeState.None, Feed((0, TouchPhase.Moved, 0f, 15f)));
        Assert.Equal(SwipeState.Tap, Feed((0, TouchPhase.Ended, 0f, 15f)));

        Feed((0, TouchPhase.Began, 0f, 0f));
        // A purely horizontal move of 20 yields no swipe and no tap.
        Assert.Equal(SwipeState.None, Feed((0, TouchPhase.Moved, 20f, 0f)));
        Assert.Equal(SwipeState.None, Feed((0, TouchPhase.Ended, 20f, 0f)));

        Feed((0, TouchPhase.Began, 0f, 0f));
        Feed((1, TouchPhase.Began, 0f, 0f));
        // Finger 1 moves down 30 but is ignored, and finger 0's upward 20 gives Up.
        Assert.Equal(SwipeState.Up, Feed((1, TouchPhase.Moved, 0f, -30f), (0, TouchPhase.Moved, 0f, 20f)));
    }

    [Fact]
    public void AdvertsComeEverySixthRoundNeverInDevBuildsAndOnlyOnceInitialised()
    {
        Start();
        // Only the sixth of seven calls is true, so the count starts again after an advert.
        Assert.Equal(new[] { false, false, false, false, false, true, false }, Enumerable.Range(0, 7).Select(_ => scene.main.CheckAdDisplay()));

        Scene.Set(scene.main, "_isDev", true);
        Assert.DoesNotContain(true, Enumerable.Range(0, 12).Select(_ => scene.main.CheckAdDisplay()));

        // Offline, five calls followed by a death still print no advert.
        Play(false);
        Enumerable.Range(0, 5).ToList().ForEach(_ => scene.main.CheckAdDisplay());
        Until(() => scene.endGame.activeSelf);
        Assert.DoesNotContain("Advert", Printed);
    }

    [Fact]
    public void OnlyAHigherScoreReplacesTheBest()
    {
        PlayerPrefs.SetInt(BestKey, 5);
        Play();
        scene.main.UpdateScore();
        // A score of 1 is below the saved 5, so both the text and the prefs keep 5.
        scene.main.OnEndGame();

        Assert.Equal("5", scene.best.text);
        Assert.Equal(5, PlayerPrefs.GetInt(BestKey, 0));
    }

    [Fact]
    public void PauseIsIgnoredDuringTheSplashAndAfterDeath()
    {
        Start();
        // During the splash, pausing shows no panel.
        scene.main.PauseGame();
        Assert.False(scene.pause.activeSelf);

        Do("wait 3.6", "pause");
        // After death, pause leaves time running and the panel hidden.
        scene.main.OnEndGame();
        Do("pause");
        Assert.Equal(1f, Time.timeScale);
        Assert.False(scene.pause.activeSelf);
    }

    [Fact]
    public void LoginFirstInitialisesTheSdkAndDoesNothingOffline()
    {
        Start(false);
        Do("wait 3.6", "login");
        Assert.False(FB.IsInitialized);

        // The first online login only initialises the SDK and does not log in, and the second logs
        // in.
        Scene.Set(scene.main, "_internetCheckURL", Program.InternetCheckURL(true));
        Do("login");
        Assert.True(FB.IsInitialized);
        Assert.False(scene.shareIcon.gameObject.activeSelf);
        Do("login");
        Assert.True(scene.shareIcon.gameObject.activeSelf);
    }
}
