/*
 * Exposes an integer field, no, on a scene object for other components.
 */
using UnityEngine;

public class Location : MonoBehaviour {

	public int no;	

}
