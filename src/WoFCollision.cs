/*
 * Plays HitSound whenever any 2D collider enters this object's trigger.
 */
using UnityEngine;

public class WoFCollision : MonoBehaviour
{
    public AudioSource HitSound;

	private void OnTriggerEnter2D(Collider2D other)
	{
        HitSound.Play();
	}
}
