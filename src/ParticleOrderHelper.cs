/*
 * Sets the renderer's sorting order from orderInLayer once, on wake.
 */
using UnityEngine;

public class ParticleOrderHelper : MonoBehaviour {

    public int orderInLayer;

    void Awake() {
        GetComponent<Renderer>().sortingOrder = orderInLayer;
    }
}
