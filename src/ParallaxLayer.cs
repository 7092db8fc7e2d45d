/*
 * Moves a background layer away from where it started, in proportion to a pan ratio on each axis.
 */
using System;
using UnityEngine;
using Object = UnityEngine.Object;

public class ParallaxLayer : MonoBehaviour {

    private Vector3 defaultPos;

    private Vector3 pos;

    public Vector2 panFactor;

    void Start() {
        defaultPos = pos = transform.position;
	}

    public void Pan(float xRatio, float yRatio) {
        // Example: with panFactor.x 2 and xRatio 0.5, x becomes one unit below its start.
        pos.x = defaultPos.x - panFactor.x * xRatio;
        pos.y = defaultPos.y - panFactor.y * yRatio;
        transform.position = pos;
    }
}
