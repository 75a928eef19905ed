namespace Norlanex.Modules.Diagnostics.Views
{
	/// <summary>
	/// Interaction logic for DiagnosticsFPView.xaml
	/// </summary>
	public partial class DiagnosticsFPView
	{
		#region Constructors

		/// <summary>
		/// Only loads the XAML. This code-behind adds no logic of its own.
		/// </summary>
		public DiagnosticsFPView()
		{
			InitializeComponent();
		}

		#endregion Constructors
	}
}
