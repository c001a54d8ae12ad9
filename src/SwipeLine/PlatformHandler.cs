/*
 * Scrolls a set of background pieces to the left and recycles each one that reaches _minX. A
 * recycled piece is placed one _offset past _lastPos, which then points at it, so the pieces form
 * an endless strip. LocalFixedUpdate and LocalUpdate are not Unity messages, so an owner must call
 * them; speed follows the same frame-rate rule as ObstacleHandler.
 */
namespace SwipeLine
{
    using UnityEngine;

    public class PlatformHandler : MonoBehaviour
    {
        [SerializeField]
        private Transform[] _platforms = null;

        [SerializeField]
        private float _minX = 0f;

        [SerializeField]
        private float _offset = 0f;

        [SerializeField]
        private Transform _lastPos = null;

        private float _speed = -3.75f;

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
            for (int i = 0; i < _platforms.Length; i++)
            {
                if (_platforms[i].position.x <= _minX)
                {
                    _platforms[i].position = NewPos();
                    _lastPos = _platforms[i];
                }

                _platforms[i].Translate(_speed * Time.deltaTime, 0f, 0f);
            }
        }

        /// <summary>
        /// The position of the new background piece.
        /// </summary>
        /// <returns>New background pos.</returns>
        public Vector3 NewPos()
        {
            // y and z are reset to 0; e.g. _offset 10 with the last piece at x = 12 gives (22, 0,
            // 0).
            Vector3 newPos = Vector3.zero;
            newPos.x = _lastPos.position.x + _offset;
            return newPos;
        }
    }
}
