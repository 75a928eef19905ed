/*
 * Code-behind for a FlowProfessor calibration view; it loads its XAML and adds a Title dependency
 * property so each instance can show its own heading.
 */
namespace Norlanex.Modules.FPCalibration.Views
{
	using System.Windows;
	using System.Windows.Controls;

	using Belrador.MVVM.ViewModels.Base;
	using Norlanex.Infrastructure.Enums;
	using Norlanex.Modules.FPCalibration.ViewModels;

	/// <summary>
	/// Interaction logic for FPPsiaCalibrationView.xaml
	/// </summary>
	public partial class FPPsiaCalibrationView
	{
		#region Properties

		/// <summary>
		/// Defaults to "FlowProfessor" when no Title is set; bindings go to this property directly,
		/// not through the CLR wrapper below.
		/// </summary>
		public static readonly DependencyProperty TitleProperty = DependencyProperty.Register("Title", typeof(string), typeof(FPPsiaCalibrationView), new PropertyMetadata("FlowProfessor"));

		#endregion Properties

		#region Properties

		public string Title
		{
			get { return (string)GetValue(TitleProperty); }
			set { SetValue(TitleProperty, value); }
		}

		#endregion Properties

		#region Constructors

		public FPPsiaCalibrationView()
		{
			InitializeComponent();
		}

		#endregion Constructors
	}
}
