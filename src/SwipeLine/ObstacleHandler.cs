/*
 * Scrolls the obstacle parent left along its local x at 3.75 units a second. The speed doubles to
 * 7.5 when the smoothed frame rate is 25 fps or lower; e.g. a smoothDeltaTime of 0.05 s means 20
 * fps and selects 7.5.
 */
namespace SwipeLine
{
    using UnityEngine;

    public class ObstacleHandler
    {
        private Transform _obstacles;
        private float _speed = -3.75f;

        public ObstacleHandler(Transform _obstaclesRef)
        {
            _obstacles = _obstaclesRef;
        }

        public void LocalFixedUpdate()
        {
            if (1f / Time.smoothDeltaTime <= 25f)
            {
                _speed = -7.5f;
            }
            else
            {
                _speed = -3.75f;
            }
        }

        public void LocalUpdate()
        {
            _obstacles.Translate(_speed * Time.deltaTime, 0f, 0f);
        }
    }
}
