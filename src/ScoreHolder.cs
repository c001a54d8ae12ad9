/*
 * Holds the current run's score, the best score and a play counter. The constructor loads the best
 * score from PlayerPrefs and writes it into the Text tagged HighScore. OnNewHighscore later saves
 * a new best under the same key. amountPlayed is not saved, so it starts at 0 each time a
 * ScoreHolder is built.
 */
using UnityEngine;
using UnityEngine.UI;

public class ScoreHolder {

    #region Variables

    private void SetHighscoreText() {
        GameObject.FindWithTag("HighScore").GetComponent<Text>().text = myHighScore.ToString();
    }

    /// <summary>
    /// The check is strictly greater, so equalling the stored best does not count as a new high
    /// score.
    /// </summary>
    public bool CheckIfHighScore() {
        if (score > myHighScore) {
            return true;
        }
        else {
            return false;
        }
    }

    public void OnNewHighscore() {
        myHighScore = score;
        PlayerPrefs.SetInt("25KFEA9J1", myHighScore);
    }

    #endregion Variables
    #region Refs

    public int score {
        get; set;
    }

    public int myHighScore {
        get; set;
    }

    public int amountPlayed {
        get; set;
    }

    #endregion Refs

    public ScoreHolder() {
        myHighScore = PlayerPrefs.GetInt("25KFEA9J1",0);
        SetHighscoreText();
    }

}
