/*
 * Exposes the most recently awoken instance through a static field, along with two shared flags.
 */
using UnityEngine;

public class MapController : MonoBehaviour
{
	public static MapController mapController;

	public bool isMenuOn;
	public bool stopEscPropagation;

	void Awake ()
	{
		mapController = this;
	}
}
