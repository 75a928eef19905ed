/*
 * Chooses the next CS1200 step position at which a flow rate benchmark is measured, and records
 * the benchmark just measured. Parameters.IsBenchmarkMeasuredByPosition maps each candidate
 * position to whether it has been measured. Positions are taken from the highest downward, and a
 * result of 0 ends the caller's loop by clearing IsAdjustmentNeeded. Each Tick first checks for
 * motor stalling and an out-of-range maximum flow, and throws with ErrorMessage and Errored set if
 * either fails. It then sets the next target and stops the timer, so the step acts once per run.
 */
using Norlanex.Infrastructure.Events;
using Norlanex.Infrastructure.Extensions;
using Norlanex.Models.Core.Base;
using Norlanex.Modules.CS1200Calibration.Process.Parameters;
using Norlanex.Modules.CS1200Calibration.Process.Steps.Base;
using BelradorFP.Extensions;
using BelradorFP.Utils;
using System;
using System.Linq;

namespace Norlanex.Modules.CS1200Calibration.Process.Steps
{
	internal sealed class MoveToNextFlowRateBenchMark : CS1200CalibrationStepBase
	{
		internal MoveToNextFlowRateBenchMark(CoreChannelBase core, CS1200CalibrationParameters parameters) : base(core, parameters)
		{
			IsTimeOutEnabled = false;
		}

		protected override bool Start()
		{
			ClearStatusAndError();
			// From the second attempt on, the flow just recorded belongs to the current position,
			// so it is saved as a benchmark. On the first attempt nothing has been measured yet,
			// so stored benchmarks seed the map instead.
			if (Parameters.Attempts > 1)
			{
				Parameters.FlowRateBenchmarksViewModel.AddBenchmark(Channel, Parameters.Restrictor, FlowProfessor.CurrentStepPosition, Parameters.LastRawRecordedFlowRate);
				Parameters.LastBenchmarkMeasured = Parameters.FlowRateBenchmarksViewModel.GetLastBenchmarkAdded(Channel, Parameters.Restrictor);
			}
			else
			{
				SetStartingBenchmark();
			}

			return base.Start();
		}

		protected override void Tick()
		{
			// Order matters: the stall check compares the newest reading with PreviousFlowRate
			// before UpdatePreviousFlowRate overwrites it.
			CheckIsMotorStalling();
			UpdatePreviousFlowRate();
			CheckMaxFlowRate();
			var next = PullNextBenchMarkTargetPosition();

			if (next == 0)
			{
				Parameters.IsAdjustmentNeeded = false;
				SetStepStatus("Flow Rate Bench Marks Completed");
			}
			else
			{
				// The position is marked before the move so the next pass skips it.
				Parameters.IsBenchmarkMeasuredByPosition[next] = true;
				SetCS1200TargetPosition(next);
				SetStepStatus($"Next Bench Mark Position Set to {next.ToString()}");
			}
			StopTimer();
		}

		private int GetCurrentProgress()
		{
			// Example: 3 of 8 positions measured gives 0.375, and Convert.ToInt32(37.5) rounds to
			// the even number 38. With an empty map, 0/0 is NaN, the conversion throws, and the
			// catch reports 0.
			var count = Parameters.IsBenchmarkMeasuredByPosition.Count();
			var completed = (double)Parameters.IsBenchmarkMeasuredByPosition.Values.Count(q => q == true);
			var percent = completed / count;
			var result = 0;
			try
			{
				result = Convert.ToInt32(percent * 100);
			}
			catch
			{
				return 0;
			}
			if (result < 0) return 0;
			if (result > 100) return 100;
			return result;
		}

		private bool GetIsMotorStalling()
		{
			// Stalling means the flow did not drop between consecutive readings at successively
			// lower positions: both readings must be positive, and the newest must be at least the
			// previous one. Example: previous 12.0 and latest 12.3 returns true; latest 11.8
			// returns false.
			if (Parameters.LastRawRecordedFlowRate <= 0)
				return false;
			if (Parameters.PreviousFlowRate == null)
				return false;
			if (Parameters.PreviousFlowRate <= 0)
				return false;
			if (Parameters.LastRawRecordedFlowRate < Parameters.PreviousFlowRate)
				return false;
			return true;
		}

		private int PullNextBenchMarkTargetPosition()
		{
			// With nothing marked yet, the highest candidate is measured first.
			if (!Parameters.IsBenchmarkMeasuredByPosition.Values.Any(q => q == true))
			{
				//ONLY FOR FIRST PASS, pass back the highest position to meausure first
				return Parameters.IsBenchmarkMeasuredByPosition.Keys.Max();
			}

			//SET STATUS %
			RaiseProgressChanged(GetCurrentProgress());

			// A benchmark with zero or negative flow means the CS1200 has reached no flow, so
			// lower positions are not measured.
			if (Parameters.LastBenchmarkMeasured != null && Parameters.LastBenchmarkMeasured.FlowRate <= 0)
			{
				RaiseProgressChanged(100);
				//everything after this will return zero, nothing more to measure
				return 0;
			}

			// Returns zero if no position is still unmeasured, which ends the loop.
			return Parameters.IsBenchmarkMeasuredByPosition.Where(q => q.Value == false).Select(q => q.Key).DefaultIfEmpty(0).Max();
		}

		private void RaiseProgressChanged(int value)
		{
			if (EventAggregator != null)
			{
				EventAggregator.GetEvent<ProgressChangedEvent>().Publish(new ProgressChangedEventArgs(value, ChannelId));
			}
		}

		private void SetStartingBenchmark()
		{
			// When a run resumes, the stored benchmark at the lowest position becomes the last one
			// measured, and its flow seeds LastRawRecordedFlowRate. The stall check and the target
			// flow then continue from there.
			var benchmarks = Parameters.FlowRateBenchmarksViewModel.FilterByChannelAndRestrictor(Channel, Parameters.Restrictor);
			if (!benchmarks.HasBenchmarks())
				return;

			var lowestPosition = benchmarks.Min(q => q.Position);
			Parameters.LastBenchmarkMeasured = benchmarks.FirstOrDefault(q => q.Position == lowestPosition);
			Parameters.LastRawRecordedFlowRate = Parameters.LastBenchmarkMeasured.FlowRate;
			// Stored positions missing from the map are added as measured, so they are never
			// revisited.
			foreach (var benchmark in benchmarks)
			{
				if (Parameters.IsBenchmarkMeasuredByPosition.ContainsKey(benchmark.Position))
				{
					Parameters.IsBenchmarkMeasuredByPosition[benchmark.Position] = true;
				}
				else
				{
					Parameters.IsBenchmarkMeasuredByPosition.Add(benchmark.Position, true);
				}
			}

			// If every position already has a benchmark, nothing is left to measure. The abort
			// flag is set, and the minimum flow is still checked.
			if (Parameters.IsBenchmarkMeasuredByPosition.Values.All(q => q == true))
			{
				Parameters.AreAllBenchmarksSetAbort = true;
				CheckMinFlowRate();
			}
		}

		private void CheckMaxFlowRate()
		{
			var benchmarks = Parameters.FlowRateBenchmarksViewModel.FilterByChannelAndRestrictor(Channel, Parameters.Restrictor);
			if (!benchmarks.HasBenchmarks())
				return;

			// The largest benchmark flow must lie between LowMaxFlow × 0.95 and HiMaxFlow × 1.5.
			// Example: HiMaxFlow 100 and LowMaxFlow 80 give an accepted range of 76 to 150 cc/min.
			var max = benchmarks.Max(q => q.FlowRate);
			var max1 = Parameters.Restrictor.GetHiMaxFlow() * UPPER_THRESHOLD_PERCENT_OF_MAX_FLOW;
			var max2 = Parameters.Restrictor.GetLowMaxFlow() * LOWER_THRESHOLD_PERCENT_OF_MAX_FLOW;
			if (max > max1)
			{
				Parameters.IsMaxFlowRateTooFast = true;
				Parameters.ErrorMessage = $"Max Flow Rate is too fast\r {Parameters.Restrictor.GetDisplayName()} Max flow should be between {FlowRateFormatter.Format(max2).ToString()} - {FlowRateFormatter.Format(max1).ToString()} cc/min";
				Parameters.Errored = true;
				throw new Exception(Parameters.ErrorMessage);
			}

			if (max < max2)
			{
				Parameters.IsMaxFlowRateTooSlow = true;
				Parameters.ErrorMessage = $"Max Flow Rate is too slow\r {Parameters.Restrictor.GetDisplayName()} Max flow should be between {FlowRateFormatter.Format(max2).ToString()} - {FlowRateFormatter.Format(max1).ToString()} cc/min";
				Parameters.Errored = true;
				throw new Exception(Parameters.ErrorMessage);
			}
		}

		private void CheckMinFlowRate()
		{
			var benchmarks = Parameters.FlowRateBenchmarksViewModel.FilterByChannelAndRestrictor(Channel, Parameters.Restrictor);
			if (!benchmarks.HasBenchmarks())
				return;
			// Zero and negative readings are left out so that a fully closed position does not
			// count as the minimum. The smallest positive flow must not exceed the restrictor's
			// minimum operating flow.
			var filtered = benchmarks.Where(q => q.FlowRate > 0).ToList();
			if (!filtered.HasBenchmarks())
				return;
			var min = filtered.Min(q => q.FlowRate);
			var limit = Parameters.Restrictor.GetMinimumOperatingFlow();
			if (min > limit)
			{
				Parameters.IsMinFlowRateTooFast = true;
				Parameters.ErrorMessage = $"Min. Flow Rate is too fast\r {Parameters.Restrictor.GetDisplayName()} Min flow should be equal or less than {limit} cc/min";
				Parameters.Errored = true;
				throw new Exception(Parameters.ErrorMessage);
			}
		}

		private void CheckIsMotorStalling()
		{
			Parameters.IsMotorStalling = GetIsMotorStalling();
			if (Parameters.IsMotorStalling)
			{
				Parameters.ErrorMessage = "CS1200 motor may be stalling\r Flow rate did not decrease after closing the CS1200";
				Parameters.Errored = true;
				throw new Exception(Parameters.ErrorMessage);
			}
		}

		private void UpdatePreviousFlowRate()
		{
			Parameters.PreviousFlowRate = Parameters.LastRawRecordedFlowRate;
		}

		private static readonly double UPPER_THRESHOLD_PERCENT_OF_MAX_FLOW = 1.5;
		private static readonly double LOWER_THRESHOLD_PERCENT_OF_MAX_FLOW = 0.95;
	}
}
