namespace Norlanex.Modules.Diagnostics.Views
{
	/// <summary>
	/// Interaction logic for DiagnosticsRotaryValveView.xaml
	/// </summary>
	public partial class DiagnosticsRotaryValveView
	{
		#region Constructors

		/// <summary>
		/// Only loads the XAML. This code-behind adds no logic of its own.
		/// </summary>
		public DiagnosticsRotaryValveView()
		{
			InitializeComponent();
		}

		#endregion Constructors
	}
}
