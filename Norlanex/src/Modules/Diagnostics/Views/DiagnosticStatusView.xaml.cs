namespace Norlanex.Modules.Diagnostics.Views
{
	/// <summary>
	/// Interaction logic for DiagnosticStatusView.xaml
	/// </summary>
	public partial class DiagnosticStatusView
	{
		#region Constructors

		/// <summary>
		/// Only loads the XAML. This code-behind adds no logic of its own.
		/// </summary>
		public DiagnosticStatusView()
		{
			InitializeComponent();
		}

		#endregion Constructors
	}
}
