/*
 * Detects a stalled valve motor by comparing consecutive sampling adjustments. Each
 * CheckForMotorStall call stores the adjustment and appends one MotorStallCheckData. It fills that
 * record from the newest adjustment and the one whose Id is one lower, then judges whether the
 * flow responded to the move recorded on the earlier one. Stalled checks are counted over the
 * whole history, and HasMotorStalled turns true at five; the shared MotorStallData returned by
 * GetData holds every value.
 */
using Norlanex.Modules.Sampling.Models.Diagnostics;
using System;
using System.Collections.Generic;
using System.Linq;


namespace Norlanex.Modules.Sampling.Models.MotorStall
{
internal sealed class MotorStallDetector
{
	#region Constants
	/// <summary>
	/// The result checks read MIN_FLOW_RATE and MOTOR_STALL_COUNT_THRESHOLD from these constants.
	/// The step, eligible-flow and percent thresholds are read through _Data, which the initializer
	/// below sets to the same values.
	/// </summary>
	private const double FLOW_RATE_CHANGED_PERCENT_THRESHOLD = 0.005; //0.5%
	private const double MIN_FLOW_RATE = 0.01;
	private const int MIN_STEPS_TO_MOVE_TO_CHECK_FLOW_CHANGED = 500;
	private const int MOTOR_STALL_COUNT_THRESHOLD = 5;
	#endregion
	#region Fields
	private readonly MotorStallData _Data = new MotorStallData
	{
		FlowRateChangedThresholdPercent = 0.005, //0.5%
		MinEligibleFlowRate = 0.01,
		MinEligibleStepsMoved = 500,
		MotorStallCountThreshold = 5
	};
	/// <summary>
	/// Adjustments seen so far, compared by reference because SamplingAdjustmentData does not
	/// override Equals; the same object passed twice is stored once.
	/// </summary>
	private readonly List<SamplingAdjustmentData> _SamplingAdjustments = new List<SamplingAdjustmentData>();
	#endregion

	#region Constructors
	internal MotorStallDetector(bool abortSampleOnMotorStall)
	{
		AbortSampleOnMotorStall
			= abortSampleOnMotorStall;
	}
	#endregion
	#region Methods
	#region Motor Stall Testing
	internal bool AbortSampleOnMotorStall
	{
		get => _Data.AbortSampleOnMotorStall;
		private set => _Data.AbortSampleOnMotorStall = value;
	}

	internal bool HasMotorStalled
	{
		get => _Data.HasMotorStalled;
		private set => _Data.HasMotorStalled = value;
	}

	internal int MotorStallCount
	{
		get => _Data.MotorStallCount;
		private set => _Data.MotorStallCount = value;
	}

	internal int MinEligibleStepsMoved
	{
		get => _Data.MinEligibleStepsMoved;
		private set => _Data.MinEligibleStepsMoved = value;
	}

	internal double MinEligibleFlowRate
	{
		get => _Data.MinEligibleFlowRate;
		private set => _Data.MinEligibleFlowRate = value;
	}

	internal double FlowRateChangedThresholdPercent
	{
		get => _Data.FlowRateChangedThresholdPercent;
		private set => _Data.FlowRateChangedThresholdPercent = value;
	}

	/// <summary>
	/// Counts stalled checks across the whole history, not only consecutive ones, so five scattered
	/// stalls also set HasMotorStalled; with no checks it returns 0.
	/// </summary>
	internal int GetMotorStallCount()
	{
		return _Data.MotorStallCheckData.Any()
			? _Data.MotorStallCheckData.Count(q => q.IsMotorStalled)
			: 0;
	}

	internal MotorStallData GetData()
	{
		return _Data;
	}

	internal void CheckForMotorStall(SamplingAdjustmentData samplingAdjustment)
	{
		// A null adjustment is not stored, but a check record is still appended and evaluated
		// against the adjustments already held.
		if((samplingAdjustment != null) && !_SamplingAdjustments.Contains(samplingAdjustment))
		{
			_SamplingAdjustments.Add(samplingAdjustment);
		}

		var motorStallCheckData = CreateMotorStallCheckData();
		_Data.MotorStallCheckData.Add(motorStallCheckData);

		// Order matters: the data step fills the flow rates and sets CanCheckForMotorStall, and
		// the results step reads both before judging.
		SetMotorStallCheckSamplingAdjustmentData(motorStallCheckData);
		SetMotorStallCheckResults(motorStallCheckData);

		MotorStallCount = GetMotorStallCount();
		HasMotorStalled = GetHasMotorStalled();
	}

	private MotorStallCheckData CreateMotorStallCheckData()
	{
		return new MotorStallCheckData
		{
			CheckTime = DateTime.Now,
			Id = _Data.MotorStallCheckCount++
		};
	}

	private bool GetHasMotorStalled()
	{
		return MotorStallCount >= MOTOR_STALL_COUNT_THRESHOLD;
	}

	private void SetMotorStallCheckResults(MotorStallCheckData motorStallCheckData)
	{
		if(!motorStallCheckData.CanCheckForMotorStall)
		{
			return;
		}

		// Exact double equality: identical readings before and after a move count as a stall.
		if (motorStallCheckData.CurrentFlowRate == motorStallCheckData.PreviousFlowRate)
		{
			motorStallCheckData.MotorStallCheckDetails.Add("Flow Rate from previous adjustment is the same as current adjustment. Motor has stalled"); ;
			motorStallCheckData.IsMotorStalled = true;
			return;
		}

		//CS1200 moved open/towards MAX step, however flow rate decreased
		if ((motorStallCheckData.DirectionMoved == BelradorFP.Enums.CS1200SpinDirections.OpenTowardsMaximumStep)
			&& (motorStallCheckData.CurrentFlowRate < motorStallCheckData.PreviousFlowRate))
		{
			motorStallCheckData.MotorStallCheckDetails.Add(
				"Flow Rate decreased after opening CS1200. Motor has stalled"); ;
			motorStallCheckData.IsMotorStalled = true;
			return;
		}

		//CS1200 moved close/towards MIN step, however flow rate increased
		if ((motorStallCheckData.DirectionMoved == BelradorFP.Enums.CS1200SpinDirections.CloseTowardsMInimumStep)
			&& (motorStallCheckData.CurrentFlowRate > motorStallCheckData.PreviousFlowRate))
		{
			motorStallCheckData.MotorStallCheckDetails.Add(
				"Flow Rate increased after closing CS1200. Motor has stalled"); ;
			motorStallCheckData.IsMotorStalled = true;
			return;
		}

		if(motorStallCheckData.PreviousFlowRate <= 0.00)
		{
			motorStallCheckData.MotorStallCheckDetails
				.Add("Previous adjustment flow rate is less than or equal to zero, cannot check for motor stall condition");
			return;
		}

		if((motorStallCheckData.PreviousFlowRate <  MIN_FLOW_RATE)
			&&(motorStallCheckData.CurrentFlowRate < MIN_FLOW_RATE))
		{
			motorStallCheckData.MotorStallCheckDetails
				.Add("Flow Rates are too small to compare, cannot check for motor stall condition");
			return;
		}

		// This is a fraction, not a percent. After an opening move, previous 10 and current 10.04
		// give |1 - 1.004| = 0.004, which is at or under 0.005, so the check is a stall; current
		// 10.06 gives 0.006 and is not.
		motorStallCheckData.FlowPercentDelta
			= Math.Abs(1.00 - (motorStallCheckData.CurrentFlowRate / motorStallCheckData.PreviousFlowRate));

		if(motorStallCheckData.FlowPercentDelta <= _Data.FlowRateChangedThresholdPercent)
		{
			motorStallCheckData.IsMotorStalled = true;
		}
	}

	private void SetMotorStallCheckSamplingAdjustmentData(MotorStallCheckData motorStallCheckData)
	{
		//Need at least 2 unique adjustments
		if(_SamplingAdjustments.Count() <= 1)
		{
			motorStallCheckData.MotorStallCheckDetails.Add("Need at least 2 sampling adjustments to determine motor stall condition");
			motorStallCheckData.CanCheckForMotorStall = false;
			return;
		}

		//get the most recent set of sampling adjustment data
		var mostRecentAdjustmentId = _SamplingAdjustments.Max(q => q.Id);
		var currentAdjustment = _SamplingAdjustments.First(q => q.Id == mostRecentAdjustmentId);

		if(currentAdjustment == null)
		{
			motorStallCheckData.MotorStallCheckDetails
				.Add("Could not find most recent adjustment data, stall check was not performed");
			motorStallCheckData.CanCheckForMotorStall = false;
			return;
		}

		motorStallCheckData.CurrentFlowRate = currentAdjustment.CurrentFlowRate;
		motorStallCheckData.CurrentStepPosition = currentAdjustment.CurrentPosition;

		// The previous adjustment must have an Id exactly one below the newest; a gap in Ids skips
		// the check rather than comparing to an older record.
		var previousAdjustment = _SamplingAdjustments.FirstOrDefault(q => q.Id == (mostRecentAdjustmentId - 1));

		if (previousAdjustment == null)
		{
			motorStallCheckData.MotorStallCheckDetails
				.Add("Could not find previous adjustment data, stall check was not performed");
			motorStallCheckData.CanCheckForMotorStall = false;
			return;
		}

		motorStallCheckData.PreviousFlowRate = previousAdjustment.CurrentFlowRate;
		motorStallCheckData.PreviousStepPosition = previousAdjustment.CurrentPosition;

		//get step movment info

		motorStallCheckData.DirectionMoved = previousAdjustment.DirectionMoved;
		motorStallCheckData.StepsMoved = previousAdjustment.StepsToMove;

		// Set to true before the step and flow thresholds, so only those two failures turn it back
		// off.
		motorStallCheckData.CanCheckForMotorStall = true;

		if (motorStallCheckData.StepsMoved < this.MinEligibleStepsMoved)
		{
			motorStallCheckData.MotorStallCheckDetails
				.Add(string.Format("Need at least {0} steps of movement to determine motor stall condition",
					MinEligibleStepsMoved.ToString()));
			motorStallCheckData.CanCheckForMotorStall = false;
			return;
		}

		if(motorStallCheckData.CurrentFlowRate < this.MinEligibleFlowRate)
		{
			motorStallCheckData.MotorStallCheckDetails
				.Add(string.Format("Need at least a current flow rate of {0} cc/min to determine motor stall condition", 
							MinEligibleFlowRate.ToString()));
			motorStallCheckData.CanCheckForMotorStall = false;
			return;
		}
	}

	#endregion
	#endregion
}
}
