/*
 * Runs a player that either stands on top of the ground with positive gravity or hangs flipped
 * under it with negative gravity. The player can jump away from its surface or flip to the other
 * side. An owner calls LocalInputHandler, which first refreshes the grounded flag, then reads
 * swipes and arrow keys, and both inputs act only while grounded. Reset returns the player to the
 * top side.
 */
namespace SwipeLine
{
    using UnityEngine;

    public class PlayerHandler
    {
        /// <summary>
        /// Decides which way jumps go, which flips are allowed and which way the ground ray points.
        /// </summary>
        private bool _isPlayerOntop;
        /// <summary>
        /// Cleared by a jump and set again only by CheckIfGrounded, so no second jump can start in
        /// the air.
        /// </summary>
        private bool _isGrounded;

        private Rigidbody2D _rBody2D;
        private Transform _playerT;
        private AndriodSwipe _aSwipe;
        private AudioSource _jump;
        private AudioSource _switch;

        public PlayerHandler(Transform _playerTRef, Rigidbody2D _rBody2DRef, AudioSource _jumpRef, AudioSource _switchRef)
        {
            _isPlayerOntop = true;
            _isGrounded = true;

            _rBody2D = _rBody2DRef;
            _playerT = _playerTRef;
            _jump = _jumpRef;
            _switch = _switchRef;

            _aSwipe = new AndriodSwipe();
        }

        public void Reset()
        {
            _isGrounded = true;

            if (!_isPlayerOntop)
            {
                FlipUp();
            }
        }

        public void LocalInputHandler()
        {
            // Refreshed first, so a landing detected in this call already lets input act in the
            // same call.
            if (!_isGrounded)
            {
                _isGrounded = CheckIfGrounded();
            }

            AndriodInput();
            EditorInput();
        }

        private void EditorInput()
        {
            if (_isGrounded)
            {
                // Down on top flips under the ground, and Down when already under jumps downward;
                // Up mirrors this.
                if (Input.GetKeyDown(KeyCode.DownArrow))
                {
                    if (!_isPlayerOntop)
                    {
                        JumpDown();
                    }
                    else
                    {
                        FlipDown();
                    }
                }
                else if (Input.GetKeyDown(KeyCode.UpArrow))
                {
                    if (_isPlayerOntop)
                    {
                        JumpUp();
                    }
                    else
                    {
                        FlipUp();
                    }
                }
            }
        }

        private void AndriodInput()
        {
            // The swipe reader is polled even in the air, so a swipe finished mid-jump is used up
            // and dropped instead of acting on landing.
            SwipeState swipeState = _aSwipe.LocalUpdate();

            if (_isGrounded)
            {
                // A swipe only flips toward the other side, so a swipe toward the current side
                // does nothing; a tap jumps away from the current surface.
                switch (swipeState)
                {
                    case SwipeState.None:
                        break;
                    case SwipeState.Up:
                        if (!_isPlayerOntop)
                        {
                            FlipUp();
                        }
                        break;
                    case SwipeState.Down:
                        if (_isPlayerOntop)
                        {
                            FlipDown();
                        }
                        break;
                    case SwipeState.Tap:
                        if (_isPlayerOntop)
                        {
                            JumpUp();
                        }
                        else
                        {
                            JumpDown();
                        }
                        break;
                    default:
                        break;
                }
            }
        }

        private void IPhoneInput()
        {
        }

        private void FlipDown()
        {
            Vector3 newLocalScale = _playerT.localScale;
            Vector3 newPos = _playerT.position;

            // Scale y and position y shift by fixed amounts that FlipUp reverses; e.g. a y scale
            // of 0.5 becomes -0.5, mirroring the player, and the player moves 1.1 units down.
            newLocalScale.y += -1f;
            newPos.y -= 1.1f;

            _playerT.localScale = newLocalScale;
            _playerT.position = newPos;

            _rBody2D.gravityScale = -1.5f;

            _isPlayerOntop = false;
            _switch.Play();
        }

        private void FlipUp()
        {
            Vector3 newLocalScale = _playerT.localScale;
            Vector3 newPos = _playerT.position;

            newLocalScale.y += 1f;
            newPos.y += 1.1f;

            _playerT.localScale = newLocalScale;
            _playerT.position = newPos;
            _rBody2D.gravityScale = 1.5f;

            _isPlayerOntop = true;
            _switch.Play();
        }

        private void JumpDown()
        {
            // Pushes along -y with a force of 270, away from the underside; the gravity scale of
            // -1.5 then brings the player back up.
            _rBody2D.AddForce(-Vector2.up * 270f);
            _isGrounded = false;
            _jump.Play();
        }

        private void JumpUp()
        {
            _rBody2D.AddForce(Vector2.up * 270f);
            _isGrounded = false;
            _jump.Play();
        }

        private bool CheckIfGrounded()
        {
            // While still moving away from its surface, the player counts as airborne whatever
            // lies below.
            if (_rBody2D.velocity.y > 0f && _isPlayerOntop)
            {
                return false;
            }

            if (_rBody2D.velocity.y < 0f && !_isPlayerOntop)
            {
                return false;
            }

            if (_isPlayerOntop)
            {
                // A 0.35-unit ray toward the surface must hit a collider tagged Ground; any other
                // first hit counts as airborne.
                if (Physics2D.Raycast(_playerT.position, -Vector2.up, 0.35f).collider)
                {
                    if (Physics2D.Raycast(_playerT.position, -Vector2.up, 0.35f).collider.CompareTag("Ground") == true)
                    {
                        return true;
                    }

                    return false;
                }

                return false;
            }
            else
            {
                if (Physics2D.Raycast(_playerT.position, Vector2.up, 0.35f).collider)
                {
                    if (Physics2D.Raycast(_playerT.position, Vector2.up, 0.35f).collider.CompareTag("Ground") == true)
                    {
                        return true;
                    }

                    return false;
                }

                return false;
            }
        }
    }
}
