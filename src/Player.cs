using UnityEngine;

/// <summary>
/// The player; m_transPlayer is the transform whose collider enters triggers.
/// </summary>
public class Player : GameMonoBehaviour
{
	public Transform m_transPlayer;

	public override void Awake()
	{
		base.Awake();
		s_Player = this;
	}
}
