/*
 * Runs the inspector-configured conditionals in order. Each one whose predicate holds for at least
 * one of its arguments runs every action it lists, and stops the walk if breakCondition is set.
 */
using System;
using System.Linq;
using Sirenix.OdinInspector;
using Sirenix.Serialization;

public class ConditionalEventTrigger : SerializedMonoBehaviour {

    [Serializable]
    public struct Conditonal {
        public int[] arguments;
        public bool breakCondition;
        public Func<int, bool> conditional;
        public Action[] actionsToTrigger;
    }

    [OdinSerialize] private Conditonal[] conditionals;

    public void TriggerEvent() {

        foreach (var conditonal in conditionals) {
            // An empty arguments array never matches, because Any returns false.
            if (conditonal.arguments.Any(a => conditonal.conditional(a))) {
                foreach (var action in conditonal.actionsToTrigger) {
                    action();
                }

                if (conditonal.breakCondition) return;
            }
        }
    }
}
