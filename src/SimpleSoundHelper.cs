/*
 * Plays the assigned clip through SoundManager once, when the object starts.
 */
using UnityEngine;

public class SimpleSoundHelper : MonoBehaviour {
   //PUBLIC VARIALBLES
   public AudioClip sound;

   // PRIVATE FUNCTIONS
   void Start() {
       SoundManager.Instance.Play(sound, 1f);
   }
}
