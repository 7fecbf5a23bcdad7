/*
 * Defines the tag strings for the first and second player.
 */
namespace Game
{
    public static class GameTags
    {
        public static string Player1 = "Player1";
        public static string Player2 = "Player2";
    }
}
