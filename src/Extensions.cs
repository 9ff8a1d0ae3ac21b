/*
 * Provides a coroutine that waits until a renderer shows a given sprite, then runs an action once.
 */
using System;
using System.Collections;
using UnityEngine;

public static class Extensions
{
    public static IEnumerator AnimationDelay(Sprite spriteToWaitFor, Action actionToTake, SpriteRenderer renderer)
    {
        yield return new WaitUntil(() => renderer.sprite == spriteToWaitFor);
        actionToTake();
    }
}
