namespace AO2
{
    /// <summary>
    /// The curve AnimationStudio follows between two frames.
    /// </summary>
    public enum AnimCurve
    {
        Lerp,
        Smooth,
        SlowStart,
        SlowEnd,
        Curve
    }
}
