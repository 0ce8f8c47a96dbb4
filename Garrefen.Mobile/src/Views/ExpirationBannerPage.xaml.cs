/*
 * Lists subscription plans from the bound view model, loading them when the page first appears,
 * and turns a selected plan into a purchase request. Selection is cleared after each pick or tap
 * so the list does not keep a highlighted row.
 */
using Garrefen.Mobile.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Garrefen.Mobile.Views
{
    public partial class ExpirationBannerPage : ContentPage
    {
        public ExpirationBannerPage()
        {
            InitializeComponent();
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            if (DesignMode.IsDesignModeEnabled)
            {
                return;
            }

            // Plans load only while the list is empty, so coming back to the page does not reload
            // a list that is already filled.
            if (BindingContext is SubscriptionPlansViewModel viewModel && viewModel.SubscriptionPlansList.Count == 0)
            {
                viewModel.LoadSubscriptionPlansCommand.Execute(null);
            }
        }

        /// <summary>
        /// Clearing the selection lets the same plan be selected again; the picked plan is then
        /// purchased.
        /// </summary>
        private void OnItemSelected(object sender, SelectedItemChangedEventArgs args)
        {
            if (args.SelectedItem is SubscriptionPlanItemViewModel)
            {
                if (sender is ListView listView)
                {
                    listView.SelectedItem = null;
                }

                if (BindingContext is SubscriptionPlansViewModel viewModel)
                {
                    viewModel.PurchaseCommand.Execute(args.SelectedItem);
                }
            }
        }

        /// <summary>
        /// Clears any selection left by rows that are not plan items, which OnItemSelected ignores
        /// without clearing.
        /// </summary>
        private void ListView_ItemTapped(object sender, ItemTappedEventArgs e)
        {
            if (sender is ListView listView)
            {
                if (listView.SelectedItem != null)
                {
                    listView.SelectedItem = null;
                }
            }
        }
    }
}
