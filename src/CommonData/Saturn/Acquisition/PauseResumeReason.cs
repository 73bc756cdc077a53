namespace NORVOLOR.Mustang.Acquisition.CommonData.Saturn.Acquisition
{
    /// <summary>
    /// Who asks for an acquisition to pause or resume.
    /// </summary>
    public enum PauseResumeReason
    {
        User,
    }
}
