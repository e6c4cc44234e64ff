// Stand-in for the GameDistribution ad SDK: only the flag the game reads and sets. No ads are shown.
public static class GameDistribution
{
    public static bool firstAdShowed;
}
