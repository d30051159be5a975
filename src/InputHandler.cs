/*
 * Common base for input sources, so InputManager can hold the current one in a single field.
 */
using UnityEngine;

public abstract class InputHandler : MonoBehaviour
{
}
