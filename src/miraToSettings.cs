/*
 * ScriptableObject type with no fields, so its assets hold no data.
 */
using UnityEngine;

public class miraToSettings : ScriptableObject {
}
