/*
 * Lists four input states; None is 0 and so is the default value.
 */
using UnityEngine;

public enum SwipeState {

    None,
    Up,
    Down,
    Tap
}
