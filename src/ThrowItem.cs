/*
 * Empty component: Start and Update do nothing, so attaching it adds no behaviour.
 */
using UnityEngine;

public class ThrowItem : MonoBehaviour {
	void Start () {	
	}
	
	void Update () {
	
	}
}
