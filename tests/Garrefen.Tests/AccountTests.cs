/*
 * These tests drive the app's account screens on a TestDevice by tapping and typing at labels.
 * Afterwards they check the in-memory Store the server keeps, the signed-in Settings, the page on
 * screen and the Status text of the page's view model. Each test makes its own device inside a
 * using block. Any user a test needs is added to the Store before Start, so the app finds it on
 * the server. Settings.UserId at 0 is read as "nobody signed in", and an id equal to a Store
 * user's id means that user is signed in.
 */
using System.Linq;
using Garrefen.Mobile.Helpers;
using Garrefen.Mobile.ViewModels.Account;
using Garrefen.Mobile.Views;
using Garrefen.Mobile.Views.Account;
using Xamarin.Forms;
using Xunit;

namespace Garrefen.Tests
{
    public class AccountTests
    {
        /// <summary>
        /// It starts from the first screen, opens registration and fills every field. It turns both
        /// switches on so the form is complete apart from the given values. Tests of rejected input
        /// reuse it and then correct one field at a time.
        /// </summary>
        internal static void Register(TestDevice device, string name, string email, string password)
        {
            device.Phone.Tap("Регистрация");
            device.Phone.Type("Имя", name);
            device.Phone.Type("Email", email);
            device.Phone.Type("Пароль", password);
            device.Phone.Toggle(1, true);
            device.Phone.Toggle(2, true);
            device.Phone.Tap("Зарегистрироваться");
        }

        [Fact]
        public void RegisterCreatesUserStoresTimeZoneAndWelcomesOverMainPage()
        {
            using (var device = new TestDevice())
            {
                device.Start();
                Register(device, "Ира", "ira@example.com", "secret1");

                var user = device.Store.FindByEmail("ira@example.com");
                Assert.Equal("Ира", user.User.Name);
                // Matching the server's id shows that registration also signed the user in.
                Assert.Equal(user.User.Id, Settings.UserId);
                Assert.Contains(user.Settings, s => s.Name == "TimeZoneOffset");
                Assert.IsType<WelcomeBannerPage>(device.Phone.CurrentPage);
                // The welcome banner is on screen while MainPage is the root of the navigation
                // stack, so the banner was pushed over the main page. "Начать" pops it and leaves
                // MainPage.
                Assert.IsType<MainPage>(device.Phone.Loop.Invoke(() => device.Phone.App.MainPage.Navigation.NavigationStack.First()));

                device.Phone.Tap("Начать");
                Assert.IsType<MainPage>(device.Phone.CurrentPage);
            }
        }

        [Fact]
        public void RegisterRejectsInvalidInputOrNoAgreementWithoutCallingTheServer()
        {
            using (var device = new TestDevice())
            {
                device.Start();
                Register(device, "Ира", "not-an-email", "secret1");
                Assert.Equal("Пожалуйста введите правильный email адрес", device.ViewModel<RegisterViewModel>().Status);

                device.Phone.Type("Email", "ira@example.com");
                // "abcdef" has six characters yet is still rejected. Only the start of the message
                // is checked, so the remainder of the wording is left open.
                device.Phone.Type("Пароль", "abcdef");
                device.Phone.Tap("Зарегистрироваться");
                Assert.StartsWith("Пароль должен быть минимум 6 символов", device.ViewModel<RegisterViewModel>().Status);

                // A name made of one space counts as no name.
                device.Phone.Type("Имя", " ");
                device.Phone.Type("Пароль", "secret1");
                device.Phone.Tap("Зарегистрироваться");
                Assert.Equal("Пожалуйста задайте ваше имя", device.ViewModel<RegisterViewModel>().Status);

                // Without agreeing to the terms of use, registering does nothing.
                device.Phone.Type("Имя", "Ира");
                device.Phone.Toggle(1, false);
                device.Phone.Tap("Зарегистрироваться");

                // A null here shows no user was stored, so the server never registered anyone, and
                // the form stays open.
                Assert.Null(device.Store.FindByEmail("ira@example.com"));
                Assert.IsType<RegisterPage>(device.Phone.CurrentPage);
            }
        }

        [Fact]
        public void RegisterWithEmailAlreadyRegisteredShowsServersMessage()
        {
            using (var device = new TestDevice())
            {
                device.Store.AddUser("Анна", "anna@example.com", "secret1");
                device.Start();
                Register(device, "Анна", "anna@example.com", "secret2");

                // The Store already holds this email, so the Status carries the server's message
                // after the app's own prefix, and nobody is signed in.
                Assert.Equal("Ошибка регистрации: Пользователь с таким email уже зарегистрирован.", device.ViewModel<RegisterViewModel>().Status);
                Assert.Equal(0, Settings.UserId);
            }
        }

        [Fact]
        public void LoginWithRightPasswordShowsMainPageAndKeepsThePasswordInSecureStorage()
        {
            using (var device = new TestDevice())
            {
                var id = device.Store.AddUser("Анна", "anna@example.com", "secret1").User.Id;
                device.Start();
                device.Phone.Type("Email", "anna@example.com");
                device.Phone.Type("Пароль", "secret1");
                device.Phone.Tap("Войти");

                Assert.IsType<MainPage>(device.Phone.CurrentPage);
                Assert.Equal(id, Settings.UserId);
                Assert.Equal("secret1", Settings.Password);
                // Settings.Password returns the password while Preferences holds no "Password"
                // entry, so it is kept outside Preferences.
                Assert.Null(Xamarin.Essentials.Preferences.Get("Password", null));
            }
        }

        [Fact]
        public void LoginChecksInputThenShowsServersMessageForWrongPassword()
        {
            using (var device = new TestDevice())
            {
                device.Store.AddUser("Анна", "anna@example.com", "secret1");
                device.Start();
                device.Phone.Tap("Войти");
                // The empty fields are checked in order, email first and then password, before any
                // call to the server.
                Assert.Equal("Пожалуйста введите ваш email адрес", device.ViewModel<LoginViewModel>().Status);

                device.Phone.Type("Email", "anna@example.com");
                device.Phone.Tap("Войти");
                Assert.Equal("Пожалуйста задайте ваш пароль", device.ViewModel<LoginViewModel>().Status);

                device.Phone.Type("Пароль", "wrong12");
                device.Phone.Tap("Войти");
                // "wrong12" passes the app's own checks, so this message is the server's.
                Assert.Equal("Ошибка входа: Неверный email или пароль.", device.ViewModel<LoginViewModel>().Status);
                Assert.IsType<LoginPage>(device.Phone.CurrentPage);
                Assert.Equal(0, Settings.UserId);
            }
        }

        [Fact]
        public void SocialSignInSignsUserInThroughTheCallback()
        {
            using (var device = new TestDevice())
            {
                device.Start();
                device.Phone.Tap("Войти через Google");

                Assert.IsType<MainPage>(device.Phone.CurrentPage);
                // Nobody registered this address beforehand, so the sign-in through the callback
                // itself created the user and signed it in with the email as username.
                Assert.Equal(device.Store.FindByEmail("google.user@social.example").User.Id, Settings.UserId);
                Assert.Equal("google.user@social.example", Settings.Username);
            }
        }

        [Fact]
        public void SocialSignInThatNeverReturnsToTheAppShowsCancelMessage()
        {
            using (var device = new TestDevice())
            {
                device.Start();
                device.Phone.Do(page => ((LoginViewModel)page.BindingContext).SocialLoginCommand.Execute("Unknown"));

                Assert.Equal("Вы не вошли, попробуйте снова...", device.ViewModel<LoginViewModel>().Status);
                Assert.Equal(0, Settings.UserId);
            }
        }

        [Fact]
        public void TermsAndPrivacyShowTheirHtmlAndGoBackOnAccept()
        {
            using (var device = new TestDevice())
            {
                device.Start();
                device.Phone.Tap("Регистрация");

                // Each document shows its HTML text on screen, and "Принять" returns to the
                // registration form with the form still there.
                device.Phone.Tap("Условия использования");
                Assert.Contains("Регистрируясь, вы соглашаетесь с этими условиями.", device.Phone.Screen());
                device.Phone.Tap("Принять");
                Assert.IsType<RegisterPage>(device.Phone.CurrentPage);

                device.Phone.Tap("Политика конфиденциальности");
                Assert.Contains("Мы не передаём ваши данные третьим лицам", device.Phone.Screen());
                device.Phone.Tap("Принять");
                Assert.IsType<RegisterPage>(device.Phone.CurrentPage);
            }
        }
    }
}
