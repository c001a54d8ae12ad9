/*
 * Switches the game's UI panels and score labels on and off when game code calls it. Each public
 * method touches only the panels and labels it works on. Ending a game takes two calls:
 * OnGameFinish fills the end panel's labels and hides the in-game UI, and SetEndGameState(true)
 * opens the end panel after a delay, through a coroutine that may show an advert first.
 */
using System.Collections;
using SwipeLine;
using UnityEngine;
using UnityEngine.UI;

public class MenuHandler : MonoBehaviour
{
    [SerializeField]
    private GameObject _endGame = null;

    [SerializeField]
    private GameObject _inGameUI = null;

    [SerializeField]
    private GameObject _pause = null;

    [SerializeField]
    private GameObject _splash = null;

    [SerializeField]
    private GameObject _instruction = null;

    [SerializeField]
    private Text _inGameScore = null;

    [SerializeField]
    private Text _gameHighscore = null;

    [SerializeField]
    private Text _endGameS = null;

    [SerializeField]
    private Text _endGameHS = null;

    [SerializeField]
    private Button _ShareIcon = null;

    /// <summary>
    /// Must be assigned whenever adDisplay is true, because the end-game coroutine then calls it.
    /// </summary>
    public Adverts adRef { get; set; }
    public bool adDisplay { get; set; }

    private void Awake()
    {
        OnLoad();
    }

    public void OnLoad()
    {
    }

    public void OnGameFinish(int _score, int _maxScore)
    {
        _endGameS.text = _score.ToString();
        _endGameHS.text = _maxScore.ToString();

        _inGameUI.SetActive(false);
    }

    public void OnGameStart()
    {
        _inGameUI.SetActive(true);
    }

    /// <summary>
    /// The instruction panel is hidden whichever way the pause panel is switched.
    /// </summary>
    public void OnPauseOpposite(bool _state)
    {
        _pause.SetActive(_state);
        _instruction.SetActive(false);
    }

    public void OnFacebookLoggedout()
    {
        _ShareIcon.gameObject.SetActive(false);
    }

    public void OnFacebookLogin()
    {
        _ShareIcon.gameObject.SetActive(true);
    }

    public void TurnSplashOff()
    {
        _splash.SetActive(false);
    }

    public void UpdateScore(int _nVal)
    {
        _inGameScore.text = _nVal.ToString();
    }

    public void SetInstructionsState(bool _state)
    {
        _instruction.SetActive(_state);
    }

    /// <summary>
    /// Writes the value into both the _gameHighscore and _endGameHS labels.
    /// </summary>
    public void UpdateHighscore(int _nVal)
    {
        _gameHighscore.text = _nVal.ToString();
        _endGameHS.text = _nVal.ToString();
    }

    public void SetInGameUIState(bool _state)
    {
        _inGameUI.SetActive(_state);
    }

    /// <summary>
    /// Opening goes through the delayed coroutine, while closing takes effect at once.
    /// </summary>
    public void SetEndGameState(bool _state)
    {
        if (_state)
        {
            StartCoroutine(WaitBeforeEndGame());
        }
        else
        {
            _endGame.SetActive(_state);
        }
    }

    private void LocalSetEndState()
    {
        _endGame.SetActive(true);
    }

    /// <summary>
    /// Waits 1.2 seconds, shows an advert if enabled, then opens the end panel even if no
    /// advert was ready.
    /// </summary>
    private IEnumerator WaitBeforeEndGame()
    {
        yield return new WaitForSeconds(1.2f);

        if (adDisplay)
        {
            adRef.DisplayAdvert(true);
        }

        LocalSetEndState();
    }
}
