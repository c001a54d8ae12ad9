/*
 * Runs one game scene. Awake builds the helper objects and, when a web request succeeds and dev
 * mode is off, sets up Facebook and ads. It then starts a coroutine that shows the splash before
 * the first run begins. While the game is neither finished nor paused, Update and FixedUpdate pass
 * per-frame work to the player, platform, obstacle and level handlers. OnEndGame stops play, fills
 * the end screen, saves a new best score and decides whether to show an ad, and OnNewGame resets
 * everything for the next run.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace SwipeLine {
    public class SLMain : MonoBehaviour {

        #region Variables

        [SerializeField]
        private GameObject _player;
        [SerializeField]
        private GameObject _particle;
        [SerializeField]
        private Transform[] _platforms;
        [SerializeField]
        private GameObject[] _allObstacles;
        [SerializeField]
        private Transform _obstacles;
        [SerializeField]
        private bool _isDev;
        [SerializeField]
        private PoolHandler _poolHandler;
        [SerializeField]
        private AudioSource[] _audio;
        [SerializeField]
        private MenuHandler _menuHandler;
        [SerializeField]
        private PlatformHandler _platformHandler;
        /// <summary>
        /// This URL is only used to test reachability: any completed HTTP response counts as being
        /// online.
        /// </summary>
        [SerializeField]
        private string _internetCheckURL = "http://google.com";

        private PlayerHandler _playerHandler;
        private FacebookSL _facebook;
        private Adverts _adverts;
        private ObstacleHandler _obsHandler;
        private LevelGenerator _levelGenerator;
        private ScoreHolder _scoreHolder;

        private bool _isGameFinished;
        private bool _isGamePaused;
        /// <summary>
        /// This stays false until FirstLaunch finishes, so PauseGame does nothing during the
        /// splash.
        /// </summary>
        private bool _isStartupFinished;

        public void UpdateScore() {
            _scoreHolder.score++;
            _menuHandler.UpdateScore(_scoreHolder.score);
        }

        public void CloseApplication() {
            Application.Quit();
        }

        #region EndCore

        public void OnEndGame() {
            _isGameFinished = true;

            SpawnDeathParticle();
            SetPlayerState(false);

            _menuHandler.SetEndGameState(true);
            _menuHandler.UpdateScore(_scoreHolder.score);
            // The menu receives the previous best score here, because the new best is only saved
            // in the lines below.
            _menuHandler.OnGameFinish(_scoreHolder.score, _scoreHolder.myHighScore);

            if (_scoreHolder.CheckIfHighScore()) {
                _scoreHolder.OnNewHighscore();
                _menuHandler.UpdateHighscore(_scoreHolder.myHighScore);
            }

            // CheckAdDisplay also changes the play counter, so it must be called exactly once per
            // finished game.
            _menuHandler.adDisplay = CheckAdDisplay();
        }

        /// <summary>
        /// Counter trace from 0: calls one to five return false and raise it to 5, then the sixth
        /// call resets it to 0 and returns true, so an ad shows on every sixth game. In dev mode
        /// the counter keeps rising and this never returns true.
        /// </summary>
        public bool CheckAdDisplay() {
            if (_scoreHolder.amountPlayed >= 5 && !_isDev) {
                _scoreHolder.amountPlayed = 0;
                return true;
            }
            else {
                _scoreHolder.amountPlayed++;
                return false;
            }
        }

        #endregion EndCore

        /// <summary>
        /// Toggles pause, but only after startup and before the game ends. The timeScale of 0 also
        /// stops FixedUpdate and scaled timers, not just the handler updates.
        /// </summary>
        public void PauseGame() {
            if (_isStartupFinished && !_isGameFinished) {
                _isGamePaused = !_isGamePaused;
                _menuHandler.OnPauseOpposite(_isGamePaused);

                if (_isGamePaused) {
                    Time.timeScale = 0;
                }
                else {
                    Time.timeScale = 1;
                }

            }
        }

        public void OnNewGame() {
            _scoreHolder.score = 0;
            _menuHandler.UpdateScore(0);

            _isGameFinished = false;
            _menuHandler.SetEndGameState(false);

            _levelGenerator.Reset();
            _playerHandler.Reset();
            ResetPositions();

            // The player is turned back on only after ResetPositions, so it appears at the start
            // point.
            SetPlayerState(true);
            _menuHandler.OnGameStart();
        }

        /// <summary>
        /// Logs out when already logged in. Otherwise it needs the reachability test to pass. If
        /// the SDK is not yet initialized, this press only runs HandleInits and does not log in.
        /// </summary>
        public void LoginToFacebook() {
            if (!FB.IsLoggedIn) {
                if (DoesHaveInternet(_internetCheckURL)) {
                    if (FB.IsInitialized)
                        _facebook.Login();
                    else
                        HandleInits();
                }
            }
            else {
                LogoutOfFacebook();
            }
        }

        public void LogoutOfFacebook() {
            _facebook.Logout();
        }

        /// <summary>
        /// Does nothing when the player is not logged in.
        /// </summary>
        public void ShareFacebookScore() {
            if (FB.IsLoggedIn) {
                if (FB.IsInitialized)
                    _facebook.ShareScore(_scoreHolder.score);
                else
                    HandleInits();
            }
        }

        private void SpawnDeathParticle() {
            Instantiate(_particle, _player.transform.position,Quaternion.identity);
            // Audio slot 2 is played on death; slots 0 and 1 are given to PlayerHandler.
            _audio[2].Play();
        }

        private void ResetPositions() {
            _obstacles.position = new Vector3(0, 0, 2);
            _player.transform.position = new Vector3(-0.495f, 0.543f, 1);
        }

        private void SetPlayerState(bool _state) {
            _player.SetActive(_state);
        }

        #endregion Variables

        #region Unity Inherited

        private void Awake() {
            Application.targetFrameRate = 60;
            // This must run before HandleInits and the highscore update below, which use these
            // objects.
            CreateInstances();

            // GetResponse waits synchronously, so Awake does not continue until the test answers
            // or fails.
            if (DoesHaveInternet(_internetCheckURL) && !_isDev) {
                HandleInits();
            }

            StartCoroutine(FirstLaunch());
            _menuHandler.UpdateHighscore(_scoreHolder.myHighScore);
        }

        private void CreateInstances() {
            _playerHandler = new PlayerHandler(_player.transform, _player.GetComponent<Rigidbody2D>(), _audio[0], _audio[1]);
            _facebook = new FacebookSL();
            _adverts = new Adverts();
            _obsHandler = new ObstacleHandler(_obstacles);
            _levelGenerator = new LevelGenerator(_obstacles, _allObstacles, _poolHandler);
            _scoreHolder = new ScoreHolder();
        }

        private void HandleInits() {
            _facebook.InitFacebook();
            _adverts.InitAds();
        }

        private void Update() {
            if (!_isGameFinished && !_isGamePaused) {
                _playerHandler.LocalInputHandler();
                _platformHandler.LocalUpdate();
                _obsHandler.LocalUpdate();
            }
        }

        private void FixedUpdate() {
            if (!_isGameFinished && !_isGamePaused) {
                _platformHandler.LocalFixedUpdate();
                _obsHandler.LocalFixedUpdate();
                _levelGenerator.LocalFixedUpdate();
            }
        }

        #endregion Unity Inherited

        #region Helpers

        /// <summary>
        /// Any exception, such as a DNS failure, a timeout or an error status, gives false. The
        /// using block disposes the response.
        /// </summary>
        private bool DoesHaveInternet(string _src) {
            var request = (System.Net.HttpWebRequest)System.Net.WebRequest.Create(_src);
            try {

                using (var response = (System.Net.HttpWebResponse)request.GetResponse())
                    return true;

            }
            catch {
                return false;
            }
        }

        private IEnumerator FirstLaunch() {
            // Pausing is done with the flag alone, since WaitForSeconds uses scaled time and would
            // never finish at a timeScale of 0.
            _isGamePaused = true;
            yield return new WaitForSeconds(3.6f);
            _menuHandler.TurnSplashOff();
            _menuHandler.adRef = _adverts;
            _isGamePaused = false;
            _isStartupFinished = true;
            // Once startup is finished, this toggles the flag back to paused and sets timeScale to
            // 0, so the first run starts paused until PauseGame is called again.
            PauseGame();
            OnNewGame();
        }


        #endregion Helpers

    }
}
