using UnityEngine;

/// <summary>
/// Shakes the camera around its place for a while when asked.
/// </summary>
public class CCameraShake : MonoBehaviour
{
}
