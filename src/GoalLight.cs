/*
 * Hides its game object once enabled longer than timeToDisplay seconds.
 */
using UnityEngine;

public class GoalLight : MonoBehaviour {
	float dispTimer;
	public float timeToDisplay = 3.0f;
	void OnEnable () {
		// Restarts the countdown on every re-enable.
		dispTimer = 0.0f;
	}
	void Update () {
		dispTimer += Time.deltaTime;
		if(dispTimer > timeToDisplay){
			gameObject.SetActive(false);
		}
	}
}
