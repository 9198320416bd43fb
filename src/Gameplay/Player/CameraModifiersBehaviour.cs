/*
 * Builds the camera's rotation each OnGUI pass from a base rotation and a fixed list of modifiers:
 * each enabled modifier updates its own currentRotation, and the running rotation is blended
 * toward it by that modifier's power, in array order. Lerp modifiers turn toward targets, shake
 * modifiers jitter toward random rotations and fade out, and the constant modifier holds a roll
 * about the forward axis. Timing uses Time.realtimeSinceStartup, so the effects run the same while
 * time is scaled or paused.
 */
using UnityEngine;

namespace Gameplay.Player
{
    //definition of camera modifiers
    /// <summary>
    /// Base for a rotation that is blended over the camera's base rotation with weight power.
    /// </summary>
    [System.Serializable]
    public abstract class CameraModifier
    {
        public bool alwaysEnabled = false;
        [Range(0, 1)]
        public float power = 0.5f;
        [Range(0, 2)]
        public float duration = 0.1f;

        [HideInInspector]
        public bool enabled = false;

        [HideInInspector]
        public Quaternion currentRotation = Quaternion.identity;
        protected Quaternion baseRotation;
        protected Quaternion? fromRotation;
        protected Quaternion? toRotation;
        /// <summary>
        /// Starting far in the past makes HasEnded true before any lerp or shake has run, since
        /// duration is at most 2.
        /// </summary>
        protected float lerpStartTime = -5.0f;

        public abstract void Update(float time);

        public void SetBaseRotation(Quaternion rotation)
        {
            currentRotation = rotation;
            fromRotation = currentRotation;
            baseRotation = rotation;

            // Each base change switches off every modifier not marked alwaysEnabled, ending any
            // running lerp or shake.
            enabled = alwaysEnabled;
        }

        public bool HasEnded(float time)
        {
            return time > lerpStartTime + duration;
        }
    }

    //constant lerp from rotation
    [System.Serializable]
    public class LerpCameraModifier : CameraModifier
    {
        public void StartLerpFromLastTargetTo(Quaternion rotation)
        {
            // Chaining from the previous target keeps successive lerps continuous; on the first
            // call fromRotation holds whatever SetBaseRotation last set, and before that it is
            // null and Update does nothing.
            if (toRotation.HasValue)
            {
                fromRotation = toRotation.Value;
            }

            lerpStartTime = Time.realtimeSinceStartup;
            toRotation = rotation;
            
            enabled = true;
        }

        public void StartLerpFromBaseTo(Quaternion rotation)
        {
            fromRotation = baseRotation;
            lerpStartTime = Time.realtimeSinceStartup;
            toRotation = rotation;

            enabled = true;
        }

        public override void Update(float time)
        {
            if (fromRotation.HasValue && toRotation.HasValue)
            {
                // With duration 0.1 and 0.05 s elapsed, t is 0.5 and the result lies halfway
                // between from and to.
                float t = Mathf.Clamp((time - lerpStartTime) / duration, 0, 1);
                currentRotation = Quaternion.Slerp(fromRotation.Value, toRotation.Value, t);

                if (!alwaysEnabled)
                {
                    if (t >= 1.0f)
                    {
                        enabled = false;
                    }
                }
            }
        }
    }

    //one-time shake that clears
    [System.Serializable]
    public class ShakeCameraModifier : CameraModifier
    {
        [Range(0, 1)]
        public float shakeFactor = 0.2f;

        public void StartShake()
        {
            lerpStartTime = Time.realtimeSinceStartup;
            enabled = true;
        }

        public override void Update(float time)
        {
            if(enabled)
            {
                // t falls from 1 to 0 over duration; with shakeFactor 0.2 the first pass lands 20
                // percent of the way from base toward a random orientation, fading to none.
                float t = 1.0f - Mathf.Clamp((time - lerpStartTime) / duration, 0, 1);
                currentRotation = Quaternion.Slerp(baseRotation, Random.rotation, shakeFactor * t);
                if(t <= 0.0f)
                {
                    enabled = false;
                }
            }
        }
    }

    //rotates by given axis forever
    [System.Serializable]
    public class ConstRotationCameraModifier : CameraModifier
    {
        public float angle = 30.0f;

        public void Initialize()
        {
            // Computed once and left unchanged by Update, so the roll stays fixed until Initialize
            // runs again, and SetBaseRotation resets it to the plain base.
            currentRotation = baseRotation * Quaternion.AngleAxis(angle, Vector3.forward);
        }

        public override void Update(float time)
        {
        }
    }

    //class for camera modifiers 
    public class CameraModifiersBehaviour : MonoBehaviour
    {
        public LerpCameraModifier tapRotateModifier;
        public ShakeCameraModifier tapScreenShakeModifier;
        public ShakeCameraModifier holdScreenShakeModifier;
        public LerpCameraModifier randomRotationModifier;
        public ConstRotationCameraModifier deathConstRotateModifier;
        public ShakeCameraModifier deathShakeModifier;

        CameraModifier[] modifiers;

        Animator animator;

        void Awake()
        {
            // This order is the blending order, and a later modifier's blend dilutes the earlier
            // ones: with two at power 0.5 the first ends with a quarter of the weight.
            modifiers = new CameraModifier[] { tapRotateModifier, tapScreenShakeModifier, holdScreenShakeModifier, randomRotationModifier, deathConstRotateModifier, deathShakeModifier };
            animator = GetComponent<Animator>();
        }
        
        Quaternion baseRotation = Quaternion.identity; //set when our character has moved etc.

        public void SetBaseRotation(Quaternion rotation)
        {
            baseRotation = rotation;

            foreach(var modifier in modifiers)
            {
                modifier.SetBaseRotation(rotation);
            }
        }

        public void RotateTowardsHitPoint(Vector3 hitPoint)
        {
            // Looks from the camera position to the hit point, keeping the current up vector, and
            // lerps there from the previous tap target.
            Quaternion targetRotation = Quaternion.LookRotation((hitPoint - transform.position).normalized, transform.up);
            tapRotateModifier.StartLerpFromLastTargetTo(targetRotation);
        }

        public void ShotShake()
        {
            tapScreenShakeModifier.StartShake();
            animator.SetTrigger("Short Shoot");
        }

        public void DeathShake()
        {
            deathShakeModifier.StartShake();
        }

        public void StartDeathRotation()
        {
            deathConstRotateModifier.Initialize();
            deathConstRotateModifier.enabled = true;
        }

        public void StopDeathRotation()
        {
            deathConstRotateModifier.enabled = false;
        }

        //set camera rotation
        float lastOnGUIUpdate;
        /// <summary>
        /// OnGUI can run several times per frame; the real-time throttle caps rotation updates at
        /// one per 20 ms regardless of time scale.
        /// </summary>
        void OnGUI()
        {
            //refresh only every 20ms
            if (Time.realtimeSinceStartup < lastOnGUIUpdate + 0.02f)
                return;

            lastOnGUIUpdate = Time.realtimeSinceStartup;

            Quaternion newRotation = baseRotation;
            foreach(var modifier in modifiers)
            {
                if (modifier.enabled)
                {
                    modifier.Update(Time.realtimeSinceStartup);
                    newRotation = Quaternion.Lerp(newRotation, modifier.currentRotation, modifier.power);
                }
            }

            transform.rotation = newRotation;
            UpdateRandomRotationModifier();
        }

        //update randomRotationModifier
        void UpdateRandomRotationModifier()
        {
            // Whenever the wander lerp finishes, a new target a third of the way from base toward
            // a random rotation starts from the last target, so the camera drifts without jumps.
            if (randomRotationModifier.HasEnded(Time.realtimeSinceStartup))
            {
                Quaternion rotation = Quaternion.Lerp(baseRotation, Random.rotation, 0.33f);
                randomRotationModifier.StartLerpFromLastTargetTo(rotation);
            }
        }
    }
}
