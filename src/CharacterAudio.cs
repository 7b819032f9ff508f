/*
 * Exposes AudioSource fields for the poison, paralysis and swoon sound effects.
 */
using UnityEngine;

public class CharacterAudio : MonoBehaviour {

	public AudioSource poisonSE;
	public AudioSource paralysisSE;
	public AudioSource swoonSE;

}
