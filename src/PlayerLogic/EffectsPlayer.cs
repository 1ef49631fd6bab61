/*
 * Plays copies of one particle prefab at requested positions, reusing inactive copies from a pool
 * unless pooling is turned off. PlayEffect checks the active limit, then picks or instantiates a
 * copy, and StartPlay parents, positions, colours and starts it. When disableTime is positive, a
 * coroutine stops the copy after disableTime, calls the end callback, waits destroyTime, and then
 * deactivates the copy for reuse or destroys it. Pooled copies are deactivated when this component
 * is disabled and destroyed along with it.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using System.Collections;

namespace PlayerLogic
{
    /// <summary>
    /// Interface for playing a Particle System effect!
    /// </summary>
    public class EffectsPlayer : MonoBehaviour
    {
        /// <summary>
        /// Only copies held in the pool are counted against this limit, and a limit of 0 blocks
        /// every play.
        /// </summary>
        [SerializeField] private int effectLimit = -1; //below zero for no limit
        [SerializeField] private ParticleSystem particleEffect = null;
    
        [SerializeField] private bool doNotPool = false;
        /// <summary>
        /// Seconds an effect plays before it is stopped; zero or less leaves it playing until
        /// StopEffect is called.
        /// </summary>
        [SerializeField] private float disableTime = 1f;
        /// <summary>
        /// Seconds between stopping an effect and releasing it, during which already emitted
        /// particles keep running.
        /// </summary>
        [SerializeField] private float destroyTime = 1f;
        
        readonly List<ParticleSystem> particleEffectPool = new List<ParticleSystem>();
        
        private void OnDisable()
        {
            StopAllCoroutines();
            foreach (var p in particleEffectPool)
            {
                if (p != null)
                {
                    p.gameObject.SetActive(false);
                }
            }
        }

        private void OnDestroy()
        {
            StopAllCoroutines();
            foreach (var p in particleEffectPool)
            {
                if (p != null)
                {
                    Destroy(p.gameObject);
                }
            }
        }

        public ParticleSystem PlayEffect(Vector3 pos, Transform parent = null, bool useParentForward = false, Action onEffectEnd = null, Color? overrideColor = null)
        {
            // Returns null without playing once the number of active pooled copies reaches the
            // limit, for example limit 3 with 3 active.
            if (effectLimit > -1)
            {
                int countActive = 0;
                foreach (var p in particleEffectPool)
                {
                    if (p && p.gameObject.activeInHierarchy)
                    {
                        countActive++;
                    }
                }

                if (countActive >= effectLimit)
                {
                    return null;
                }
            }
            
            if (!doNotPool)
            {
                // Walking backwards lets destroyed entries be removed in place without skipping
                // the next one; the first inactive copy found is reused.
                for (int i = particleEffectPool.Count-1; i >= 0; i--)
                {
                    ParticleSystem p = particleEffectPool[i];
                    if (p == null)
                    {
                        particleEffectPool.RemoveAt(i);
                        continue;
                    }

                    if (p.gameObject.activeInHierarchy)
                    {
                        continue;
                    }

                    if (parent && useParentForward)
                    {
                        p.transform.forward = parent.transform.forward;
                    }

                    StartPlay(p, pos, parent, onEffectEnd, overrideColor);
                    return p;
                }
            }

            // No free copy was found, so a new clone is made and, when pooling, added to the pool
            // so it can be reused once it is deactivated.
            ParticleSystem clone = Instantiate(particleEffect);
            if (!doNotPool)
            {
                particleEffectPool.Add(clone);
            }
            if (parent && useParentForward)
            {
                clone.transform.forward = parent.transform.forward;
            }
            
            StartPlay(clone, pos, parent, onEffectEnd, overrideColor);
            return clone;
        }

        private void StartPlay(ParticleSystem p, Vector3 pos, Transform parent = null, Action onEffectEnd = null, Color? overrideColor = null)
        {
            
            // Without a parent, the copy goes to TempObjects.ParentToActiveContainer; the position
            // is set after parenting, so pos is a world position in both cases.
            p.transform.SetParent(parent != null ? parent : null);
            if (!parent)
            {
                TempObjects.ParentToActiveContainer(p.transform);
            }
            
            p.transform.position = pos;
            p.gameObject.SetActive(true);
            
            var mainMod = p.main;
            if (overrideColor != null)
            {
                // The override is written to the main module and remains on a reused copy for
                // later plays that pass no colour.
                mainMod.startColor = (Color)overrideColor;
            }

            p.Play();

            if (disableTime > 0f)
            {
                CoroutineRunner.Start(DisableEffect(p, onEffectEnd));
            }
        }
        
        public void StopEffect(ParticleSystem p, Action onEffectEnd = null)
        {
            // With no destroy delay, the callback runs and the copy is released at once; otherwise
            // the copy takes the same timed path as automatic playback, waiting disableTime first.
            if (destroyTime <= 0f)
            {
                onEffectEnd?.Invoke();
                ReturnOrDestroy(p);
            }
            else
            {
                CoroutineRunner.Start(DisableEffect(p, onEffectEnd));   
            }
        }

        private IEnumerator DisableEffect(ParticleSystem p, Action onEffectEnd = null)
        {
            yield return new WaitForSeconds(disableTime);
            // The copy may have been destroyed during the wait, for example together with its
            // parent; the callback still runs in that case.
            if (p != null)
            {
                p.Stop();
            }

            onEffectEnd?.Invoke();
            yield return new WaitForSeconds(destroyTime);

            ReturnOrDestroy(p);
        }

        /// <summary>
        /// Deactivation is what marks a pooled copy as free for PlayEffect to pick up.
        /// </summary>
        private void ReturnOrDestroy(ParticleSystem p)
        {
            if (doNotPool)
            {
                if (p != null)
                {
                    Destroy(p.gameObject);
                }
            }
            else if (p != null)
            {
                p.gameObject.SetActive(false);    
            }
        }
    }
}
