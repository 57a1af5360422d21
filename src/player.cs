/*
 * Touching an ai-tagged object calls gamelogic Hit(1) and DoShake and moves psSparks to the first
 * contact point.
 */
using UnityEngine;

public class player : MonoBehaviour {
	void OnCollisionEnter(Collision collision){
		if(collision.gameObject.tag=="ai"){
			gamelogic g = FindObjectOfType<gamelogic>();
			g.Hit(1);
			g.DoShake();
			g.psSparks.transform.position = collision.contacts[0].point;
		}
	}
}
