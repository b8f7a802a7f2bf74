namespace CALBEREL.XPhone.Classes
{
    /// <summary>
    /// Category of the frame rate for animations (see <see cref="AnimationHelper"/>).
    /// </summary>
    public enum FrameRateCategory
    {
        Default,
        Low,
        Medium,
        High
    }
}
