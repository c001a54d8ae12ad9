/*
 * Keeps five lists of reusable obstacle transforms, one per tag: TopS, TopL, BotS, BotL and Air. A
 * transform enters a list when it touches this object's 2D trigger, or when OnReset sweeps the
 * children of an obstacle parent. LevelGenerator takes items from the front of these lists and
 * removes them. The Contains checks keep a transform from being listed twice in the same pool.
 */
using System.Collections.Generic;
using UnityEngine;

public class PoolHandler : MonoBehaviour
{
    public List<Transform> topSinglePool { get; set; }
    public List<Transform> botSinglePool { get; set; }
    public List<Transform> topLongPool { get; set; }
    public List<Transform> botLongPool { get; set; }
    public List<Transform> air { get; set; }

    /// <summary>
    /// The lists are created here, so OnReset and trigger events rely on Awake having run first.
    /// </summary>
    public void Awake()
    {
        topSinglePool = new List<Transform>();
        botSinglePool = new List<Transform>();
        topLongPool = new List<Transform>();
        botLongPool = new List<Transform>();
        air = new List<Transform>();
    }

    /// <summary>
    /// Every child is moved to x = -200 with its y and z kept, including children whose tag matches
    /// no pool and children that are already pooled.
    /// </summary>
    public void OnReset(Transform _objCore)
    {
        for (int i = 0; i < _objCore.childCount; i++)
        {
            Transform iChild = _objCore.GetChild(i).transform;

            if (iChild.CompareTag("TopS") && !topSinglePool.Contains(iChild))
            {
                topSinglePool.Add(iChild);
            }
            else if (iChild.CompareTag("TopL") && !topLongPool.Contains(iChild))
            {
                topLongPool.Add(iChild);
            }
            else if (iChild.CompareTag("BotS") && !botSinglePool.Contains(iChild))
            {
                botSinglePool.Add(iChild);
            }
            else if (iChild.CompareTag("BotL") && !botLongPool.Contains(iChild))
            {
                botLongPool.Add(iChild);
            }
            else if (iChild.CompareTag("Air") && !air.Contains(iChild))
            {
                air.Add(iChild);
            }

            iChild.position = new Vector3(-200f, iChild.position.y, iChild.position.z);
        }
    }

    /// <summary>
    /// Only a newly pooled collider is moved to x = -100; one that is already in its pool, or that
    /// has another tag, stays where it is.
    /// </summary>
    private void OnTriggerEnter2D(Collider2D _col)
    {
        if (_col.CompareTag("TopS") && !topSinglePool.Contains(_col.transform))
        {
            topSinglePool.Add(_col.transform);
            _col.transform.position = new Vector3(-100f, _col.transform.position.y, _col.transform.position.z);
        }
        else if (_col.CompareTag("TopL") && !topLongPool.Contains(_col.transform))
        {
            topLongPool.Add(_col.transform);
            _col.transform.position = new Vector3(-100f, _col.transform.position.y, _col.transform.position.z);
        }
        else if (_col.CompareTag("BotS") && !botSinglePool.Contains(_col.transform))
        {
            botSinglePool.Add(_col.transform);
            _col.transform.position = new Vector3(-100f, _col.transform.position.y, _col.transform.position.z);
        }
        else if (_col.CompareTag("BotL") && !botLongPool.Contains(_col.transform))
        {
            botLongPool.Add(_col.transform);
            _col.transform.position = new Vector3(-100f, _col.transform.position.y, _col.transform.position.z);
        }
        else if (_col.CompareTag("Air") && !air.Contains(_col.transform))
        {
            air.Add(_col.transform);
            _col.transform.position = new Vector3(-100f, _col.transform.position.y, _col.transform.position.z);
        }
    }
}
