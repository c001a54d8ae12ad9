/*
 * Turns touch input into at most one swipe or tap per finger press, polled through LocalUpdate.
 * Only one finger is tracked at a time: the first touch to begin while none is tracked. Its start
 * position is kept until the touch is classified.
 */
namespace SwipeLine
{
    using UnityEngine;

    public class AndriodSwipe
    {
        private Vector2 _startPos;
        /// <summary>
        /// Swipe threshold in screen pixels, compared against the straight-line distance from the
        /// start point.
        /// </summary>
        private float _minMovement = 15f;
        private int _swipeID = -1;

        /// <summary>
        /// Local update.
        /// </summary>
        public SwipeState LocalUpdate()
        {
            // Check to see if we have any touches.
            if (Input.touchCount > 0)
            {
                for (int i = 0; i < Input.touches.Length; i++)
                {
                    Vector2 currentPos = Input.touches[i].position;

                    if (Input.touches[i].phase == TouchPhase.Began && _swipeID == -1)
                    {
                        _swipeID = Input.touches[i].fingerId;
                        _startPos = currentPos;
                    }
                    else if (Input.touches[i].fingerId == _swipeID)
                    {
                        Vector2 vector = currentPos - _startPos;

                        // Distance is tested only on a Moved frame; e.g. moving from (100,200) to
                        // (105,220) covers about 20.6, so the result is Up. A touch that ends
                        // without such a Moved frame is a Tap, however far it went.
                        if (Input.touches[i].phase == TouchPhase.Moved && vector.magnitude > _minMovement)
                        {
                            _swipeID = -1;

                            if (vector.y > 0f)
                            {
                                return SwipeState.Up;
                            }
                            else if (vector.y < 0f)
                            {
                                return SwipeState.Down;
                            }
                        }
                        else if (Input.touches[i].phase == TouchPhase.Ended || Input.touches[i].phase == TouchPhase.Canceled)
                        {
                            _swipeID = -1;
                            return SwipeState.Tap;
                        }
                    }
                }
            }

            return SwipeState.None;
        }
    }
}
