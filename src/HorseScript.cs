/*
 * Places a horse under a rider that it later kicks away. On Start it spawns a horse model chosen
 * by the rider's network instantiation data, makes the rider kinematic, and plays random snorts;
 * for remote riders it hides the aim arrow and mutes the audio. Each frame the horse turns toward
 * the rider's rotation, and for the owning client it also pins the rider to the horse and aims the
 * arrow from the camera's vertical angle. Kick and KickOther stop the snorts and mark the horse as
 * kicked, then destroy it three seconds later; only Kick launches the rider along the arrow.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using CoverShooter;
using ControlFreak2;

public class HorseScript : MonoBehaviour
{
	public Transform Target;
	[SerializeField]
	Transform Arrow;
	Animator animator;
	bool kicked=false;
	ThirdPersonCamera cam;
	[SerializeField]
	AudioClip[] Snorts;
	[SerializeField]
	AudioClip ManKickSound;
	[SerializeField]
	AudioClip WomanKickSound;
	AudioSource audioSource;
	bool isMyPlayer;
	Coroutine snortsc;

	[SerializeField]
	ClothItems clothItems;
	CharacterMotor characterMotor;

	private void Start()
	{
		characterMotor = Target.GetComponent<CharacterMotor>();
		characterMotor.HorseStart = true;
		// Element 2 of the rider's instantiation data is used as an index into HorseModels.
		int h =(int) characterMotor.photonView.instantiationData[2];
		GameObject g = Instantiate(clothItems.HorseModels[h], transform);
		Rigidbody r;
		r=Target.GetComponent<Rigidbody>();
		// The rider stays kinematic while mounted; KickWait then applies force to this same body.
		r.isKinematic = true;
		animator = g.GetComponent<Animator>();
		cam = Camera.main.transform.GetComponent<ThirdPersonCamera>();
		isMyPlayer = characterMotor.isMyPlayer;
		audioSource = GetComponent<AudioSource>();
		if (!isMyPlayer)
		{
			Arrow.gameObject.SetActive(false);
			audioSource.enabled = false;
		}
		snortsc=StartCoroutine(AudioSnorts());
	}

	IEnumerator AudioSnorts()
	{
		while (true)
		{
			yield return new WaitForSeconds(Random.Range(1, 6));
			if (audioSource.enabled)
			{
				audioSource.clip = Snorts[Random.Range(0, Snorts.Length)];
				audioSource.Play();
			}
		}
	}
	public void Update()
	{
		if (Target)
		{
			if (!kicked)
			{
				transform.rotation = Quaternion.Lerp(transform.rotation, Target.rotation, Time.deltaTime * 6);
				if (characterMotor.photonView.isMine)
				{
					Target.position = transform.position;
					float v = cam.Vertical+90;
					// The camera's vertical angle maps to an arrow pitch. For example, Vertical 0
					// gives v = 90, v2 = 70 and a pitch of 0; Vertical 90 gives a pitch of 50;
					// Vertical −90 gives a pitch of −50.
					float v2 = v / 180 * 100 + 20;
					Arrow.localRotation = Quaternion.Euler(v2 - 90+20, -1, 0);
				}
			}
		}
		else
		{
			Destroy(gameObject);
		}
	}

	public void Kick(Vector3 forward,float Vertical,float force)
	{
		animator.SetTrigger("Kick");
		StartCoroutine(KickWait(forward,Vertical,force));
	}

	public void KickOther()
	{
		animator.SetTrigger("Kick");
		StartCoroutine(KickOtherWait());
	}
	IEnumerator KickOtherWait()
	{
		yield return new WaitForSeconds(0.15f);
		StopCoroutine(snortsc);
		kicked = true;
		yield return new WaitForSeconds(3);
		Destroy(gameObject);
	}

	IEnumerator KickWait(Vector3 forward,float Vertical, float force)
	{
		// The launch begins 0.15 s after the Kick trigger is set.
		yield return new WaitForSeconds(0.15f);
		CharacterMotor characterMotor = Target.GetComponent<CharacterMotor>();
		characterMotor.HorseStart = false;
		characterMotor.OnEmoji(49);
		// A CollisionCheck component is added to the rider before the launch.
		Target.gameObject.AddComponent<CollisionCheck>();
		Vertical = ((Vertical+90) / 180 * 100 + 20);
		StopCoroutine(snortsc);
		if (audioSource.enabled)
		{
			if (Target.GetComponent<SkinManager>().isMan)
			{
				audioSource.clip = ManKickSound;
			}
			else
			{
				audioSource.clip = WomanKickSound;
			}
			audioSource.Play();
		}
		Arrow.localRotation = Quaternion.Euler(Vertical - 90 + 20, -2, 0);
		Rigidbody r = Target.GetComponent<Rigidbody>();
		r.angularVelocity = new Vector3(1, 0, 0);
		// The final arrow direction is set first, so the force goes along the aimed pitch; the
		// arrow is then destroyed.
		r.AddForce(Arrow.forward * force,ForceMode.Force);
		Destroy(Arrow.gameObject);
		kicked = true;
		// The horse stays for three seconds after the kick and then destroys itself.
		yield return new WaitForSeconds(3);
		Destroy(gameObject);
	}
}
