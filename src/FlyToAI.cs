/*
 * Enemy that, each time it is enabled, rises vertically at a speed read from a curve until it
 * reaches s_iDepthOfEnemies, then locks its height and X/Z rotation, enables tentacle gravity and
 * is pushed horizontally toward the player with a force while under a speed limit. A collision on
 * a damage layer that is both strong and sharply changes its velocity direction fires its
 * reactions. OnDisable clears the constraints so the next enable starts a fresh rise.
 */
using UnityEngine;

public class FlyToAI : GameMonoBehaviour
{
	public AnimationCurve m_acSpeedCurve;
	public float m_fMass = 0.1f;
	public float m_fSpeed = 1.0f;
	public float m_fMaxSpeed = 10.0f;
	public Vector2 m_v2SpeedCurveMultiplier = new Vector2(1.0f, 1.0f);
	public bool m_bMoveUp = true;
	public Rigidbody m_rigidTentacle;
	public AudioSource m_audioSource;
	public AudioClip m_clipStart;
	public AudioClip m_clipDie;
	public float m_fMinCollision = 10.0f;
	public float m_fDamgeVelocityAngle = 85.0f;
	public Reaction[] m_arrayReactionsOnCol;

	private float m_fSpeedUpCurveTime;
	private float m_fActualSpeed;
	private Rigidbody m_rigidThis;
	private Vector3 m_v3OldVelocity = Vector3.zero;
	private MiAudioSource m_miAudioSource;
	
	public override void Awake()
	{
		base.Awake();
		m_miAudioSource = MiAudioSource.miAudioSource(gameObject, m_audioSource);
		m_rigidThis = rigidbody;
		m_rigidTentacle.useGravity = false;
	}

	void OnEnable()
	{
		m_bMoveUp = true;
		m_miAudioSource.PlayOneShot(m_clipStart);
		m_fSpeedUpCurveTime = 0.0f;
		// Starting speed is the curve's value at time zero scaled by multiplier.y.
		m_fActualSpeed = (m_acSpeedCurve.Evaluate(0.0f)) * m_v2SpeedCurveMultiplier.y;
		m_miAudioSource.play();
	}
	
	void Update ()
	{
		if(m_bMoveUp) 
		{
			m_fSpeedUpCurveTime += Time.deltaTime;
			// The direction is a unit vector straight up or down toward the target height; the
			// step uses the speed computed last frame.
			m_rigidThis.MovePosition(m_rigidThis.position + new Vector3(0, s_iDepthOfEnemies - m_transThis.position.y, 0).normalized * m_fActualSpeed * Time.deltaTime);
			// multiplier.x stretches curve time, e.g. 2 means curve time 1 is reached after 2 s;
			// multiplier.y scales the speed.
			m_fActualSpeed = (m_acSpeedCurve.Evaluate(m_fSpeedUpCurveTime / m_v2SpeedCurveMultiplier.x)) * m_v2SpeedCurveMultiplier.y;
			
			// Reaching the height switches to the chase phase once; the Y freeze then keeps it at
			// that level.
			if(m_rigidThis.position.y >= s_iDepthOfEnemies)
			{
				m_rigidThis.mass = m_fMass;
				m_bMoveUp = false;
				m_rigidThis.constraints = RigidbodyConstraints.FreezePositionY | RigidbodyConstraints.FreezeRotationX | RigidbodyConstraints.FreezeRotationZ;
				m_rigidTentacle.useGravity = true;
			}
		}
		else
		{
			flyToTarget();
		}
		// Stored each frame so OnCollisionEnter can compare pre-collision and post-collision
		// velocity directions.
		m_v3OldVelocity = m_rigidThis.velocity;
	}

	private void flyToTarget()
	{
		if(s_Player != null)
		{	
			Vector3 targetPosition = s_Player.m_transPlayer.position;
			// Target is flattened to this body's height so the push is purely horizontal.
			targetPosition.y = m_rigidThis.position.y;
			Vector3 directionToTarget = (targetPosition - m_transThis.position).normalized;
			
			// Force is only added below m_fMaxSpeed, so acceleration stops at that speed but other
			// forces can exceed it.
			if(m_rigidThis.velocity.magnitude < m_fMaxSpeed) m_rigidThis.AddForce(directionToTarget * m_fSpeed);
		}
	}

	void OnDisable()
	{
		m_rigidThis.constraints = RigidbodyConstraints.None;
		if(m_rigidTentacle != null) m_rigidTentacle.useGravity = false;
		if(m_audioSource != null) m_miAudioSource.PlayOneShot(m_clipDie);
	}
	
	private void fixedRotation()
	{
		m_rigidThis.position = new Vector3(m_rigidThis.position.x, s_iDepthOfEnemies, m_rigidThis.position.z);
		m_transThis.eulerAngles = new Vector3(0, m_transThis.eulerAngles.y, 0);	
	}
	
	void OnCollisionEnter(Collision _collision)
	{
		// Layer test against a bitmask, e.g. layer 8 checks bit 1<<8 = 256 of c_flagHitDamage.
		if((c_flagHitDamage & (1 << _collision.gameObject.layer)) != 0)
		{
			float fCollisionPower = _collision.relativeVelocity.magnitude;
			
			// Both must hold: with limits 10 and 85, a head-on bounce reversing direction (about
			// 180 degrees) triggers, a fast glancing scrape does not.
			if(fCollisionPower > m_fMinCollision && Vector3.Angle(m_v3OldVelocity, m_rigidThis.velocity) > m_fDamgeVelocityAngle)
			{
				execute();
			}
		}
	}
	
	protected void execute()
	{
		// Each reaction fires in array order; null entries are logged and skipped.
		for (int i = 0; i < m_arrayReactionsOnCol.Length; i++)
		{
			if (m_arrayReactionsOnCol[i] != null)
			{
				m_arrayReactionsOnCol[i].react();
			}
			else
			{
				Debug.LogError(gameObject.name + " m_arrayReactions null item!");
			}
		}
	}
}
