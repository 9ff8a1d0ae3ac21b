/*
 * Exposes ongoing and toggle flags, an icon, and begin, start, end and complete calls.
 */
using UnityEngine;

public interface IActive
{
    bool Ongoing { get; }

    bool Toggle { get; }

    Sprite Icon { get; }

    void BeginActive();

    void EndActive();

    void StartActive();

    void CompleteActive();
}
