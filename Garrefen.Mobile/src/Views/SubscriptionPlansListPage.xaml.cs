/*
 * Lets the user pick a subscription plan, with the work done by the SubscriptionPlansViewModel in
 * the BindingContext. Plans load when the page first appears with an empty list. Picking a row
 * runs the purchase command, and the selection is then cleared. Back is held back while a purchase
 * is in progress.
 */
using Garrefen.Mobile.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Garrefen.Mobile.Controls;
using System;

namespace Garrefen.Mobile.Views
{
    public partial class SubscriptionPlansListPage : BackControlledContentPage
    {
        public SubscriptionPlansListPage()
        {
            InitializeComponent();

            // The flag is checked only here, in the constructor, so the custom back action is
            // attached only if it is true when the page is built.
            if (this.EnableBackButtonOverride == true)
            {
                this.CustomBackButtonAction = async () =>
                {
                    var viewModel = this.BindingContext as SubscriptionPlansViewModel;
                    // If the BindingContext is not this view model, the back press does nothing.
                    if (viewModel != null)
                    {
                        // While a purchase runs, back shows an alert asking the user to wait and
                        // keeps the page. Otherwise HomeCommand runs.
                        if (viewModel.PurchaseInProgress)
                        {
                            await this.DisplayAlert(null, "Пожалуйста, дождитесь завершения покупки.", "Хорошо");
                        }
                        else
                        {
                            viewModel.HomeCommand.Execute(null);
                        }
                    }
                };
            }
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            // Returning early in the XAML previewer keeps the load command from running there.
            if (DesignMode.IsDesignModeEnabled)
            {
                return;
            }

            if (this.BindingContext is SubscriptionPlansViewModel viewModel)
            {
                // Loading only when the list is empty stops a reload each time the page reappears.
                if (viewModel.SubscriptionPlansList.Count == 0)
                {
                    viewModel.LoadSubscriptionPlansCommand.Execute(null);
                }
            }
        }

        void OnItemSelected(object sender, SelectedItemChangedEventArgs args)
        {
            var item = args.SelectedItem as SubscriptionPlanItemViewModel;
            if (item != null)
            {

                // Manually deselect item.
                var listView = sender as ListView;
                if (listView != null)
                {
                    // Setting this to null fires ItemSelected again with a null item, which the
                    // null check above ignores. Clearing it lets the same plan be picked again.
                    listView.SelectedItem = null;
                }

                var viewModel = this.BindingContext as SubscriptionPlansViewModel;
                if (viewModel != null)
                {
                    viewModel.PurchaseCommand.Execute(item);
                }
            }
        }

        void ListView_ItemTapped(object sender, ItemTappedEventArgs e)
        {
            var listView = sender as ListView;
            // Clearing on tap also covers a tap on a row that was already selected, which does not
            // change the selection.
            if (listView != null && listView.SelectedItem != null)
            {
                listView.SelectedItem = null;
            }
        }
    }
}
