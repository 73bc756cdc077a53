namespace NORVOLOR.Mustang.Acquisition.CommonData.Saturn.DetectorControl.Proximity
{
    /// <summary>
    /// Properties under the Proximity node of a detector control node; Alert and Enabled sit under
    /// each Sensor_i.
    /// </summary>
    public enum ProximityPropertyId
    {
        NumberOfSensors,
        OffZone,
        StateTransition,
        Power,
        Alert,
        Enabled,
        AlertBehaviourOverride,
        AlertBehaviourOverrideAuto,
    }
}
