/*
 * Turret that reacts to the player entering its trigger: it turns horizontally toward the player,
 * tilts its cannon and fades in an aiming sound as a timer runs, and every c_fObserveInterval
 * seconds fires the next bullet from a fixed pool, emits smoke and plays the shot sound and
 * animation. The firing coroutine chains itself until the player leaves, when coroutines stop and
 * Update winds the timer back so the cannon tilts back. m_fCurrentTime is shared by Update and the
 * coroutine; a shot resets it to zero.
 */
using UnityEngine;
using System.Collections;

public class AimingAI : GameMonoBehaviour
{
	public float c_fBulletSpeed = 5.0f;
	public float m_fBulletDamage = 15.0f;
	public Transform m_transformBullet;
	public Transform m_transformBulletStart;
	public Transform m_transParticleSmoke;
	public float c_fObserveTime = 1.0f;
	public float c_fObserveInterval = 5.0f;
	public int m_iMaxBullets = 10;
	public float m_fRotSpeed = 6.0f;
	public Animation m_anim;
	public Transform m_transCannon;
	public float m_fAudioFadeTime = 0.5f;
	public float m_fCannonRotateBackSpeed = 3.0f;
	public float m_fMaxAngle = 90.0f;
	public AudioSource m_audioSource;
	public AudioClip m_audioClipShot;
	public AudioClip m_audioClipAim;

	private ParticleEmitter m_particleEmitSmoke;
	private bool m_bInRange = false;
	/// <summary>
	/// Pool filled once in Awake; m_iActualBullet is the next slot to fire and wraps to zero.
	/// </summary>
	private Bullet[] m_arrayBullets;
	private int m_iActualBullet;
	private float m_fStartAngle;
	private Quaternion m_quatStart;
	private float m_fCurrentTime;
	private MiAudioSource m_miAudioSource;

	public override void Awake()
	{
		base.Awake();
		m_transformBulletStart.gameObject.SetActive(false);
		// Pool size is read only here, so changing m_iMaxBullets afterwards does not resize it.
		m_arrayBullets = new Bullet[m_iMaxBullets];
		for (int i = 0; i < m_iMaxBullets; i++)
		{
			Transform bulletObj = (Transform)Instantiate(m_transformBullet, Vector3.zero, Quaternion.identity);
			bulletObj.gameObject.SetActive(false);
			m_arrayBullets[i] = bulletObj.GetComponent<Bullet>();
			m_arrayBullets[i].fBulletSpeed = c_fBulletSpeed;
			m_arrayBullets[i].fBulletDamage = m_fBulletDamage;
		}
		m_particleEmitSmoke = m_transParticleSmoke.GetComponent<ParticleEmitter>();
		// Captured once so rotate() always interpolates from the cannon's initial orientation.
		m_fStartAngle = m_transCannon.localEulerAngles.y;
		m_quatStart = m_transCannon.localRotation;

		m_miAudioSource = MiAudioSource.miAudioSource(gameObject, m_audioSource);
	}

	void Start()
	{
		m_particleEmitSmoke.emit = false;
	}
	
	void Update ()
	{
		if (m_bInRange)
		{
			lookAtTarget();
			m_fCurrentTime += Time.deltaTime;
			// While the shot animation plays the timer is held at zero, so tilting and the sound
			// fade restart only after it ends.
			if(m_anim.isPlaying)
			{
				m_fCurrentTime = 0.0f;
			}
			else
			{
				// Progress is time over interval, e.g. 2.5 s of 5 s gives 0.5, so with m_fMaxAngle
				// 90 the cannon sits 45 degrees past its start; Mathf.Lerp clamps progress to
				// 0..1.
				rotate(m_fCurrentTime / c_fObserveInterval);
				if(!m_audioSource.isPlaying)
				{
					m_audioSource.clip = m_audioClipAim;
					m_miAudioSource.play();
				}
				// Volume rises linearly, e.g. with a 0.5 s fade it reaches 0.5 after 0.25 s and
				// full at 0.5 s.
				m_audioSource.volume = m_fCurrentTime / m_fAudioFadeTime;
			}
		}
		else if(m_fCurrentTime > 0.0f)
		{
			if(m_anim.isPlaying)
			{
				m_fCurrentTime = 0.0f;
			}	
			// Winds back m_fCannonRotateBackSpeed times faster than it wound up, e.g. from 3 s at
			// speed 3 it takes 1 s.
			m_fCurrentTime -= Time.deltaTime * m_fCannonRotateBackSpeed;
			rotate(m_fCurrentTime / c_fObserveInterval);
			m_audioSource.volume = m_fCurrentTime / m_fAudioFadeTime;
		}
		else
		{
			// Clamps the overshoot below zero left by the last wind-back step.
			m_fCurrentTime = 0.0f;
		}
	}

	void OnTriggerEnter(Collider _collider)
	{	
		if(GameMonoBehaviour.s_Player != null)
		{
			if(_collider.transform == GameMonoBehaviour.s_Player.m_transPlayer)
			{
		 		// Starts the shot chain; the first shot comes c_fObserveInterval seconds after
		 		// entering.
		 		StartCoroutine(getTargetPos());
		 		m_audioSource.clip = m_audioClipAim;
				m_miAudioSource.play();
				m_bInRange = true;
			}
		}
	}

	void OnTriggerExit(Collider _collider)
	{
		if(GameMonoBehaviour.s_Player != null)
		{
			if(_collider.transform == GameMonoBehaviour.s_Player.m_transPlayer)
			{
		 		// Cancels the pending shot, so re-entering waits a full interval again.
		 		StopAllCoroutines();
		 		m_audioSource.Stop();
		 		m_bInRange = false;
			}
		}
	}
	
	public IEnumerator getTargetPos()
	{
		if(GameMonoBehaviour.s_Player != null)
		{
			yield return new WaitForSeconds (c_fObserveInterval);

			// Normalized vector from the player to the turret, handed to the bullet as its
			// direction.
			Vector3 v3EstimatedBulletDirection = Vector3.Normalize(m_transThis.position - GameMonoBehaviour.s_Player.m_transPlayer.position);
			m_arrayBullets[m_iActualBullet].transform.position = m_transformBulletStart.position;
			m_arrayBullets[m_iActualBullet].EstimatedBulletDirection = v3EstimatedBulletDirection;
			m_arrayBullets[m_iActualBullet].startBullet();
			// Round-robin: with 10 bullets, slot 9 wraps to 0, reusing the bullet fired ten shots
			// earlier.
			if(m_iActualBullet < m_iMaxBullets - 1) m_iActualBullet++;
			else m_iActualBullet = 0;
			
			m_transParticleSmoke.position = m_transformBulletStart.position;
			m_transParticleSmoke.rotation = m_transThis.rotation;
			m_particleEmitSmoke.Emit();
			// Queues the next shot before this one finishes, which keeps firing until
			// StopAllCoroutines.
			StartCoroutine(getTargetPos());

			m_audioSource.Stop();
			m_miAudioSource.PlayOneShot(m_audioClipShot);
			m_anim.Play();
			m_fCurrentTime = 0.0f;
		}
	}
	
	private void lookAtTarget()
	{
		if(GameMonoBehaviour.s_Player != null)
		{
			// The target point is moved to the player's height, so the look vector has no vertical
			// part and only yaw changes.
			Quaternion targetRotation = Quaternion.LookRotation (GameMonoBehaviour.s_Player.m_transPlayer.position 
				- new Vector3 (m_transThis.position.x, GameMonoBehaviour.s_Player.m_transPlayer.position.y, m_transThis.position.z));
			
			transform.rotation = Quaternion.Slerp (transform.rotation, targetRotation, Time.deltaTime * m_fRotSpeed);
		}
	}
	
	private void rotate(float _fProgress)
	{
		// Angle runs from the start angle to start plus m_fMaxAngle and is applied as an X
		// rotation on top of the initial local rotation.
		float fDelta = Mathf.Lerp(m_fStartAngle, m_fMaxAngle + m_fStartAngle, _fProgress);
		Quaternion quatTargetQuaternion = new Quaternion();
		quatTargetQuaternion.eulerAngles = new Vector3(fDelta, 0.0f, 0.0f);
		quatTargetQuaternion = m_quatStart * quatTargetQuaternion;
		m_transCannon.localRotation = quatTargetQuaternion;
	}
}
