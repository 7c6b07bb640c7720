using UnityEngine;

/// <summary>
/// Pooled bullet: flies against EstimatedBulletDirection, which runs from the player to the turret,
/// until it enters the player's collider.
/// </summary>
public class Bullet : MonoBehaviour
{
	public float fBulletSpeed { get; set; }
	public float fBulletDamage { get; set; }
	public Vector3 EstimatedBulletDirection { get; set; }

	public void startBullet()
	{
		gameObject.SetActive(true);
	}

	void Update()
	{
		transform.position -= EstimatedBulletDirection * fBulletSpeed * Time.deltaTime;
	}

	void OnTriggerEnter(Collider _collider)
	{
		if(GameMonoBehaviour.s_Player != null && _collider.transform == GameMonoBehaviour.s_Player.m_transPlayer)
		{
			gameObject.SetActive(false);
		}
	}
}
