/*
 * Stores the last-awoken instance in static self so other code can reach dialogPrefab.
 */
using UnityEngine;

public class Objects : MonoBehaviour
{
    public GameObject dialogPrefab;

    public static Objects self { get; private set; }

	private void Awake ()
	{
		self = this;
	}
}
