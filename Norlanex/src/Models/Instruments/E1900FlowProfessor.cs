/*
 * Tracks a flow-professor motor's step position alongside the motor commands it sends. Open and
 * close commands go first to the base class. The requested count is then clamped against the
 * position held in the step log item, so the logged movement cannot take the position below 0 or
 * past MaxStepPosition. Position reads and the calibrated, positive-off and zero markers are
 * delegated to that step log item, and its property changes are re-raised from this object.
 */
using Norlanex.Infrastructure.Enums;
using Norlanex.Infrastructure.Extensions;
using Norlanex.Models.Instruments.FlowProfessor;
using Norlanex.Modules.StepLog.Models;
using BelradorFP.Enums;
using BelradorFP.Instrument;
using System;
using System.Diagnostics;
using System.IO.Ports;
using BelradorFP.Modules.RX63N;
namespace Norlanex.Models.Instruments;

public class E1900FlowProfessor : FlowProfessorBase, IStepLogItem
{
	private const int GRAB_SAMPLE_POSITION = 20000;
	private readonly StepLogItem _StepLogItem;
	internal bool IsEnabled { get; private set; }

	/// <summary>
	/// IsEnabled becomes true only when a nonzero comport is configured. Initialize must run after
	/// _StepLogItem is assigned, because it subscribes to that item's PropertyChanged.
	/// </summary>
	internal E1900FlowProfessor(E1900FlowProfessorParameters parameters) : base(parameters)
	{
		if(parameters.Comport != 0)
		{
			IsEnabled = true;
		}
		_StepLogItem = parameters.StepLogItem;
		MaxStepPosition = parameters.MaxStepPosition;
		Initialize();
	}

	public int CalibratedStepPosition => _StepLogItem.CalibratedStepPosition;

	public Channel Channel => _StepLogItem.Channel;

	public int CurrentStepPosition => _StepLogItem.CurrentStepPosition;

	/// <summary>
	/// Derived from the motor's limit, for example a MaxStepPosition of 20000 gives 19000.
	/// </summary>
	public int GrabSamplePosition => MaxStepPosition - 1000;

	public DateTime LastLoggedTimeStamp => _StepLogItem.LastLoggedTimeStamp;

	public int MaxStepPosition { get; }

	public int PositiveOffStepPosition => _StepLogItem.PositiveOffStepPosition;
	
	public void SetCurrentPositionAsCalibrated() => _StepLogItem.SetCurrentPositionAsCalibrated();

	/// <summary>
	/// Clamps an absolute position into 0..MaxStepPosition. With a max of 20000, 25000 becomes
	/// 20000 and -5 becomes 0.
	/// </summary>
	private int GetValidatedSteps(int rawSteps)
	{
		var validatedSteps = rawSteps;

		if (validatedSteps > MaxStepPosition)
		{
			validatedSteps = MaxStepPosition;
		}

		if (validatedSteps < 0)
		{
			validatedSteps = 0;
		}

		return validatedSteps;
	}

	public void SetCurrentPositionAsPositiveOff() => _StepLogItem.SetCurrentPositionAsPositiveOff();

	public void SetCurrentPositionAsZero() => _StepLogItem.SetCurrentPositionAsZero();

	public void SetPositionAsCalibrated(int stepPosition) => _StepLogItem.SetPositionAsCalibrated(GetValidatedSteps(stepPosition));

	/// <summary>
	/// Returns how many of the requested steps can be logged. Close counts down from
	/// CurrentStepPosition and Open counts up, and an overshoot is cut to the distance to the limit
	/// it would cross. Example with max 1000 and current 500: Open 700 projects 1200 and returns
	/// 500, and Close 700 projects -200 and returns 500. Zero steps or Stop return 0.
	/// </summary>
	private int GetValidStepsFromProjectedCurrentPosition(int steps, CS1200SpinDirections direction)
	{
		int validatedStepsToMove = 0;

		if (steps == 0)
			return validatedStepsToMove;

		if (direction == CS1200SpinDirections.Stop)
			return validatedStepsToMove;

		int lDirectionStepMultiplier =   1;
		if (direction == CS1200SpinDirections.Close) 
		{
			lDirectionStepMultiplier = -1;
		}

		int lCurrentStepPosition         = CurrentStepPosition;
		int lStepPositionCalculatedValue = lCurrentStepPosition + (steps * lDirectionStepMultiplier);

		if (lStepPositionCalculatedValue > MaxStepPosition)
		{
			validatedStepsToMove = Math.Abs(lCurrentStepPosition - MaxStepPosition);
		}
		else if (lStepPositionCalculatedValue < 0)
		{
			validatedStepsToMove = Math.Abs(lCurrentStepPosition);
		}
		else
		{
			validatedStepsToMove = steps;
		}

		return validatedStepsToMove;
	}

	/// <summary>
	/// The base call receives the requested count unchanged, and only the count written to the step
	/// log is clamped.
	/// </summary>
	public override void SpinMotorClose(int steps)
	{
		base.SpinMotorClose(steps);
		var validatedStepsToMove = GetValidStepsFromProjectedCurrentPosition(steps, CS1200SpinDirections.Close);
		LogStepsMoved(validatedStepsToMove, CS1200SpinDirections.Close);
	}	

	public override void SpinMotorOpen(int steps)
	{
		base.SpinMotorOpen(steps);
		var validatedStepsToMove = GetValidStepsFromProjectedCurrentPosition(steps, CS1200SpinDirections.Open);
		LogStepsMoved(validatedStepsToMove, CS1200SpinDirections.Open);
	}

	internal void AdjustCurrentStepPosition(int newPosition)
	{
		var validatedValue = GetValidatedSteps(newPosition);
		Trace.WriteLine($"New Position: {validatedValue.ToString()}, Old Position: {CurrentStepPosition.ToString()}");
		_StepLogItem.AdjustCurrentStepPosition(validatedValue);
	}	

	private void Initialize() => _StepLogItem.PropertyChanged += StepLog_PropertyChanged;	

	/// <summary>
	/// Close is logged as clockwise and Open as counterclockwise. Any other direction logs nothing.
	/// </summary>
	private void LogStepsMoved(int steps, CS1200SpinDirections direction)
	{
		if (direction == CS1200SpinDirections.Close)
		{
			_StepLogItem.LogStepsMovedClockwise(steps);
		}
		else if (direction == CS1200SpinDirections.Open)
		{
			_StepLogItem.LogStepsMovedCounterClockwise(steps);
		}
	}

	private void StepLog_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e) => RaisePropertyChanged(e.PropertyName);
}
