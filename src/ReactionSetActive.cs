using UnityEngine;

/// <summary>
/// Sets the target object active or inactive.
/// </summary>
public class ReactionSetActive : Reaction
{
	public GameObject m_gameObjectTarget;
	public bool m_bActive;

	public override void react()
	{
		m_gameObjectTarget.SetActive(m_bActive);
	}
}
