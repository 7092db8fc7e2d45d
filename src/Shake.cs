/*
 * Jitters the object's x and y position for a set time while keeping z, with a strength that
 * either fades out or rises to a peak and then fades. StartShake sets strength, length and timing
 * mode and enables the component, and OnEnable stores the resting position. Update moves the
 * object each frame until time runs out, then restores that position and disables itself; Reset
 * does the same at once.
 */
using UnityEngine;

public class Shake : MonoBehaviour {
   private Vector3 pos;
   private Vector3 defaultPos;

   private bool isShaking;
   private float _magnitude;
   private float curMagnitude;
   private float _time;
   private float curTime;
   private bool _useUnscaledTime;
   private float _maxMagnitudeTime;
   private float frameTime;


   public void StartShake(float magnitude, float time, float maxMagnitudeTime = 0f, bool useUnscaledTime = false) {
      // Repeated calls only raise values: strength changes when the new one is above the current
      // faded strength, and length changes when it is longer than the time left.
      bool canIUpdateMagnitude = curMagnitude < magnitude;
      bool canIUpdateTime = curTime < time;

      if(canIUpdateMagnitude) {
         _magnitude = curMagnitude = magnitude;
      }

      if(canIUpdateTime) {
         _time = curTime = time;
      }

      if(!isShaking || useUnscaledTime) {
         _useUnscaledTime = useUnscaledTime;
      }

      if(!isShaking || canIUpdateTime) {
         _maxMagnitudeTime = maxMagnitudeTime;
      }

      isShaking = true;
      this.enabled = true;
   }

   public void Reset() {
      if(!isShaking) {
         return;
      }

      transform.position = defaultPos;
      isShaking = false;
      this.enabled = false;
   }

   void Update() {
      float timeScale = _useUnscaledTime ? 1f : Time.timeScale;
      if(curTime < 0f) { //Reset
         transform.position = defaultPos;
         curMagnitude = 0f;
         curTime = 0f;
         _time = 0f;
         _maxMagnitudeTime = 0f;
         isShaking = false;
         this.enabled = false;
      } else {
         bool calculate = true;
         // While timeScale differs from 1, a new position is picked only when frameTime runs out.
         // It drops by timeScale each frame, so at 0.25 the object moves every fifth frame, and at
         // 0 it stays still.
         if(timeScale != 1f) { //Is in slow shot
            if(frameTime > 0f) {
               frameTime -= timeScale;
               calculate = false;
            } else { //Reset frame time
               frameTime = 1f;
            }
         }

         if(calculate) {
            float normalizedTime = 1f - curTime / _time;
            if(_maxMagnitudeTime == 0f) {
               //easing
               curMagnitude = Mathf.Lerp(_magnitude, 0f, normalizedTime);
            } else {
               // With maxMagnitudeTime 0.25 over 2 seconds, strength climbs to full at 0.5 seconds
               // and falls back to 0 at 2 seconds.
               if(normalizedTime < _maxMagnitudeTime) {
                  //easing in
                  curMagnitude = Mathf.Lerp(0f, _magnitude, normalizedTime / _maxMagnitudeTime);
               } else {
                  //easing out
                  curMagnitude = Mathf.Lerp(_magnitude, 0f, (normalizedTime - _maxMagnitudeTime) / (1f - _maxMagnitudeTime));
               }
            }

            pos = defaultPos + (Vector3)(Random.insideUnitCircle * curMagnitude);
            transform.position = pos;
         }
      }

      curTime -= Time.unscaledDeltaTime * timeScale;
   }

   void OnEnable() {
      defaultPos = transform.position;
   }
}
