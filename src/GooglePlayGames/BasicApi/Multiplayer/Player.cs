/*
 * Gives multiplayer participants PlayGamesUserProfile's data, passing name, id and avatar URL
 * straight to the base constructor.
 */
namespace GooglePlayGames.BasicApi.Multiplayer
{
    /// <summary>
    /// Represents a player in a multiplayer session.
    /// </summary>
    public class Player : PlayGamesUserProfile
    {
        internal Player(string displayName, string playerId, string avatarUrl)
            : base(displayName, playerId, avatarUrl)
        {
        }
    }
}
