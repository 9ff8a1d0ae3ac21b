using UnityEngine;

/// <summary>Registers the two scenes by build index, as the engine's build settings would.</summary>
public static class Scenes
{
    public const int Menu = 0, Game = 1;

    public static void Register()
    {
        Host.RegisterScene(Menu, MenuScene.Create);
        Host.RegisterScene(Game, GameScene.Create);
    }
}
