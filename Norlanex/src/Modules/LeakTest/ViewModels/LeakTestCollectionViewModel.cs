/*
 * Holds the leak-test collection model, which is loaded from a default file in the diagnostics
 * folder and written back with a backup taken first. Saving does nothing until LoadDefaultFile has
 * succeeded, directly or through a restored backup. Design-time construction skips the file setup
 * and shows one item with default values instead.
 */
using System.Collections.Generic;
using System.Linq;
using Belrador.MVVM.ViewModels.Base;
using Norlanex.Infrastructure.Directories;
using Norlanex.Infrastructure.Interfaces;
using Norlanex.Infrastructure.Utils;
using Norlanex.Modules.LeakTest.Models;

namespace Norlanex.Modules.LeakTest.ViewModels
{
	public sealed class LeakTestCollectionViewModel : CollectionViewModelBase<
		LeakTestModel,
		LeakTestCollection,
		LeakTestItem>
	{
		private BackUpFileHelper _BackUpHelper;
		private bool _IsInitialLoadDone;

		private readonly object _Lock = new object();
		private bool _Working;
		private readonly object _SaveLock = new object();

		
		public LeakTestCollectionViewModel()
		{
			if (IsDesignTime)
			{
				InitializeDesignTimeValues();
				return;
			}
			Initialize();
		}

		
		public new LeakTestCollection Collection
		{
			get
			{
				// Only the read of the reference is locked; AddRange goes through this getter once
				// per item.
				lock (_Lock)
				{
					return base.Collection;
				}
			}
		}

		internal void AddRange(IEnumerable<LeakTestItem> items)
		{
			// A null or empty sequence leaves the collection untouched.
			if (items == null || !items.Any())
			{
				return;
			}

			items.ToList().ForEach(q => Collection.Add(q));
		}
		internal LeakTestModel DeepCloneOfUnderlyingModel()
		{
			return Model.DeepClone();
		}

		internal void SaveToFile()
		{
			if (!_IsInitialLoadDone)
			{
				return;
			}

			// Callers on other threads wait here. Because the lock is reentrant, _Working only
			// stops a nested SaveToFile call made on the same thread while a save is running.
			lock (_SaveLock)
			{
				if (_Working)
				{
					return;
				}

				_Working = true;

				try
				{
					// The backup is taken before the save, so Restore in LoadDefaultFile can
					// return to the file as it was before the last save.
					_BackUpHelper.BackUp();
					SaveDefaultExecute(null);
				}
				finally
				{
					_Working = false;
				}
			}
		}

		/// <summary>
		/// These handlers are empty, so collection, item and model changes trigger nothing here;
		/// data is written only when SaveToFile is called.
		/// </summary>
		protected override void OnCollectionChanged(
			object sender,
			System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
		{ }
		protected override void OnCollectionItemPropertyChanged(
			object sender,
			System.ComponentModel.PropertyChangedEventArgs e)
		{ }
		protected override void OnModelPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
		{ }

		private void Initialize()
		{
			// These are set before the backup helper is created from DefaultFilePath.
			DefaultExtension = "1900V1.LeakTest";
			DefaultSelectedExportFormat = "1900V1.LeakTest";
			DefaultFolder = Paths.Current.Diagnostics;

			_BackUpHelper = new BackUpFileHelper(DefaultFilePath);
			Model = new LeakTestModel();
		}
		private void InitializeDesignTimeValues()
		{
			Model = new LeakTestModel();

			var leakTestItem =  new LeakTestItem();
			leakTestItem.SetDefaultValues();
			Collection.Add(leakTestItem);
		}
		public override bool LoadDefaultFile()
		{
			var result = base.LoadDefaultFile();

			// On a failed load the backup is restored and loaded if present; the result stays false even
			// after a good restore, but the load counts as done and saving is allowed. If the restored
			// file does not load either, saving stays refused.
			if (!result)
			{
				if (! _BackUpHelper.DoesBackUpExist)
				{
					return false;
				}

				if (!_BackUpHelper.Restore() || !base.LoadDefaultFile())
				{
					return false;
				}
			}

			_IsInitialLoadDone = true;
			return result;
		}
		protected override void SetModelDefaultValues()
		{
			// An existing model is kept; only a null model is replaced.
			if (Model == null)
			{
				Model = new LeakTestModel();
			}
		}
	}
}
