/*
 * Gathers safety-trip sources, possibly from several boards, into one named set that holds no
 * duplicates. Sources are added either from a sequence or by copying the entries of another set.
 * Queries report whether any source has tripped, or look entries up by board number and name.
 * Dispose empties the list but does not dispose the sources.
 */
using Belrador.SL2.Interfaces;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Belrador.SL2.Models
{
	internal sealed class SafetyTrips : ISafetyTrips
	{
		#region Fields

		private readonly List<ISafetyTripInfo> _SafetyTripListeners = new List<ISafetyTripInfo>();
		private bool disposedValue;

		#endregion Fields

		#region Constructors

		internal SafetyTrips(string name)
		{
			Name = name;
		}

		#endregion Constructors

		#region Properties

		public IEnumerable<ISafetyTripInfo> AllSafetyTripInfo
		{
			get
			{
				return _SafetyTripListeners;
			}
		}

		public bool IsAnySafetyTripped
		{
			get
			{
				// Returns false when no sources have been added.
				return _SafetyTripListeners.Any(q => q.IsSafetyTripped);
			}
		}

		public string Name { get; }

		#endregion Properties

		#region Methods

		public IEnumerable<ISafetyTripInfo> GetAllSafetyTripInfoByBoardNumber(byte boardNumber)
		{
			// Returns a copied list, so sources added later do not appear in it; it is empty when
			// no entry matches the board.
			return _SafetyTripListeners.Where(q => q.BoardNumber == boardNumber)?.ToList() ?? new List<ISafetyTripInfo>().AsEnumerable();
		}

		public ISafetyTripInfo GetSafetyTripInfoByBoardNumberAndHeaterName(byte boardNumber, string heaterName)
		{
			// A blank or whitespace-only name returns null without searching. Otherwise the first
			// entry that matches both the board and the exact, case-sensitive name is returned.
			if (string.IsNullOrWhiteSpace(heaterName))
			{
				return null;
			}

			return _SafetyTripListeners.FirstOrDefault(q => q.BoardNumber == boardNumber && q.Name == heaterName);
		}

		internal void AddListeners(IEnumerable<ISafetyTripInfo> safetyTripListeners)
		{
			if (safetyTripListeners == null || !safetyTripListeners.Any())
			{
				throw new ArgumentException("safety trip listeners cannot be null or empty", "safetyTripListeners");
			}

			foreach (ISafetyTripInfo safetyTripInfo in safetyTripListeners)
			{
				// Entries already present, as judged by the item's Equals, are skipped, so a
				// source is never listed twice.
				if (!_SafetyTripListeners.Contains(safetyTripInfo))
				{
					_SafetyTripListeners.Add(safetyTripInfo);
				}
			}
		}

		internal void AddListeners(ISafetyTrips safetyTrips)
		{
			if (safetyTrips == null)
			{
				throw new ArgumentNullException("safetyTrips");
			}

			foreach (ISafetyTripInfo safetyTripInfo in safetyTrips.AllSafetyTripInfo)
			{
				if (!_SafetyTripListeners.Contains(safetyTripInfo))
				{
					_SafetyTripListeners.Add(safetyTripInfo);
				}
			}
		}

		public void Dispose()
		{
			Dispose(true);
		}

		private void Dispose(bool disposing)
		{
			if (!disposedValue)
			{
				if (disposing)
				{
					_SafetyTripListeners.Clear();
				}

				disposedValue = true;
			}
		}

		#endregion Methods
	}
}
