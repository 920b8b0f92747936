namespace Player
{
    /// <summary>
    /// The state of the file Mp3 holds. Closed comes first, so a new Mp3 starts Closed.
    /// </summary>
    public enum Mp3Status
    {
        Closed,
        Ready,
        Playing,
        Paused
    }
}
