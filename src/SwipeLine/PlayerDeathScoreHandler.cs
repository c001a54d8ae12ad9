/*
 * Turns the player's trigger contacts into scoring or game over. A Score or Air tag calls
 * SLMain.UpdateScore at most once per 0.15 s, and any other tag ends the game.
 */
namespace SwipeLine
{
    using System.Collections;
    using UnityEngine;

    public class PlayerDeathScoreHandler : MonoBehaviour
    {
        [SerializeField]
        private SLMain _main = null;

        [SerializeField]
        private AudioSource _scoreSound = null;
        private bool _canCollScore = true;

        public void OnTriggerEnter2D(Collider2D _col2D)
        {
            if (_col2D.CompareTag("Score") || _col2D.CompareTag("Air") == true)
            {
                if (_canCollScore)
                {
                    StartCoroutine(ScoreManager());
                }
            }
            else
            {
                // Stopping coroutines cancels any pending lockout, so _canCollScore is set back by
                // hand.
                _main.OnEndGame();
                StopAllCoroutines();
                _canCollScore = true;
            }
        }

        private IEnumerator ScoreManager()
        {
            _main.UpdateScore();
            _canCollScore = false;
            _scoreSound.Play();
            yield return new WaitForSeconds(0.15f);
            _canCollScore = true;
        }
    }
}
