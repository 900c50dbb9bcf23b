/*
 * Builds a two-column grid in code from the shared sensor details view model. It has a header row
 * with the view model's title, then one row per maintenance entry pairing its timestamp with its
 * description, then a closing spacer. The row definitions are created before any child is added,
 * and their count matches the rows the children use.
 */
using EldaDor.ViewModels.Pages;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace EldaDor.Pages
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class SensorDetailsSummaryMaintenanceInfos : ContentView
	{
		public SensorDetailsSummaryMaintenanceInfos()
		{
			InitializeComponent();

			// The grid reflects the entries present when this view is constructed, and nothing
			// here rebuilds it later.
			SensorDetailsViewModel vm = App.SensorDetailsVm;
			MaintenanceInfoGrid.ColumnDefinitions =
				new ColumnDefinitionCollection()
				{
					new ColumnDefinition(){Width = new GridLength(1, GridUnitType.Star)},
					new ColumnDefinition(){Width = new GridLength(1, GridUnitType.Star)}
				};
			MaintenanceInfoGrid.RowDefinitions = new RowDefinitionCollection();
			// There is one row per entry plus the header and the spacer; for 3 entries that gives
			// rows 0 to 4, with the entries in rows 1 to 3 and the spacer in row 4.
			for (int i = 0; i < vm.MaintenanceInfos.Count + 2; i++)
			{
				MaintenanceInfoGrid.RowDefinitions.Add(new RowDefinition() { Height = GridLength.Auto });
			}

			Style headerStackLayoutStyle = (Style)Application.Current.Resources["ResultHeaderStackLayoutStyle"];
			Style headerLabelStyle = (Style)Application.Current.Resources["ResultHeaderLabelStyle"];
			Style keyStackLayoutStyle = (Style)Application.Current.Resources["ResultKeyStackLayoutStyle"];
			Style valueStackLayoutStyle = (Style)Application.Current.Resources["ResultValueStackLayoutStyle"];
			Style keyLabelStyle = (Style)Application.Current.Resources["ResultKeyLabelStyle"];
			Style valueLabelStyle = (Style)Application.Current.Resources["ResultValueLabelStyle"];
			Style spacerBoxViewStyle = (Style)Application.Current.Resources["ResultSpacerBoxViewStyle"];

			StackLayout stackLayout = new StackLayout() { Style = headerStackLayoutStyle };
			stackLayout.Children.Add(new Label() { Style = headerLabelStyle, Text = vm.HeaderMaintenanceInfos });
			// The arguments are left, right, top and bottom, so the header spans both columns in
			// row 0.
			MaintenanceInfoGrid.Children.Add(stackLayout, 0, 2, 0, 1);

			// Entries start below the header, and after the loop row equals the count plus one,
			// which is where the spacer goes.
			int row = 1;
			foreach (var viewModel in vm.MaintenanceInfos)
			{
				stackLayout = new StackLayout() { Style = keyStackLayoutStyle, VerticalOptions = LayoutOptions.FillAndExpand };
				stackLayout.Children.Add(new Label() { Style = keyLabelStyle, Text = viewModel.Timestamp, VerticalOptions = LayoutOptions.Start });
				MaintenanceInfoGrid.Children.Add(stackLayout, 0, row);

				stackLayout = new StackLayout() { Style = valueStackLayoutStyle, VerticalOptions = LayoutOptions.FillAndExpand };
				stackLayout.Children.Add(new Label() { Style = valueLabelStyle, Text = viewModel.Description, VerticalOptions = LayoutOptions.Start });
				MaintenanceInfoGrid.Children.Add(stackLayout, 1, row);

				row++;
			}

			// The spacer spans both columns in the last defined row.
			MaintenanceInfoGrid.Children.Add(new BoxView() { Style = spacerBoxViewStyle }, 0, 2, row, row + 1);
		}
	}
}
