// Stands in for the CC_GradientRamp camera effect: a component on the camera that draws nothing.
using UnityEngine;

public class CC_GradientRamp : MonoBehaviour
{
}
