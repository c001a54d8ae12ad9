// The scene that Unity would load, built in code as its loader would: the objects and components the
// scripts expect, their [SerializeField] fields set by reflection, then activated in order. It also
// feeds the input a device sends and reads the state a player would see.
using System;
using System.Linq;
using System.Reflection;
using SwipeLine;
using UnityEngine;
using UnityEngine.UI;

namespace Example
{
    public class Scene
    {
        public readonly SLMain main;
        public readonly MenuHandler menu;
        public readonly GameObject player, endGame, inGameUI, pause, splash, instructions;
        public readonly Text inGameScore, best, endScore, endBest;
        public readonly Button shareIcon;
        public readonly Camera camera;
        public readonly Transform obstacles;
        public readonly Transform[] platforms;
        public readonly PoolHandler pool;
        public readonly GameObject[] prefabs;
        public readonly AudioSource[] audio;
        public readonly AudioSource scoreSound;

        /// <param name="_internetCheckURL">Where SLMain checks for internet.</param>
        public Scene(string _internetCheckURL)
        {
            Host.NewScene();

            GameObject menuObject = Make("Menu");
            menu = menuObject.AddComponent<MenuHandler>();
            endGame = Make("EndGame", menuObject);
            endScore = Make("EndScore", endGame).AddComponent<Text>();
            endBest = Make("EndBest", endGame).AddComponent<Text>();
            inGameUI = Make("InGameUI", menuObject);
            inGameScore = Make("Score", inGameUI).AddComponent<Text>();
            pause = Make("Pause", menuObject);
            splash = Make("Splash", menuObject);
            instructions = Make("Instructions", menuObject);
            best = Make("HighScore", menuObject, "HighScore").AddComponent<Text>();
            shareIcon = Make("ShareIcon", menuObject).AddComponent<Button>();

            foreach (GameObject hidden in new[] { endGame, inGameUI, pause, instructions, shareIcon.gameObject })
            {
                hidden.SetActive(false);
            }

            Set(menu, "_endGame", endGame, "_inGameUI", inGameUI, "_pause", pause, "_splash", splash,
                "_instruction", instructions, "_inGameScore", inGameScore, "_gameHighscore", best,
                "_endGameS", endScore, "_endGameHS", endBest, "_ShareIcon", shareIcon);

            GameObject cameraObject = Make("Main Camera");
            cameraObject.transform.position = new Vector3(0f, 0f, -10f);
            camera = cameraObject.AddComponent<Camera>();
            camera.orthographic = true;
            cameraObject.AddComponent<AspectManager>().UnitsForWidth = 16f;

            GameObject sounds = Make("Audio");
            audio = new[] { sounds.AddComponent<AudioSource>(), sounds.AddComponent<AudioSource>(), sounds.AddComponent<AudioSource>() };
            scoreSound = sounds.AddComponent<AudioSource>();

            // Ground pieces 10 wide along y 0; one past x -15 moves 10 behind the last.
            GameObject ground = Make("Ground");
            platforms = Enumerable.Range(0, 3).Select(i => Box(Make("Platform", ground, "Ground"), 10f, 0.4f, false, new Vector3(10f * i, 0f, 0f))).ToArray();
            PlatformHandler platformHandler = ground.AddComponent<PlatformHandler>();
            Set(platformHandler, "_platforms", platforms, "_minX", -15f, "_offset", 10f, "_lastPos", platforms[2]);

            obstacles = Make("Obstacles").transform;
            obstacles.position = new Vector3(0f, 0f, 2f);

            // Off screen past the left edge of the 16 units the camera shows.
            GameObject poolObject = Make("Pool");
            Box(poolObject, 1f, 10f, true, new Vector3(-12f, 0f, 0f));
            pool = poolObject.AddComponent<PoolHandler>();

            // Prefabs sit under an object that is never activated, so they stay out of play. Singles
            // can be jumped, longs are too wide for a jump, and Air spans the runner's path on both
            // sides of the line, thin enough that an obstacle beside it is touched a step earlier.
            GameObject assets = Make("Prefabs");
            prefabs = new[] { ("TopS", 0.3f, 0.3f), ("BotS", 0.3f, 0.3f), ("TopL", 2.5f, 0.3f), ("BotL", 2.5f, 0.3f), ("Air", 0.02f, 4f) }
                .Select(o => Box(Make(o.Item1, assets, o.Item1), o.Item2, o.Item3, true, Vector3.zero).gameObject).ToArray();
            GameObject particle = Make("DeathParticle", assets);
            particle.AddComponent<ParticleSystem>().duration = 1f;
            particle.AddComponent<ParticleKiller>();

            GameObject mainObject = Make("Main");
            main = mainObject.AddComponent<SLMain>();

            // The runner's y scale of 0.5 is mirrored by the flips' -1 and +1.
            player = Make("Player");
            player.transform.localScale = new Vector3(1f, 0.5f, 1f);
            player.AddComponent<Rigidbody2D>().gravityScale = 1.5f;
            Box(player, 0.3f, 0.6f, false, new Vector3(-0.495f, 0.543f, 1f));
            Set(player.AddComponent<PlayerDeathScoreHandler>(), "_main", main, "_scoreSound", scoreSound);

            Set(main, "_player", player, "_particle", particle, "_platforms", platforms, "_allObstacles", prefabs,
                "_obstacles", obstacles, "_isDev", false, "_poolHandler", pool, "_audio", audio, "_menuHandler", menu,
                "_platformHandler", platformHandler, "_internetCheckURL", _internetCheckURL);

            foreach (GameObject root in new[] { menuObject, cameraObject, sounds, ground, obstacles.gameObject, poolObject, player, mainObject })
            {
                root.SetActive(true);
            }
        }

        /// <summary>
        /// Carries out one command of the start; false when it is not one.
        /// </summary>
        public bool Command(string _line)
        {
            string[] words = _line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
            float seconds = 0f;

            switch (words.FirstOrDefault() != "wait" ? string.Join(" ", words) : words.Length == 2 && float.TryParse(words[1], out seconds) ? "wait" : "")
            {
                case "wait":
                    Frames((int)Math.Round(seconds * 60f));
                    break;
                case "tap":
                    Touches(0f, TouchPhase.Began, TouchPhase.Ended);
                    break;
                case "swipe up":
                    Touches(40f, TouchPhase.Began, TouchPhase.Moved, TouchPhase.Ended);
                    break;
                case "swipe down":
                    Touches(-40f, TouchPhase.Began, TouchPhase.Moved, TouchPhase.Ended);
                    break;
                case "key up":
                    Input.keysDown.Add(KeyCode.UpArrow);
                    Frames(1);
                    break;
                case "key down":
                    Input.keysDown.Add(KeyCode.DownArrow);
                    Frames(1);
                    break;
                case "pause":
                    main.PauseGame();
                    break;
                case "restart":
                    main.OnNewGame();
                    break;
                case "login":
                    main.LoginToFacebook();
                    break;
                case "share":
                    main.ShareFacebookScore();
                    break;
                case "instructions on":
                    menu.SetInstructionsState(true);
                    break;
                case "instructions off":
                    menu.SetInstructionsState(false);
                    break;
                case "quit":
                    main.CloseApplication();
                    break;
                default:
                    return false;
            }

            return true;
        }

        /// <summary>
        /// What a player would see: scores, panels, share icon, time scale, the runner and the
        /// obstacles ahead of it.
        /// </summary>
        public string State()
        {
            string panels = string.Join(" ", new[] { splash, pause, instructions, inGameUI }.Where(p => p.activeSelf).Select(p => p.name)
                .Concat(endGame.activeSelf ? new[] { $"EndGame(score {endScore.text}, best {endBest.text})" } : new string[0]));
            Vector3 at = player.transform.position;
            string runner = player.activeSelf ? $"y {at.y:0.00} {(at.y > 0f ? "on top" : "below")}" : "hidden";
            string ahead = string.Join(" ", Enumerable.Range(0, obstacles.childCount).Select(i => obstacles.GetChild(i))
                .Where(o => !o.CompareTag("Air") && o.position.x > at.x - 2f && o.position.x < 10f)
                .OrderBy(o => o.position.x).Select(o => $"{o.gameObject.tag}@{o.position.x:0.0}"));
            return $"score {inGameScore.text} | best {best.text} | panels: {panels} | share icon {(shareIcon.gameObject.activeSelf ? "shown" : "hidden")}"
                + $" | time scale {Time.timeScale} | runner {runner} | ahead: {ahead}";
        }

        public void Frames(int _count)
        {
            for (int i = 0; i < _count; i++)
            {
                Host.Frame();
            }
        }

        /// <summary>
        /// One finger, one phase a frame, as a device sends them; moves go _dy pixels up.
        /// </summary>
        private void Touches(float _dy, params TouchPhase[] _phases)
        {
            foreach (TouchPhase phase in _phases)
            {
                Vector2 position = new Vector2(200f, 400f + (phase == TouchPhase.Began ? 0f : _dy));
                Input.touches = new[] { new Touch { fingerId = 0, position = position, phase = phase } };
                Frames(1);
            }
        }

        /// <summary>
        /// A new object; one without a parent stays inactive until the scene activates it.
        /// </summary>
        private static GameObject Make(string _name, GameObject _parent = null, string _tag = "Untagged")
        {
            GameObject made = new GameObject(_name) { tag = _tag };
            made.SetActive(_parent != null);
            made.transform.SetParent(_parent?.transform);
            return made;
        }

        private static Transform Box(GameObject _owner, float _width, float _height, bool _isTrigger, Vector3 _position)
        {
            BoxCollider2D box = _owner.AddComponent<BoxCollider2D>();
            box.size = new Vector2(_width, _height);
            box.isTrigger = _isTrigger;
            _owner.transform.position = _position;
            return _owner.transform;
        }

        /// <summary>
        /// Sets serialized fields by name and value pairs, as Unity's loader does.
        /// </summary>
        public static void Set(object _target, params object[] _pairs)
        {
            for (int i = 0; i < _pairs.Length; i += 2)
            {
                _target.GetType().GetField((string)_pairs[i], BindingFlags.Instance | BindingFlags.NonPublic).SetValue(_target, _pairs[i + 1]);
            }
        }
    }
}
