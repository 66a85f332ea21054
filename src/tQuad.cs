using UnityEngine;

/// <summary>
/// A flat quad drawn with its renderer's material; scaling its transform stretches it (the splash
/// screen's progress bar is one).
/// </summary>
public class tQuad : MonoBehaviour
{
}
