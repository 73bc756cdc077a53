using log4net.Util;
using NORVOLOR.Mustang.Acquisition.CommonData.Saturn.Acquisition;
using NORVOLOR.Mustang.Acquisition.Interfaces.Saturn.Common;
using NORVOLOR.Mustang.Acquisition.Interfaces.Saturn.Imaging.DataSerializer;
using NORVOLOR.Mustang.Common;
using System;
using System.Reflection;

namespace NORVOLOR.Mustang.Acquisition.Interfaces.Saturn.Imaging.Helper
{
    /// <summary> Base class which all imaging acquisition helper derives. </summary>
    public abstract class ImagingAcquisitionHelperBase : NotificationBase, IImagingAcquisitionHelper
	{
		#region Private variable declarations

		/// <summary> Lock object for the AcquisitionFinished event. </summary>
		private readonly object acquisitionFinishedLockObject;

		/// <summary> Lock object for the AcquisitionStarting event. </summary>
		private readonly object acquisitionStartingLockObject;

		/// <summary> Lock object for the DataAcquired event. </summary>
		private readonly object dataAcquiredLockObject;

		/// <summary> Lock object for the FrameComplete event. </summary>
		private readonly object frameCompleteLockObject;

		/// <summary> Lock object for the FrameStarting event. </summary>
		private readonly object frameStartingLockObject;

		#endregion Private variable declarations

		#region Public and protected variable declarations

		/// <summary> Gets the current acquisition state. </summary>
		public abstract AcquisitionStates AcquisitionState { get; }

		/// <summary> The log. </summary>
		protected abstract log4net.ILog Log { get; }

		#endregion Public and protected variable declarations

		#region Constructor

		/// <summary> Class constructor. </summary>
		protected ImagingAcquisitionHelperBase()
		{
			acquisitionFinishedLockObject = new object();
			acquisitionStartingLockObject = new object();
			dataAcquiredLockObject = new object();
			frameCompleteLockObject = new object();
			frameStartingLockObject = new object();
		}

		#endregion Constructor

		#region Event declarations

		/// <summary> Event to notify that acquisition finished. </summary>
		private event EventHandler<SaturnAcquisitionResultEventArgs> acquisitionFinishedEvent;

		/// <summary> Event to notify that acquisition is starting. </summary>
		private event EventHandler<SaturnAcquisitionEventArgs> acquisitionStartingEvent;

		/// <summary> Event to notify that analog input data is acquired. </summary>
		private event EventHandler<InputImageDataEventArgs> dataAcquiredEvent;

		/// <summary> Event to notify that frame acquisition is complete. </summary>
		private event EventHandler<SaturnAcquisitionFrameEventArgs> frameCompleteEvent;

		/// <summary> Event to notify that frame acquisition is starting. </summary>
		private event EventHandler<SaturnAcquisitionFrameEventArgs> frameStartingEvent;

		#endregion Event declarations

		#region Event Handlers

		/// <summary> Event to notify that acquisition finished. </summary>
		public event EventHandler<SaturnAcquisitionResultEventArgs> AcquisitionFinished
		{
			add
			{
				// Each event has its own lock, so subscribing to one event never blocks
				// subscribers of another.
				lock (acquisitionFinishedLockObject)
				{
					// Removing the handler before adding it keeps each delegate subscribed at most
					// once, so subscribing twice still yields one call per raise and one
					// unsubscribe fully detaches it.
					acquisitionFinishedEvent -= value;
					acquisitionFinishedEvent += value;
				}
			}

			remove
			{
				lock (acquisitionFinishedLockObject)
				{
					acquisitionFinishedEvent -= value;
				}
			}
		}

		/// <summary> Event to notify that acquisition is starting. </summary>
		public event EventHandler<SaturnAcquisitionEventArgs> AcquisitionStarting
		{
			add
			{
				lock (acquisitionStartingLockObject)
				{
					// Same remove-then-add rule as AcquisitionFinished: a handler is never
					// registered twice.
					acquisitionStartingEvent -= value;
					acquisitionStartingEvent += value;
				}
			}

			remove
			{
				lock (acquisitionStartingLockObject)
				{
					acquisitionStartingEvent -= value;
				}
			}
		}

		/// <summary> Event to notify that analog input data is acquired. </summary>
		public event EventHandler<InputImageDataEventArgs> DataAcquired
		{
			add
			{
				lock (dataAcquiredLockObject)
				{
					// Same remove-then-add rule: repeated subscription of one handler does not
					// multiply data callbacks.
					dataAcquiredEvent -= value;
					dataAcquiredEvent += value;
				}
			}

			remove
			{
				lock (dataAcquiredLockObject)
				{
					dataAcquiredEvent -= value;
				}
			}
		}

		/// <summary> Event to notify that frame acquisition is complete. </summary>
		public event EventHandler<SaturnAcquisitionFrameEventArgs> FrameComplete
		{
			add
			{
				lock (frameCompleteLockObject)
				{
					// Same remove-then-add rule: a handler sees each completed frame once.
					frameCompleteEvent -= value;
					frameCompleteEvent += value;
				}
			}

			remove
			{
				lock (frameCompleteLockObject)
				{
					frameCompleteEvent -= value;
				}
			}
		}

		/// <summary> Event to notify that frame acquisition is starting. </summary>
		public event EventHandler<SaturnAcquisitionFrameEventArgs> FrameStarting
		{
			add
			{
				lock (frameStartingLockObject)
				{
					// Same remove-then-add rule: a handler sees each frame start once.
					frameStartingEvent -= value;
					frameStartingEvent += value;
				}
			}

			remove
			{
				lock (frameStartingLockObject)
				{
					frameStartingEvent -= value;
				}
			}
		}

		#endregion Event Handlers

		#region Public Methods

		/// <summary> Start acquisition. </summary>
		public abstract void StartAcquisition();

		/// <summary> Stops acquisition. </summary>
		public abstract void StopAcquisition();

		/// <summary> Try pauses acquisition. </summary>
		/// <returns> True if the acquisition state was Active, False otherwise. </returns>
		public abstract bool TryPauseAcquisition();

		/// <summary> Try resume a paused acquisition. </summary>
		/// <returns> True if the acquisition state was Paused, False otherwise. </returns>
		public abstract bool TryResumeAcquisition();

		#endregion Public Methods

		#region Dispose Helpers

		/// <summary> Release resources. </summary>
		public void Dispose()
		{
			// Derived classes put all cleanup in Dispose(bool); this entry point only forwards
			// with disposing set to true.
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		/// <summary> Implementation of Dispose pattern. </summary>
		/// <param name="disposing"> true: safe to free managed resources. </param>
		protected abstract void Dispose(bool disposing);

		#endregion Dispose Helpers

		#region Event Handling

		/// <summary> Callback to handle the AcquisitionFinished event. </summary>
		/// <param name="sourceId">           The source identifier. </param>
		/// <param name="acquisitionResult">  The acquisition result. </param>
		private void OnAcquisitionFinished(byte sourceId, AcquisitionResult acquisitionResult)
		{
			Log.DebugExt(() => FormattableString.Invariant($"{MethodBase.GetCurrentMethod().Name}, Source Id:{sourceId}, AcquisitionResult: {acquisitionResult}"));
			// The null-conditional reads the delegate field once, so a handler removed on another
			// thread after the check does not cause a null call.
			acquisitionFinishedEvent?.Invoke(this, new SaturnAcquisitionResultEventArgs(sourceId, acquisitionResult));
		}

		/// <summary> Callback to handle the event for notifying that acquisition is starting.. </summary>
		/// <param name="sourceId">  The source identifier. </param>
		private void OnAcquisitionStarting(byte sourceId)
		{
			Log.DebugExt(() => FormattableString.Invariant($"{MethodBase.GetCurrentMethod().Name}, Source Id:{sourceId}"));
			acquisitionStartingEvent?.Invoke(this, new SaturnAcquisitionEventArgs(sourceId));
		}

		/// <summary> Callback to handle the event to notify that analog input data is acquired. </summary>
		/// <param name="eventArgs"> Information describing the event. </param>
		private void OnDataAcquired(InputImageDataEventArgs eventArgs)
		{
			// No logging here, unlike the other raisers; this path carries image data and is
			// raised once per image buffer.
			dataAcquiredEvent?.Invoke(this, eventArgs);
		}

		/// <summary> Callback to handle the event to notify that frame acquisition is complete. </summary>
		/// <param name="sourceId">  The source identifier. </param>
		/// <param name="frameNumber">  The frame number. </param>
		private void OnFrameComplete(byte sourceId, int frameNumber)
		{
			Log.DebugExt(() => FormattableString.Invariant($"{MethodBase.GetCurrentMethod().Name}, FrameNumber: {frameNumber}"));
			frameCompleteEvent?.Invoke(this, new SaturnAcquisitionFrameEventArgs(sourceId, frameNumber));
		}

		/// <summary> Callback to handle the event to notify that frame acquisition is starting. </summary>
		/// <param name="sourceId">  The source identifier. </param>
		/// <param name="frameNumber">  The frame number. </param>
		private void OnFrameStarting(byte sourceId, int frameNumber)
		{
			Log.DebugExt(() => FormattableString.Invariant($"{MethodBase.GetCurrentMethod().Name}, Source Id:{sourceId}, FrameNumber: {frameNumber}"));
			frameStartingEvent?.Invoke(this, new SaturnAcquisitionFrameEventArgs(sourceId, frameNumber));
		}

		/// <summary> 
		/// Callback to handle the OnImagingDataAcquired event. 
		/// This function deserialize the event data and raise the event corresponding to DAQ event. 
        /// Note that this also assumes that the imaging events were packed into the imagingBuffer 
        /// one at a time (i.e. each buffer has only one Frame start event or one frame end event.)
		/// </summary>
		/// <param name="sender">  Source of the event. </param>
		/// <param name="dataEventArgs">  Data associated with the event. </param>
		protected void OnImagingDataAcquired(object sender, ImagingInputDataEventArgs dataEventArgs)
		{
			// Each buffer item is dispatched in the order the serializer returns it, so start,
			// frame and finish events reach subscribers in buffer order.
			var imagingSerializerClient = ImagingSerializerClientFactory.SerializerInstance();
			foreach (var bufferItem in imagingSerializerClient.DeserializeImagingData(dataEventArgs.Data))
			{
				switch (bufferItem.ImagingBufferType)
				{
					case ImagingBufferType.Unknown:
						// Unknown items are logged and skipped rather than thrown, so one bad item
						// does not stop the rest of the buffer from being processed.
						Log.WarnExt(() => FormattableString.Invariant($"{bufferItem.ImagingBufferType} buffer type received at {GetType().FullName}, buffer.Length:{bufferItem.Buffer.Length}"));
						break;

					case ImagingBufferType.ImageData:
						// The source id comes from the incoming event args, not from the buffer
						// item, so all items in one call are attributed to the same source.
						var inputEventArgs = imagingSerializerClient.PackImageData(dataEventArgs.SourceId, bufferItem);
						OnDataAcquired(inputEventArgs);
						break;

					case ImagingBufferType.AcquisitionStarting:
						OnAcquisitionStarting(dataEventArgs.SourceId);
						break;
					case ImagingBufferType.AcquisitionFrameStarting:
						// The payload must hold at least four bytes; BitConverter reads them in
						// machine byte order, e.g. bytes 05 00 00 00 give frame 5 on a
						// little-endian host.
						var frameStartingNumber = BitConverter.ToInt32(bufferItem.Buffer, 0);
						OnFrameStarting(dataEventArgs.SourceId, frameStartingNumber);
						break;
					case ImagingBufferType.AcquisitionFrameComplete:
						// Same four-byte frame number layout as the frame-starting item.
						var frameEndingNumber = BitConverter.ToInt32(bufferItem.Buffer, 0);
						OnFrameComplete(dataEventArgs.SourceId, frameEndingNumber);
						break;
					case ImagingBufferType.AcquisitionFinished:
						Log.Debug($"[{nameof(OnImagingDataAcquired)}] Imaging_{dataEventArgs.SourceId} Acquisition finished received");

						// The first four bytes are cast straight to AcquisitionResult; a value
						// outside the enum is passed on unchanged.
						var acquisitionResult = (AcquisitionResult)BitConverter.ToInt32(bufferItem.Buffer, 0);
						OnAcquisitionFinished(dataEventArgs.SourceId, acquisitionResult);
						break;
					default:
						// Item types the switch does not map are logged and skipped in the same
						// way as Unknown.
						Log.WarnExt(() => FormattableString.Invariant($"Not mapped {bufferItem.ImagingBufferType} buffer type received at {GetType().FullName}, payload.Length:{bufferItem.Buffer.Length}"));
						break;
				}
			}
		}


		#endregion Event Handling
	}
}
