/*
 * Component whose empty Awake gives it no effect when attached.
 */
using UnityEngine;


public class TextMeshProLocalize : MonoBehaviour {
	
	void Awake () {
	}
}
