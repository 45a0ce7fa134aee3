using System;
using System.Collections;
using UnityEngine;
using Boo.Lang.Runtime;
using UnityScript.Lang;

[Serializable]
public class destroyThisTimed : MonoBehaviour
{
    public float destroyTime;
    public bool destAllEnemy;
    public bool obstacleTrigger;
    public bool limitAnimSpeed;
    public Animation anim;
    public float animSpeed;

    public destroyThisTimed()
    {
        // Default lifetime of 5 seconds, replaced by any value serialized on the component.
        destroyTime = 5;
    }

    /// <summary>
    /// Optionally sets every clip's playback speed to animSpeed, then schedules this GameObject's
    /// destruction destroyTime seconds later.
    /// </summary>
    public virtual void Start()
    {
        if (limitAnimSpeed) {
            AnimationState a;
            // Enumerating the Animation yields its AnimationState entries, and each is coerced to
            // AnimationState if needed before its speed is set.
            IEnumerator enumerator = UnityRuntimeServices.GetEnumerator(anim);
            while (enumerator.MoveNext()) {
                object current = enumerator.Current;
                if (!(current is AnimationState))
                    current = RuntimeServices.Coerce(current, typeof(AnimationState));
                a = (AnimationState)current;
                a.speed = animSpeed;
                UnityRuntimeServices.Update(enumerator, a);
            }
        }
        Destroy(gameObject, destroyTime);
    }

    public virtual void OnTriggerEnter(Collider c)
    {
        // Logs only when obstacleTrigger is enabled and the entering collider is tagged Player.
        if (obstacleTrigger && c.CompareTag("Player")) Debug.Log("OnTriggerEnter");
    }

    public virtual void Main()
    {
    }
}
