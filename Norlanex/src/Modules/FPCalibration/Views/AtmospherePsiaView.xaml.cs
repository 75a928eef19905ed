/*
 * Code-behind for the atmospheric pressure calibration view; its constructor only loads the
 * XAML-defined component.
 */
namespace Norlanex.Modules.FPCalibration.Views
{
	using System.Windows;
	using System.Windows.Controls;

	using Belrador.MVVM.ViewModels.Base;

	/// <summary>
	/// Interaction logic for AtmospherePsiaView.xaml
	/// </summary>
	public partial class AtmospherePsiaView
	{
		#region Constructors

		public AtmospherePsiaView()
		{
			InitializeComponent();
		}

		#endregion Constructors
	}
}
