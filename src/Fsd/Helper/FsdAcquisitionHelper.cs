/*
 * Drives FSD image acquisition through an FsdControlClient. It seeds its simulated-data settings
 * from the server property bag, writes the acquisition settings back to that bag when starting,
 * and then asks the client to start. Stop, pause and resume pass straight to the client, and the
 * acquisition state is read from the bag on each access. Acquired data packets reach the base
 * class through the client's DataAcquired event, which is subscribed in the constructor and
 * removed on disposal.
 */
using System;
using log4net;
using NORVOLOR.Mustang.Acquisition.CommonData.Saturn.Acquisition;
using NORVOLOR.Mustang.Acquisition.CommonData.Saturn.Fsd;
using NORVOLOR.Mustang.Acquisition.Interfaces.Saturn.Imaging;
using NORVOLOR.Mustang.Acquisition.Interfaces.Saturn.Imaging.Helper;

namespace NORVOLOR.Mustang.Acquisition.Interfaces.Saturn.Fsd.Helper;

public sealed class FsdAcquisitionHelper : ImagingAcquisitionHelperBase, IImagingAcquisitionHelper
{
    #region Public Constructors

    public FsdAcquisitionHelper(FsdControlClient fsdControlClient)
    {
        this.fsdControlClient = fsdControlClient ?? throw new ArgumentNullException(nameof(fsdControlClient));

        // The three values are read once here; later changes through the properties stay local
        // until StartAcquisition writes them back.
        this.hardwareSimulatedData = this.fsdControlClient.PropertyBag.GetValue<FsdPropertyId, bool>(FsdPropertyId.HardwareSimulatedData);
        this.simulatedHeight = this.fsdControlClient.PropertyBag.GetValue<FsdPropertyId, ushort>(FsdPropertyId.SimulatedHeight);
        this.simulatedWidth = this.fsdControlClient.PropertyBag.GetValue<FsdPropertyId, ushort>(FsdPropertyId.SimulatedWidth);

        // OnImagingDataAcquired comes from the base class; the subscription keeps this helper
        // reachable from the client until Dispose removes it.
        this.fsdControlClient.DataAcquired += OnImagingDataAcquired;
    }

    #endregion Public Constructors

    #region Private Fields

    private static readonly ILog LocalLog = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

    private readonly FsdControlClient fsdControlClient;

    private bool hardwareSimulatedData;

    private ushort simulatedHeight;

    private ushort simulatedWidth;

    #endregion Private Fields

    #region Public Properties

    public bool HardwareSimulatedData
    {
        get => this.hardwareSimulatedData;
        set
        {
            if (value != HardwareSimulatedData)
            {
                this.hardwareSimulatedData = value;
                RaisePropertyChanged(nameof(HardwareSimulatedData));
            }
        }
    }

    public ushort SimulatedHeight
    {
        get => this.simulatedHeight;
        set
        {
            if (value != SimulatedHeight)
            {
                this.simulatedHeight = value;
                RaisePropertyChanged(nameof(SimulatedHeight));
            }
        }
    }

    public ushort SimulatedWidth
    {
        get => this.simulatedWidth;
        set
        {
            if (value != SimulatedWidth)
            {
                this.simulatedWidth = value;
                RaisePropertyChanged(nameof(SimulatedWidth));
            }
        }
    }

    #endregion Public Properties

    #region Protected Properties

    protected override ILog Log => LocalLog;

    #endregion Protected Properties

    #region Public Methods

    public override void StartAcquisition()
    {
        // All settings are written before the start call so the server has them when acquisition
        // begins; the mode is always continuous with separate synchronization.
        this.fsdControlClient.PropertyBag.SetValue(FsdPropertyId.AcqMode, FsdAcquisitionMode.Cont);
        this.fsdControlClient.PropertyBag.SetValue(FsdPropertyId.HardwareSimulatedData, this.HardwareSimulatedData);
        // Simulated dimensions are sent only when simulated data is on; otherwise the bag keeps
        // whatever sizes it already had.
        if (this.HardwareSimulatedData)
        {
            this.fsdControlClient.PropertyBag.SetValue(FsdPropertyId.SimulatedHeight, this.SimulatedHeight);
            this.fsdControlClient.PropertyBag.SetValue(FsdPropertyId.SimulatedWidth, this.SimulatedWidth);
        }

        this.fsdControlClient.PropertyBag.SetValue(FsdPropertyId.Synchronization, FsdSynchronizationMode.Separate);

        this.fsdControlClient.StartAcquisition();
    }

    public override void StopAcquisition()
    {
        this.fsdControlClient.StopAcquisition();
    }

    public override bool TryPauseAcquisition()
    {
        return this.fsdControlClient.TryPauseAcquisition();
    }

    public override bool TryResumeAcquisition()
    {
        return this.fsdControlClient.TryResumeAcquisition();
    }

    /// <summary>
    /// Not cached here: each read goes to the property bag for the current state.
    /// </summary>
    public override AcquisitionStates AcquisitionState => this.fsdControlClient.PropertyBag.GetValue<AcquisitionPropertyId, AcquisitionStates>(AcquisitionPropertyId.AcquisitionState);

    protected override void Dispose(bool disposing)
    {
        if (disposing)
        {
            // Detaches the handler so the client stops delivering packets to a disposed helper.
            this.fsdControlClient.DataAcquired -= OnImagingDataAcquired;
        }
    }

    #endregion Public Methods
}
