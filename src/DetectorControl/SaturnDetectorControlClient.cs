using System;
using System.ServiceModel;
using log4net;
using NORVOLOR.Mustang.Acquisition.Interfaces.Saturn.Common;

namespace NORVOLOR.Mustang.Acquisition.Interfaces.Saturn.DetectorControl
{
	/// <summary>
	/// Client class that allows programmatic access to the functionality exposed through the ISaturnDetectorControl interface.   
	/// </summary>
	[CallbackBehavior(UseSynchronizationContext = false, ConcurrencyMode = ConcurrencyMode.Multiple)]
	public class SaturnDetectorControlClient
		: SaturnControlClientBase<ISaturnDetectorControlNotify, ISaturnDetectorControl>, ISaturnDetectorControlNotify
	{
		private static readonly ILog LocalLog = LogManager.GetLogger(typeof(SaturnDetectorControlClient));

		/// <summary>
		/// Each method below forwards straight to the service channel; channel faults reach the
		/// caller unchanged.
		/// </summary>
		public SaturnDetectorControlClient(Uri address) : base(address)
		{

		}

		#region ISaturnDetectorControl
		/// <summary>
		/// See <see cref="ISaturnDetectorControl.HomeDetector"/>
		/// </summary>
		public void HomeDetector()
		{
				Channel.HomeDetector();
		}

		/// <summary>
		/// See <see cref="ISaturnDetectorControl.Insert"/>
		/// </summary>
		public void Insert()
		{
				Channel.Insert();
		}

		/// <summary>
		/// See <see cref="ISaturnDetectorControl.InsertTo"/>
		/// </summary>
		public void InsertTo(double position)
		{
				Channel.InsertTo(position);
		}

		/// <summary>
		/// See <see cref="ISaturnDetectorControl.Retract"/>
		/// </summary>
		public void Retract()
		{
				Channel.Retract();
		}

		/// <summary>
		/// See <see cref="ISaturnDetectorControl.StopInsertion"/>
		/// </summary>
		public void StopInsertion()
		{
				Channel.StopInsertion();
		}

		/// <summary>
		/// Forwards to the service channel, as the methods above do.
		/// </summary>
		public void ClearSoftStops()
		{
			Channel.ClearSoftStops();
		}

		public void SetInsertionSoftStop()
		{
			Channel.SetInsertionSoftStop();
		}

		/// <summary>
		/// See <see cref="ISaturnDetectorControl.TiltUp"/>
		/// </summary>
		public void TiltUp()
		{
				Channel.TiltUp();
		}

		/// <summary>
		/// See <see cref="ISaturnDetectorControl.TiltTo"/>
		/// </summary>
		public void TiltTo(double angle)
		{
				Channel.TiltTo(angle);
		}

		/// <summary>
		/// See <see cref="ISaturnDetectorControl.SetElevation"/>
		/// </summary>
		public void SetElevation(double position)
		{
				Channel.SetElevation(position);
		}

		/// <summary>
		/// See <see cref="ISaturnDetectorControl.TiltDown"/>
		/// </summary>
		public void TiltDown()
		{
				Channel.TiltDown();
		}

		/// <summary>
		/// See <see cref="ISaturnDetectorControl.StopTilt"/>
		/// </summary>
		public void StopTilt()
		{
				Channel.StopTilt();
		}

		/// <summary>
		/// Forwards to the service channel with no local checks.
		/// </summary>
		public void ClearAllProximityAlerts()
		{
			Channel.ClearAllProximityAlerts();
		}

		public void SetTiltSoftStop()
		{
			Channel.SetTiltSoftStop();
		}
		#endregion //ISaturnDetectorControl

		/// <summary>
		/// Gives the base class a logger named for this client type.
		/// </summary>
		protected override ILog Log
		{
			get { return LocalLog; }
		}
	}
}
