namespace Norlanex.Modules.Diagnostics.Views
{
	/// <summary>
	/// Interaction logic for Diagnostics1900View.xaml
	/// </summary>
	public partial class Diagnostics1900View
	{
		#region Constructors

		/// <summary>
		/// Only loads the XAML. This code-behind adds no logic of its own.
		/// </summary>
		public Diagnostics1900View()
		{
			InitializeComponent();
		}

		#endregion Constructors
	}
}
