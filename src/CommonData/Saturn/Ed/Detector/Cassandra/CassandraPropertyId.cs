namespace NORVOLOR.Mustang.Acquisition.CommonData.Saturn.Ed.Detector.Cassandra
{
    /// <summary>
    /// Properties of a Cassandra detector; a name is the last part of its path under DetectorProperties.
    /// </summary>
    public enum CassandraPropertyId
    {
        FirmwareRevision,
        HardwareRevision,
        P5V,
        N5V,
        P15V,
        N15V,
        HV,
        Vref,
    }
}
