namespace Norlanex.Modules.FPCalibration.Views
{
	using Belrador.MVVM.ViewModels.Base;

	/// <summary>
	/// Interaction logic for FPCalibrationView.xaml
	/// </summary>
	public partial class FPCalibrationView
	{
		#region Constructors

		/// <summary>
		/// Only loads the XAML. This code-behind adds no logic of its own.
		/// </summary>
		public FPCalibrationView()
		{
			InitializeComponent();
		}

		#endregion Constructors
	}
}
