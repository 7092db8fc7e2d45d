/*
 * Forwards this object's renderer visibility changes to a target object as named messages.
 */
using UnityEngine;

public class RendererHelper : MonoBehaviour {

    /// <summary>Método en el componente de targetGameObject que se llama cunado el renderer se hace visible por primera vez</summary>
    public string onBecameVisibleMethod = "OnRendererBecameVisible";

    /// <summary>Método en el componente de targetGameObject que se llama cunado el renderer se deja de ver</summary>
    public string onBecameInvisibleMethod = "OnRendererBecameInvisible";

    public GameObject targetGameObject;

	void OnBecameVisible() {
        // Nothing is sent when no target is set or the method name is null, and
        // DontRequireReceiver means no error is raised when the target has no handler.
        if (targetGameObject != null && onBecameVisibleMethod != null) {
            targetGameObject.SendMessage(onBecameVisibleMethod, SendMessageOptions.DontRequireReceiver);
        }
    }

    void OnBecameInvisible() {
        if (targetGameObject != null && onBecameInvisibleMethod != null) {
            targetGameObject.SendMessage(onBecameInvisibleMethod, SendMessageOptions.DontRequireReceiver);
        }
    }
}
