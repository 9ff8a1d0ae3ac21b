/*
 * Loops background music through a ring of FadeSequence entries, each of which crossfades from
 * sourceOne to sourceTwo as sourceOne's clip nears its end. The outer coroutine starts the current
 * sequence, waits until its callback clears crossfading, then moves on to the next. All timing
 * uses realtimeSinceStartup, so Time.timeScale has no effect on it. Start plays only the first
 * sequence's sourceOne.
 */
using UnityEngine;
using System.Collections;
using System;

public class MusicManager : MonoBehaviour {

    [Serializable]
    public class FadeSequence {
        public AudioSource sourceOne;
        public AudioSource sourceTwo;
        public AnimationCurve fadeOutCurve;
        public AnimationCurve fadeInCurve;

        public float duration;

        private Action completeFadeCallback;

        public IEnumerator Crossfade(Action completionCallback) {

            completeFadeCallback = completionCallback;

            sourceTwo.Stop();

            float elapsed = Time.realtimeSinceStartup;
            float oneVolume = sourceOne.volume;
            float twoVolume = sourceTwo.volume;

            // This is the time left in sourceOne's clip. For example, a 60 s clip at 10 s with a 3
            // s duration waits about 47 s and then fades over the last 3 s.
            float clipOneLength = sourceOne.clip.length - sourceOne.time;
            float delta = Time.realtimeSinceStartup - elapsed;
            while (delta < clipOneLength - duration ) {
                delta = Time.realtimeSinceStartup - elapsed;
                yield return null;
            }

            elapsed = Time.realtimeSinceStartup;

            // sourceTwo starts silent so the fade-in curve controls its volume from the first
            // frame.
            sourceTwo.volume = 0;
            sourceTwo.Play();
            
            delta = Time.realtimeSinceStartup - elapsed;
            while (delta < duration) { //fade from one to two

                // Progress runs from 0 to 1 over duration and scales each source's starting volume
                // by its curve.
                float progress = Mathf.Clamp01(delta / duration);
                sourceOne.volume = oneVolume * fadeOutCurve.Evaluate(progress);
                sourceTwo.volume = twoVolume * fadeInCurve.Evaluate(progress);

                yield return null;
                delta = Time.realtimeSinceStartup - elapsed;
            }

            // Restoring the saved volumes means each source begins any later fade from its
            // original level.
            sourceOne.Stop(); //reset all volumes
            sourceOne.volume = oneVolume;
            sourceTwo.volume = twoVolume;

            completeFadeCallback();
        }
    }

    [SerializeField] private FadeSequence[] sequences;
    [SerializeField] private int sourceIndex;

    private bool crossfading;

    private void Start() {
        sequences[0].sourceOne.Play();
        StartCoroutine(Crossfade());
    }

    private IEnumerator Crossfade() {
        while (true) {
            crossfading = true;
            StartCoroutine(sequences[sourceIndex].Crossfade(OnCompleteCrossfade));
            yield return new WaitUntil(() => !crossfading);
        }
    }

    private void OnCompleteCrossfade() {
        // With three sequences the index cycles 0, 1, 2, 0; clearing crossfading lets the outer
        // WaitUntil start the next fade.
        sourceIndex = (sourceIndex + 1) % sequences.Length;
        crossfading = false;
    }
}
