namespace PageCurl
{
    /// <summary>
    /// Direction in which the pages of a Book turn.
    /// </summary>
    public enum FlipMode
    {
        RightToLeft,
        LeftToRight
    }
}
