using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Belrador.Common.Modules.Navigation.Utils;
using Belrador.Common.Modules.Process;
using Norlanex.Infrastructure.Directories;
using Norlanex.Infrastructure.Extensions;
using Norlanex.Modules.Configuration.Models;
using Norlanex.Infrastructure.Process.Parameters;
using Norlanex.Modules.LeakTest.Models;

namespace Norlanex.Modules.LeakTest.Process
{
	/// <summary>
	/// Parameters for one leak test run on one channel, together with the items it tests and its
	/// log.
	/// </summary>
	sealed class LeakTestParameters : ProcessParametersBase
	{
		internal List<LeakTestItem> LeakTestItems { get; } = new List<LeakTestItem>();
		/// <summary>
		/// The positions evacuated in this run, in the order they were done; their pressures are
		/// recorded.
		/// </summary>
		internal List<Norlanex.Infrastructure.Enums.ChannelPosition> EvacuatedPositions { get; } = new List<Norlanex.Infrastructure.Enums.ChannelPosition>();
		/// <summary>
		/// Each parameter set takes a new id from the global pool when it is created, so every run
		/// has its own id.
		/// </summary>
		internal Guid TestId { get; } = GlobalGuidPool.Instance.GetNextUniqueGuid();

		internal LeakTestParameters(
			IConfiguration configuration,
			Norlanex.Infrastructure.Enums.Channel channel,
			IProcessStatusPublisher processStatusPublisher)
			: base(configuration, channel, processStatusPublisher)
		{}

		internal string OffWaitPosition { get; set; }
		internal double LeakTestDurationMins { get; set; }
		internal int MaxAttemptsOnFail { get; set; }
		internal string LeakTestName { get; set; }
		internal DateTime TestStartTime { get; set; }
		internal ObservableCollection<string> LeakTestLog { get; set; }

		/// <summary>
		/// Adds a line under the log's SyncRoot, the lock the log's view reads it under.
		/// </summary>
		internal void AddEntryToLeakTestLog(string entry)
		{
			lock (((System.Collections.ICollection)LeakTestLog).SyncRoot)
			{
				LeakTestLog.Add(entry);
			}
		}
	}
}
