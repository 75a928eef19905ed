namespace Norlanex.Modules.LeakCheck.Models
{
	using System;
	using System.Collections.ObjectModel;
	using System.Windows.Controls;

	using Belrador.Common.Modules.Sequence.Enums;
	using Belrador.Common.Modules.Sequence.Models;
	using Belrador.IMS.Enums;
	using Belrador.IMS.Valves;
	using Belrador.IMS.Valves.EightPortValve;
	using Belrador.IMS.Valves.SixteenPortValve;
	using Belrador.MVVM.Interfaces;
	using Belrador.MVVM.Models;
	using Belrador.MVVM.Models.Base;
	using Norlanex.Infrastructure.Enums;
	using Norlanex.Infrastructure.Extensions;
	using Norlanex.Infrastructure.Models;
	using System.Runtime.CompilerServices;

	/// <summary>
	/// Every item starts Waiting and enabled, with no start time and empty result and detail. Only
	/// the valve type changes the position and target voltage.
	/// </summary>
	public static class LeakCheckItemFactory
	{
		public static LeakCheckItem CreateEightPositionItem(Channel channel, ChannelPosition position)
		{
			LeakCheckItem item = new LeakCheckItem
			{
				Channel = channel,
				Position = position,
				Status = SequenceStatus.Waiting,
				StartTime = new DateTime?(),
				TargetVoltage = Math.Round(EightPortValvePositionsHelper.GetTargetVoltage(position.ConvertToCommonValvePosition().ConvertToEightPortPosition()), 2),
				Result = String.Empty,
				Detail = String.Empty,
				IsEnabled = true
			};
			return item;
		}

		/// <summary>
		/// A single-position channel always uses position One, and its TargetVoltage stays at 0.
		/// </summary>
		public static LeakCheckItem CreateSinglePositionItem(Channel channel)
		{
			LeakCheckItem item = new LeakCheckItem
			{
				Channel = channel,
				Position = ChannelPosition.One,
				Status = SequenceStatus.Waiting,
				StartTime = new DateTime?(),
				Result = String.Empty,
				Detail = String.Empty,
				IsEnabled = true
			};
			return item;
		}

		public static LeakCheckItem CreateSixteenPositionItem(Channel channel, ChannelPosition position)
		{
			LeakCheckItem item = new LeakCheckItem
			{
				Channel = channel,
				Position = position,
				Status = SequenceStatus.Waiting,
				StartTime = new DateTime?(),
				TargetVoltage = Math.Round(SixteenPortValvePositionsHelper.GetTargetVoltage(position.ConvertToCommonValvePosition().ConvertToSixteenPortPosition()), 2),
				Result = String.Empty,
				Detail = String.Empty,
				IsEnabled = true
			};
			return item;
		}
	}

	/// <summary>
	/// Represents the Step of one position of an Leak Check.
	/// </summary>
	public class LeakCheckItem : SequenceItemBase, IFileModel<LeakCheckItem>, IShallowCloneable<LeakCheckItem>
	{
		#region Fields

		private Channel _Channel;

		private string _Detail;

		private double _EndPressure;

		private double _LeakRatePsiPerMinute;

		private ChannelPosition _Position;

		private double _PositionVoltage;

		private string _Result;

		private double _StartPressure;

		private double _TargetVoltage;

		private bool _IsRestrictorCheck;

		#endregion Fields

		#region Properties

		public Channel Channel
		{
			get { return _Channel; }
			set
			{
				if (SetProperty(ref _Channel, value))
				{
					// ChannelAsString has no setter of its own, so bindings only refresh when it
					// is raised here.
					RaisePropertyChanged("ChannelAsString");
				}
			}
		}

		/// <summary>
		/// Display-only text derived from Channel, so it is left out of the XML file.
		/// </summary>
		[System.Xml.Serialization.XmlIgnore]
		public string ChannelAsString
		{
			get { return Channel.GetDisplayName(); }
		}

		/// <summary>
		/// Gets or sets the Detail
		/// </summary>
		public string Detail
		{
			get { return _Detail; }
			set { SetProperty(ref _Detail, value); }
		}

		/// <summary>
		/// Gets or sets the pressure (psi) at which the Leak Check ended.
		/// </summary>
		public double EndPressure
		{
			get { return _EndPressure; }
			set { SetProperty(ref _EndPressure, value); }
		}

		/// <summary>
		/// Gets or sets the Leak rate as psi/minute.
		/// </summary>
		public double LeakRatePsiPerMinute
		{
			get { return _LeakRatePsiPerMinute; }
			set { SetProperty(ref _LeakRatePsiPerMinute, value); }
		}

		/// <summary>
		/// Gets or sets the Position of this Leak Check.
		/// </summary>
		public ChannelPosition Position
		{
			get { return _Position; }
			set
			{
				if (SetProperty(ref _Position, value))
				{
					// PositionAsString has no setter of its own, so bindings only refresh when it
					// is raised here.
					RaisePropertyChanged("PositionAsString");
				}
			}
		}

		[System.Xml.Serialization.XmlIgnore]
		public string PositionAsString
		{
			get { return Position.GetDisplayName(); }
		}

		/// <summary>
		/// Gets or sets the commanded or measured position voltage
		/// </summary>
		public double PositionVoltage
		{
			get { return _PositionVoltage; }
			set { SetProperty(ref _PositionVoltage, value); }
		}

		/// <summary>
		/// Indicates if the Step is a Capillary check.
		/// </summary>
		public bool IsRestrictorCheck
		{
			get { return _IsRestrictorCheck; }
			set { SetProperty(ref _IsRestrictorCheck, value); }
		}

		/// <summary>
		/// Gets or sets the Result of this Leak Check.
		/// </summary>
		public string Result
		{
			get { return _Result; }
			set { SetProperty(ref _Result, value); }
		}

		/// <summary>
		/// Gets or sets the pressure (psi) at which the Leak Check officially started.
		/// </summary>
		public double StartPressure
		{
			get { return _StartPressure; }
			set { SetProperty(ref _StartPressure, value); }
		}

		/// <summary>
		/// Gets or sets the commanded Target voltage for this Position.
		/// </summary>
		public double TargetVoltage
		{
			get { return _TargetVoltage; }
			set { SetProperty(ref _TargetVoltage, value); }
		}

		#endregion Properties

		public void SetDefaultValues()
		{ }

		/// <summary>
		/// Field-by-field copy. The clone shares any reference-type members with the original
		/// rather than duplicating them.
		/// </summary>
		public LeakCheckItem ShallowClone()
		{
			return MemberwiseClone() as LeakCheckItem;
		}

	}

	#region [Collection Classes]

	/// <summary>
	/// Represents the Model of the process of Leak Check for Belrador 1900.
	/// </summary>
	[Serializable]
	public class LeakCheckModel : CollectionModelBase<LeakCheckCollection, LeakCheckItem>
	{ }

	[Serializable]
	public sealed class LeakCheckCollection : Infrastructure.Models.E1900CollectionBase<LeakCheckItem>
	{
		#region Methods

		protected override void BuildEightPositionChannel(Infrastructure.Enums.Channel channel)
		{
			// Start at 1 to avoid None and Zero Position
			foreach (ChannelPosition position in Enum.GetValues(typeof(ChannelPosition)))
			{
				if (position == ChannelPosition.None)
				{
					continue;
				}
				else if ((int)position > 8)
				{
					// Enum.GetValues returns members in ascending value order, so this break skips
					// every position above 8.
					break;
				}

				LeakCheckItem item = LeakCheckItemFactory.CreateEightPositionItem(channel, position);

				// Add to Channel
				Add(item);
			}
		}

		protected override void BuildSinglePositionChannel(Infrastructure.Enums.Channel channel)
		{
			LeakCheckItem item = LeakCheckItemFactory.CreateSinglePositionItem(channel);

			// Add to Channel
			Add(item);
		}

		/// <summary>
		/// No upper bound here: every ChannelPosition except None gets an item, so new
		/// enum members add rows.
		/// </summary>
		protected override void BuildSixteenPositionChannel(Infrastructure.Enums.Channel channel)
		{
			// Start at 1 to avoid None and Zero Position
			foreach (ChannelPosition position in Enum.GetValues(typeof(ChannelPosition)))
			{
				if (position.Equals(ChannelPosition.None))
				{
					continue;
				}
				LeakCheckItem item = LeakCheckItemFactory.CreateSixteenPositionItem(channel, position);

				// Add to Channel
				Add(item);
			}
		}

		#endregion Methods
	}

	#endregion [Collection Classes]
}
