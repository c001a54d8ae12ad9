// Stand-in for what the Unity player does by itself between the scripts' calls: it holds the scene's
// objects and runs one frame a call (FixedUpdate and physics at a fixed step, Update, coroutines);
// GameObject sends Awake. Private messages are called by reflection, as Unity does.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class Host
    {
        private const double _fixedStep = 0.02;
        private const double _frame = 1.0 / 60.0;
        private const double _slack = 1e-9;

        private static readonly List<(MonoBehaviour owner, IEnumerator routine, double wake)> _routines = new List<(MonoBehaviour, IEnumerator, double)>();
        private static readonly Dictionary<(Type, string), MethodInfo> _methods = new Dictionary<(Type, string), MethodInfo>();
        private static double _fixedTime;

        internal static readonly List<GameObject> objects = new List<GameObject>();

        /// <summary>
        /// Scaled time since the scene started.
        /// </summary>
        internal static double time;

        /// <summary>
        /// A fresh start of the player: no objects, the clock at 0, no input, and the ad and
        /// Facebook stand-ins not initialised.
        /// </summary>
        public static void NewScene()
        {
            objects.Clear();
            _routines.Clear();
            Physics2D.Clear();
            time = _fixedTime = 0;
            Time.timeScale = 1f;
            Input.touches = new Touch[0];
            Input.keysDown.Clear();
            FB.IsInitialized = FB.IsLoggedIn = false;
            Advertisements.Advertisement.initialized = false;
        }

        /// <summary>
        /// Advances one frame of 1/60 s: the fixed steps that are due, then Update, then the
        /// coroutines whose wait is over; the input fed for this frame is cleared after it.
        /// </summary>
        public static void Frame()
        {
            time += Time.timeScale * _frame;
            Time.smoothDeltaTime = (float)(Time.timeScale * _frame);
            Time.deltaTime = (float)_fixedStep;

            while (_fixedTime + _fixedStep <= time + _slack)
            {
                _fixedTime += _fixedStep;
                Broadcast("FixedUpdate");
                Physics2D.Step((float)_fixedStep);
            }

            Time.deltaTime = (float)(Time.timeScale * _frame);
            Broadcast("Update");

            foreach (var routine in _routines.Where(r => r.wake <= time + _slack).ToList())
            {
                _routines.Remove(routine);
                Resume(routine.owner, routine.routine);
            }

            Input.touches = new Touch[0];
            Input.keysDown.Clear();
        }

        internal static void Resume(MonoBehaviour _owner, IEnumerator _routine)
        {
            if (_routine.MoveNext())
            {
                _routines.Add((_owner, _routine, time + ((_routine.Current as WaitForSeconds)?.seconds ?? 0f)));
            }
        }

        internal static void Stop(MonoBehaviour _owner) => _routines.RemoveAll(r => r.owner == _owner);

        internal static void Send(Component _target, string _message, params object[] _args)
        {
            var key = (_target.GetType(), _message);

            if (!_methods.TryGetValue(key, out MethodInfo method))
            {
                method = _methods[key] = key.Item1.GetMethod(_message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            }

            method?.Invoke(_target, BindingFlags.DoNotWrapExceptions, null, _args, null);
        }

        private static void Broadcast(string _message)
        {
            foreach (GameObject gameObject in objects.ToArray())
            {
                foreach (Component component in gameObject.components.ToArray())
                {
                    if (component.awake && gameObject.activeInHierarchy)
                    {
                        Send(component, _message);
                    }
                }
            }
        }
    }
}
