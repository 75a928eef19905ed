/*
 * Wraps the FlowProfessor calibration model for file load and save, and passes through its
 * atmospheric pressure and the two per-instrument calibration items. Setting Model detaches change
 * handlers from the old model and attaches them to the new one. As a result, any property change
 * on the model or on either item marks the document as unsaved and clears the saved-at text. At
 * design time a defaulted model is built. At run time, Initialize sets the file extension, export
 * format and folder before creating the model.
 */
namespace Norlanex.Modules.FPCalibration.ViewModels
{
	using System;

	using Belrador.MVVM.ViewModels;
	using Belrador.MVVM.ViewModels.Base;
	using Norlanex.Modules.FPCalibration.Models;

	using Prism.Events;

	using CollectionModel = Norlanex.Modules.FPCalibration.Models.FPCalibration;
	using Infrastructure.Directories;

	/// <summary>
	/// Logic for calibrating the 1900's FlowProfessors
	/// </summary>
	public class FPCalibrationViewModel : IOViewModelBase<CollectionModel>, IFileViewModel<CollectionModel>, IFPCalibration
	{
		private CollectionModel _Model;
		
		#region Constructors

		public FPCalibrationViewModel()
		{
			if (IsDesignTime)
			{
				Model = new CollectionModel();
				Model.SetDefaultValues();
			}
			else
			{
				Initialize();
			}
		}

		#endregion Constructors

		#region Properties

		public double AtmospherePsia
		{
			get { return Model.AtmospherePsia; }
			set { Model.AtmospherePsia = value; }
		}

		public FPCalibrationItem FP1Calibration
		{
			get { return Model.FP1Calibration; }
			set { Model.FP1Calibration = value; }
		}

		public FPCalibrationItem FP2Calibration
		{
			get { return Model.FP2Calibration; }
			set { Model.FP2Calibration = value; }
		}

		/// <summary>
		/// The explicit interface members give IFPCalibration consumers read-only access to the
		/// items.
		/// </summary>
		IFPCalibrationItem IFPCalibration.FP1Calibration
		{
			get { return Model.FP1Calibration; }
		}

		IFPCalibrationItem IFPCalibration.FP2Calibration
		{
			get { return Model.FP2Calibration; }
		}

		protected override CollectionModel Model
		{
			get { return _Model; }
			set
			{
				// Must run before the field changes, because it reaches FP1Calibration and
				// FP2Calibration through the current Model.
				UnsubscribeFromEvents();

				_Model = value;

				SubscribeToEvents();
			}
		}

		#endregion Properties

		protected override void SetModelDefaultValues()
		{
			SetDefaultValues();
		}

		public CollectionModel ShallowCloneOfUnderLyingModel()
		{
			return Model.ShallowClone();
		}

		#region Methods

		private void Initialize()
		{
			DefaultExtension = "1900V1.FPCalibration";
			DefaultSelectedExportFormat = "1900V1.FPCalibration";
			DefaultFolder = Paths.Current.Calibration;

			Model = new CollectionModel();
		}

		private void Model_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
		{
			// Fires for changes on the model and on either nested item, because all three are
			// hooked to this handler.
			RequireSave = true;
			FileSavedAt = String.Empty;
		}

		private void SetDefaultValues()
		{


			Model.SetDefaultValues();
		}

		private void SubscribeToEvents()
		{
			if (Model != null)
			{
				Model.PropertyChanged += Model_PropertyChanged;
			}
			// FP1Calibration reads through Model, so Model is checked first to avoid a null
			// dereference.
			if (Model != null && FP1Calibration != null)
			{
				FP1Calibration.PropertyChanged += Model_PropertyChanged;
			}
			if (Model != null && FP2Calibration != null)
			{
				FP2Calibration.PropertyChanged += Model_PropertyChanged;
			}
		}

		private void UnsubscribeFromEvents()
		{
			if (Model != null)
			{
				Model.PropertyChanged -= Model_PropertyChanged;
			}
			if (Model != null && FP1Calibration != null)
			{
				FP1Calibration.PropertyChanged -= Model_PropertyChanged;
			}
			if (Model != null && FP2Calibration != null)
			{
				FP2Calibration.PropertyChanged -= Model_PropertyChanged;
			}
		}

		#endregion Methods

		#region Dispose Managed/Unmanaged Resources

		private bool _Disposed;

		protected override void Dispose(bool disposing)
		{
			if (!_Disposed)
			{
				if (disposing)
				{
					UnsubscribeFromEvents();
				}

				// Assigning null goes through the setter, so handlers are unhooked even when
				// disposing is false; if they are already unhooked, the extra removal leaves
				// nothing attached.
				Model = null;

				_Disposed = true;
			}

			base.Dispose(disposing);
		}

		#endregion Dispose Managed/Unmanaged Resources
	}
}
