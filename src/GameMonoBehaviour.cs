using UnityEngine;

/// <summary>
/// Base of the game's behaviours: keeps its own transform and the state that all enemies share.
/// </summary>
public class GameMonoBehaviour : MonoBehaviour
{
	public static Player s_Player;
	public static int s_iDepthOfEnemies = 0;
	// Layer mask of what hurts an enemy: layer 8 only.
	public const int c_flagHitDamage = 1 << 8;

	protected Transform m_transThis;

	public virtual void Awake()
	{
		m_transThis = transform;
	}
}
