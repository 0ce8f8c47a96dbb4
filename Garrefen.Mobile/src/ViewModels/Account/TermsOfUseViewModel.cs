/*
 * Backs the terms of use page. It lazily reads the terms HTML from an embedded resource, wraps it
 * in an HtmlWebViewSource for a web view, and provides an accept command that pops the page.
 * Setting Html drops the cached source, so HtmlSource is rebuilt from the new text on its next
 * read.
 */
using Garrefen.Mobile.Helpers;
using Garrefen.Mobile.Views;
using System;
using System.Windows.Input;
using Xamarin.Forms;

namespace Garrefen.Mobile.ViewModels.Account
{
    public class TermsOfUseViewModel : BaseViewModel
    {
        private string _html;

        public string Html
        {
            get
            {
                // The resource is loaded only on the first read. The cached string is returned
                // afterwards until Html is assigned.
                if (_html == null)
                {
                    _html = ResourcesHelper.LoadResource("Garrefen.Mobile.Resources.TermsOfUse.html");
                }
                return _html;
            }
            set
            {
                // HtmlSource is cached separately, so it is dropped here and rebuilt from the new
                // Html on its next read.
                SetProperty(ref _html, value);
                _htmlSource = null;
                OnPropertyChanged("HtmlSource");
            }
        }

        private HtmlWebViewSource _htmlSource;
        public HtmlWebViewSource HtmlSource
        {
            get
            {
                if (_htmlSource == null)
                {
                    // BaseUrl gives relative references inside the HTML a base to resolve against.
                    _htmlSource = new HtmlWebViewSource()
                    {
                        Html = this.Html,
                        BaseUrl = "ms-appx-web:///"
                    };
                }
                return _htmlSource;
            }
            set => SetProperty(ref _htmlSource, value);
        }



        public ICommand AcceptCommand { get; }
        
        protected override void OnIsBusyChanged()
        {
            (AcceptCommand as Command)?.ChangeCanExecute();
        }

        #region Methods   

        public TermsOfUseViewModel()
        {
            Title = "Условия использования";
            AcceptCommand = new Command(
                execute: async () => await ExecuteAcceptCommandAsync(),
                canExecute: () => CanExecuteAcceptCommand());
        }

        private bool CanExecuteAcceptCommand()
            => !IsBusy;

        private async System.Threading.Tasks.Task ExecuteAcceptCommandAsync()
        {
            try
            {
                // Setting busy disables AcceptCommand through OnIsBusyChanged, so repeated taps
                // can't pop twice while the first pop is pending. The finally block clears it
                // again.
                IsBusy = true;
                await Application.Current.MainPage.Navigation.PopAsync();
            }
            catch (Exception ex)
            {
            }
            finally
            {
                IsBusy = false;
            }
        }

        #endregion
    }
}
