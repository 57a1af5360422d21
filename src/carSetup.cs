/*
 * Holds references to a car's bodies, wheels, light and ao, with no behaviour.
 */
using UnityEngine;

public class carSetup : MonoBehaviour {
	public GameObject body1;
	public GameObject body2;
	public GameObject[] wheel;
	public GameObject carLight;
	public GameObject ao;
}
