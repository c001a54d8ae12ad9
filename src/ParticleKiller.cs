/*
 * Destroys its own GameObject on the first frame its ParticleSystem is no longer alive.
 */
using UnityEngine;

public class ParticleKiller : MonoBehaviour
{
	private ParticleSystem _p;

	private void Awake ()
	{
		_p = GetComponent<ParticleSystem>();
	}

	private void Update ()
	{
		if (_p.IsAlive() == false)
		{
			Destroy(gameObject);
		}
	}
}
