/*
 * Lets a view bind to per-device comport numbers and override-enabled flags held in an
 * OverrideModel, with every property reading and writing straight through to the model. At design
 * time the factory's sample model is written directly into the backing field. At run time
 * Initialize sets the file defaults and assigns an empty model through the Model setter, which
 * attaches the change subscription. Each model PropertyChanged event is re-raised under the same
 * name and marks the view model as needing a save.
 */
namespace Norlanex.Modules.Override.ViewModels
{
    using System.ComponentModel;
    using Belrador.MVVM.ViewModels;
    using Belrador.MVVM.ViewModels.Base;
    using Norlanex.Infrastructure.Directories;
    using Norlanex.Infrastructure.Interfaces;
    using Norlanex.Modules.Override.Models;

    /// <summary>
    /// Override View Model that handles the Override Display. Design - Run - Time
    /// </summary>
    public class OverrideViewModel : IOViewModelBase<OverrideModel>, IFileViewModel<OverrideModel>, IOverrideModel, IComports
    {
        /// <summary>
        /// Backing field. The design-time branch of the constructor writes it directly, so no
        /// change handler is attached there; every other assignment goes through the Model setter.
        /// </summary>
        private OverrideModel _Model;

        #region Public Constructors

        /// <summary>
        /// Constructor for the Override View Model Object.
        /// </summary>
        public OverrideViewModel()
        {
            if (IsDesignTime)
            {
                _Model = OverrideModelFactory.CreateDesignTimeModel();
            }
            else
            {
                Initialize();
            }
        }
        #endregion Public Constructors



        /// <summary>
        /// The pass-through properties raise nothing themselves. A bound view hears about a change
        /// only when the model raises PropertyChanged and Model_PropertyChanged forwards it.
        /// </summary>
        public byte FP1Comport
        {
            get { return Model.FP1Comport; }
            set { Model.FP1Comport = value; }
        }
        public byte FP2Comport
        {
            get { return Model.FP2Comport; }
            set { Model.FP2Comport = value; }
        }
                
        public byte IMS1Comport
        {
            get { return Model.IMS1Comport; }
            set { Model.IMS1Comport = value; }
        }

        public byte IMS2Comport
        {
            get { return Model.IMS2Comport; }
            set { Model.IMS2Comport = value; }
        }
                

        public bool IsFPOverrideEnabled
        {
            get { return Model.IsFPOverrideEnabled; }
            set { Model.IsFPOverrideEnabled = value; }
         }
        public bool IsIMSOverrideEnabled
        {
            get { return Model.IsIMSOverrideEnabled; }
            set { Model.IsIMSOverrideEnabled = value; }
         }
        public bool IsUnicardOverrideEnabled
        {
            get { return Model.IsUnicardOverrideEnabled; }
            set { Model.IsUnicardOverrideEnabled = value; }
         }
        public bool IsZenoLoggerOverrideEnabled
        {
            get { return Model.IsZenoLoggerOverrideEnabled; }
            set { Model.IsZenoLoggerOverrideEnabled = value; }
        }


        public byte UnicardComport
        {
            get { return Model.UnicardComport; }
            set { Model.UnicardComport = value; }
        }

        public byte ZenoLoggerComport
        {
            get { return Model.ZenoLoggerComport; }
            set { Model.ZenoLoggerComport = value; }
        }

        protected override OverrideModel Model
        {
            get { return _Model; }
            set
            {
                // Unsubscribing from the old model before the swap stops a replaced model from
                // still forwarding changes and setting RequireSave; null is accepted on either
                // side.
                if (_Model != null)
                    _Model.PropertyChanged -= Model_PropertyChanged;
                _Model = value;
                if (_Model != null)
                    _Model.PropertyChanged += Model_PropertyChanged;
            }
        }

        

        #region Public Methods

        /// <summary>
        /// Retrieves a shallow clone of the Model's Override object.
        /// </summary>
        /// <returns></returns>
        public OverrideModel ShallowCloneOfUnderLyingModel()
        {
            return Model.ShallowClone();
        }

        #endregion Public Methods

        #region Model

        protected override void SetModelDefaultValues()
        {
            // The null-conditional call makes this a no-op when no model has been assigned yet.
            Model?.SetDefaultValues();
        }

        #endregion Model

        #region Initialization

        private void Initialize()
        {
            DefaultExtension = "1900V1.Override";
            DefaultSelectedExportFormat = "1900V1.Override";
            DefaultFolder = Paths.Current.Configuration;
            // Assigned through the property rather than the field so that the PropertyChanged
            // subscription is attached to the new model.
            Model = OverrideModelFactory.CreateEmptyModel();
        }

        private void Model_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Re-raising under the model's property name reaches bindings because the pass-through
            // properties here use the same names as the model's.
            RaisePropertyChanged(e.PropertyName);
            // Any model change, including one made by writing through these properties, flags
            // unsaved changes.
            RequireSave = true;
        }
        #endregion Initialization
    }
}
