using UnityEngine;

/// <summary>
/// Something that happens when a behaviour reacts, e.g. a notice shown or an enemy switched off.
/// </summary>
public abstract class Reaction : MonoBehaviour
{
	public abstract void react();
}
