using UnityEngine;

/// <summary>Registers the two scenes by build index, as the engine's build settings would, and sets the
/// layer collision matrix, as the project's physics settings would: doors meet the knight alone.</summary>
public static class Scenes
{
    public const int Menu = 0, Game = 1;

    public static void Register()
    {
        Host.RegisterScene(Menu, MenuScene.Create);
        Host.RegisterScene(Game, GameScene.Create);
        for (int layer = 0; layer < 32; layer++)
            if (layer != Build.PlayerLayer) Physics2D.IgnoreLayerCollision(Build.DoorLayer, layer);
    }
}
