/*
 * Fits an orthographic camera so that exactly UnitsForWidth world units span the screen
 * horizontally, then caches the view's width, height and nine anchor points. The work happens
 * once, in Awake, so later camera moves or aspect changes do not update the cached values. Every
 * anchor lies in the XY plane at z = 0 and is centered on the camera's x and y.
 */
using System;
using UnityEngine;

[RequireComponent(typeof (Camera))]
public class AspectManager : MonoBehaviour {
	/// <summary>
	/// World units the view must span horizontally; read only in Awake.
	/// </summary>
	public float UnitsForWidth = 1f;
    public float Width
    {
        get { return _width; }
    }
    public float Height
    {
        get { return _height; }
    }

    public Vector3 BottomLeft
    {
        get { return _bl; }
    }

    public Vector3 BottomCenter
    {
        get { return _bc; }
    }

    public Vector3 BottomRight
    {
        get { return _br; }
    }

    public Vector3 MiddleLeft
    {
        get { return _ml; }
    }

    public Vector3 MiddleCenter
    {
        get { return _mc; }
    }

    public Vector3 MiddleRight
    {
        get { return _mr; }
    }

    public Vector3 TopLeft
    {
        get { return _tl; }
    }

    public Vector3 TopCenter
    {
        get { return _tc; }
    }

    public Vector3 TopRight
    {
        get { return _tr; }
    }

    /// <summary>
    /// Full visible size in world units; both stay zero when the camera is not orthographic.
    /// </summary>
    private float _width, _height;

    // Bottom Left, Bottom Center, Bottom Right, Middle Left, Middle Center, Middle Right, Top Left, Top Center, Top Right.
    private Vector3 _bl, _bc, _br, _ml, _mc, _mr, _tl, _tc, _tr;

    /// <summary>
    /// An exception from the resize is logged against this component instead of escaping Awake.
    /// </summary>
    private void Awake()
    {
        try
        {
            if (GetComponent<Camera>() && GetComponent<Camera>().orthographic)
            {
                ComputeResolution();
            }
        }
        catch (Exception e)
        {
            Debug.LogException(e, this);
        }
    }

    private void ComputeResolution()
    {
        // Half the view height equals half the wanted width divided by aspect; e.g. aspect 16/9
        // and UnitsForWidth 10 give size 2.8125, height 5.625 and width 10.
        GetComponent<Camera>().orthographicSize = (1f / GetComponent<Camera>().aspect * UnitsForWidth) / 2f;
        _height = 2f * GetComponent<Camera>().orthographicSize;
        _width = _height * GetComponent<Camera>().aspect;

        var cameraPosition = GetComponent<Camera>().transform.position;
        var cameraX = cameraPosition.x;
        var cameraY = cameraPosition.y;

        var left = cameraX - _width / 2f;
        var right = cameraX + _width / 2f;
        var top = cameraY + _height / 2f;
        var bottom = cameraY - _height / 2f;

        _bl = new Vector3(left, bottom, 0f);
        _bc = new Vector3(cameraX, bottom, 0f);
        _br = new Vector3(right, bottom, 0f);

        _ml = new Vector3(left, cameraY, 0f);
        _mc = new Vector3(cameraX, cameraY, 0f);
        _mr = new Vector3(right, cameraY, 0f);

        _tl = new Vector3(left, top, 0f);
        _tc = new Vector3(cameraX, top, 0f);
        _tr = new Vector3(right, top, 0f);
    }
}
