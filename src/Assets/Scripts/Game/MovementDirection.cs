namespace Game
{
    // used as a sign along x
    public enum MovementDirection
    {
        /// <summary>
        /// Keep these at exactly 1 and -1, so multiplying by one only flips the sign.
        /// </summary>
        LeftToRight = 1,
        RightToLeft = -1
    }
}
