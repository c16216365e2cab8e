/*
 * Plays a random clip from CollisionSounds when a collision's relative speed reaches
 * MinCollisionForce. Start reuses an AudioSource on the object or adds one, and disables play on
 * awake. With PlayOnce set, the first sound latches hasPlayed, and further collisions stay silent
 * until ResetPlayState is called.
 */
using UnityEngine;
using System.Collections.Generic;

public class StoneCollisionAudioPlayer : MonoBehaviour
{
    [Header("Audio Settings")]
    [SerializeField]
    private List<AudioClip> CollisionSounds;

    [SerializeField]
    private float Volume = 1.0f;

    [SerializeField]
    private bool PlayOnce = false;

    [Header("Collision Settings")]
    [SerializeField]
    private float MinCollisionForce = 0.1f;

    private AudioSource audioSource;
    private bool hasPlayed = false;

    void Start()
    {
        audioSource = GetComponent<AudioSource>();
        if (audioSource == null)
        {
            audioSource = gameObject.AddComponent<AudioSource>();
        }
        audioSource.playOnAwake = false;
        audioSource.volume = Volume;
    }

    void OnCollisionEnter(Collision collision)
    {
        if (PlayOnce && hasPlayed)
            return;

        if (collision.relativeVelocity.magnitude >= MinCollisionForce)
        {
            // Random.Range excludes its int upper bound, so with three clips the index is 0, 1 or
            // 2.
            audioSource.clip = CollisionSounds[Random.Range(0, CollisionSounds.Count)];
            audioSource.Play();
            hasPlayed = true;
        }
    }

    public void ResetPlayState()
    {
        hasPlayed = false;
    }
}
