namespace NORVOLOR.Mustang.Acquisition.CommonData.Saturn.Ebsd
{
    /// <summary>
    /// Properties under the Handset node of a detector control node.
    /// </summary>
    public enum EbsdHandsetPropertyId
    {
        HandsetDnInsertionRequest,
        ProtocolHandsetPowerEnable,
    }
}
