/*
 * Drives the app through whole user journeys by handing the Phone fixture the phone's typed
 * commands and asserting on the text it returns: alerts and shares anywhere in the output, and the
 * screen from Phone.Screen. Each test takes a fresh folder from Phone.NewHome for the app's SQLite
 * cache, and passing the same folder to a later Run keeps what the app cached there, such as a
 * login. One Phone is shared by every test in the class, so tests keep the data others rely on
 * unchanged; the route test builds the App directly instead.
 */
using System.IO;
using CrazyPoints_ForClient.Models;
using SQLite;
using Xamarin.Forms;
using Xunit;

namespace CrazyPoints_ForClient.Tests
{
    /// <summary>Each job as a user does it: the app on the phone stand-in against the server stand-in.</summary>
    public class JobTests : IClassFixture<Phone>
    {
        /// <summary>
        /// Logs in as member 9876543210; the newlines split it into three typed lines, so one
        /// argument carries the whole login.
        /// </summary>
        const string LogIn = "type UID_Entry 9876543210\ntype Password_Entry asha123\ntap LogInButton";

        readonly Phone phone;

        public JobTests(Phone phone) => this.phone = phone;

        [Fact]
        public void Start_ShowsLoginScreen_AndACachedLoginGoesStraightHome()
        {
            // The same folder is used for all three runs: the first shows the login page, the
            // second logs in, and the third starts with the login cached and must open on
            // HomePage.
            string home = Phone.NewHome();
            Assert.StartsWith("== MainPage", phone.Run(home));

            phone.Run(home, LogIn);

            string screen = Phone.Screen(phone.Run(home));
            Assert.StartsWith("== HomePage", screen);
            Assert.Contains("UnameLabel: Asha Patil", screen);
        }

        [Fact]
        public void LogIn_ShowsNameReferralCodeQRCodeAndPoints()
        {
            string screen = Phone.Screen(phone.Run(Phone.NewHome(), LogIn));

            Assert.StartsWith("== HomePage", screen);
            Assert.Contains("UnameLabel: Asha Patil", screen);
            Assert.Contains("QRLabel: CP1001", screen);
            Assert.Contains("QR QRCode: CP1001", screen);
            Assert.Contains("- You Have Total 1524 CP -", screen);
        }

        [Fact]
        public void LogIn_WrongPasswordShowsServerStatus_EmptyFieldsShowInvalidCredentials()
        {
            // The first tap has both fields empty and is refused by the app itself; the second
            // sends a wrong password and gets the server's own status text.
            string output = phone.Run(Phone.NewHome(), "tap LogInButton", "type UID_Entry 9876543210", "type Password_Entry wrong", "tap LogInButton");

            // The alert followed directly by MainPage shows that the refused login leaves the user
            // on the login page.
            Assert.Contains("[Alert] Error: Invalid Login Credentials [Ok]\n== MainPage", output);
            Assert.Contains("[Alert] Error: Invalid Login ID or Password [Ok]", output);
            Assert.StartsWith("== MainPage", Phone.Screen(output));
        }

        [Fact]
        public void ForgotPassword_SendsTheIdAndShowsTheStatus_BackReturnsToLogin()
        {
            string output = phone.Run(Phone.NewHome(), "tap ForgotPassword_Button", "type UID_Entry 9876543210", "tap RecoverPassword_Button", "tap Back_Button");

            Assert.Contains("[Alert] Alert: Your password has been sent to your registered mobile number. [Ok]", output);
            Assert.StartsWith("== MainPage", Phone.Screen(output));
        }

        [Fact]
        public void ForgotPassword_OtherLengthIsInvalid_UnknownIdGetsTheServerStatus()
        {
            // Both the empty ID and the nine-digit one are refused locally, hence exactly two
            // alerts; only the ten-digit unknown ID reaches the server and gets its not-registered
            // status.
            string output = phone.Run(Phone.NewHome(), "tap ForgotPassword_Button", "tap RecoverPassword_Button", "type UID_Entry 987654321", "tap RecoverPassword_Button", "type UID_Entry 9000000000", "tap RecoverPassword_Button");

            // Splitting on the alert text gives one more piece than there are occurrences, so
            // Length - 1 counts the alerts.
            Assert.Equal(2, output.Split("[Alert] Error: Invalid Mobile Number. [Ok]").Length - 1);
            Assert.Contains("[Alert] Alert: This mobile number is not registered. [Ok]", output);
        }

        [Fact]
        public void SignUpNotice_IsShownFromTheLoginScreen()
        {
            string screen = Phone.Screen(phone.Run(Phone.NewHome(), "tap SignupLabel"));

            Assert.StartsWith("== SignupPage", screen);
            Assert.Contains("No New Sign up's are Allowed Directly.", screen);
        }

        [Fact]
        public void RefreshPoints_TappingTheCardFetchesShowsAndCachesThePoints()
        {
            string home = Phone.NewHome();
            phone.Run(home, LogIn);
            // Writes an encrypted 7 into the cached points, so the start screen shows the cached
            // value and the tap must replace it with the server's 1524.
            var cache = new SQLiteConnection(Phone.Database(home));
            cache.Execute("UPDATE CLoginClass SET POINTS=?", new DataSecurityClass().Encr("7"));
            cache.Close();

            string output = phone.Run(home, "tap CP_CardImage");

            // The 7 appears in the screen printed at start, while the last screen and a later
            // fresh run both show 1524, proving the tap fetched the points and cached them.
            Assert.Contains("- You Have Total 7 CP -", output);
            Assert.Contains("- You Have Total 1524 CP -", Phone.Screen(output));
            Assert.Contains("- You Have Total 1524 CP -", phone.Run(home));
        }

        [Fact]
        public void Offers_ListsMaharashtraCitiesAndTheFirstCitysOffers_PickingACityListsItsOffers()
        {
            // No city is picked yet, so the list holds the first city's offers only; Fresh Mart
            // belongs to a different city in the list.
            string output = phone.Run(Phone.NewHome(), LogIn, "tap OffersImage");

            string screen = Phone.Screen(output);
            Assert.Contains("[PUNE | MUMBAI | NAGPUR]", screen);
            Assert.Contains("- Spice Garden | Get Flat 10% off on the purchase of Billing Amount: ₹500 and above.", screen);
            Assert.DoesNotContain("Fresh Mart", screen);

            // Index 1 of PUNE, MUMBAI, NAGPUR is MUMBAI, whose offer list replaces the first
            // city's.
            screen = Phone.Screen(phone.Run(Phone.NewHome(), LogIn, "tap OffersImage", "pick CityPicker 1"));
            Assert.Contains("- Fresh Mart | Get Flat 5% off on the purchase of Billing Amount: ₹800 and above.", screen);
            Assert.DoesNotContain("Spice Garden", screen);
        }

        [Fact]
        public void Offers_PullToRefreshReloadsThePickedCity_OrTheFirstWhileNoneIsPicked()
        {
            // A pull with no city picked must reload the first city, so Spice Garden stays listed.
            string screen = Phone.Screen(phone.Run(Phone.NewHome(), LogIn, "tap OffersImage", "pull OffersList"));
            Assert.Contains("Spice Garden", screen);

            // Index 2 is NAGPUR; the pull must reload that city, not fall back to the first.
            screen = Phone.Screen(phone.Run(Phone.NewHome(), LogIn, "tap OffersImage", "pick CityPicker 2", "pull OffersList"));
            Assert.Contains("- Orange Gadgets | Get Flat 8% off", screen);
            Assert.DoesNotContain("Spice Garden", screen);
        }

        [Fact]
        public void ReferAndEarn_SharesTheNameAndReferralCode()
        {
            string output = phone.Run(Phone.NewHome(), LogIn, "tap ReferEarnImage");

            Assert.Contains("[Share] Welcome to Crazy Points.", output);
            Assert.Contains("as your Friend Asha Patil is doing now.", output);
            Assert.Contains("use the referral code CP1001 while", output);
        }

        [Fact]
        public void Transactions_ListsTheMembersTransactionsDecryptedAndFormatted_PullReloads()
        {
            // Each row must show the amounts decrypted and formatted, and only this member's
            // transactions, so Fresh Mart must not appear.
            string screen = Phone.Screen(phone.Run(Phone.NewHome(), LogIn, "tap TransactionsImage", "pull DAILY_TRANSACTION"));

            Assert.StartsWith("== AllTransactions", screen);
            Assert.Contains("- Spice Garden | ₹450 | B.Amt.: ₹500 | Discount: ₹50 | PE (+25)", screen);
            Assert.Contains("- Style Studio | ₹1800 | B.Amt.: ₹2000 | Discount: ₹200 | PE (+90)", screen);
            Assert.DoesNotContain("Fresh Mart", screen);
        }

        [Fact]
        public void ChangePassword_StoresTheNewPasswordAndClosesThePage_TheNewPasswordLogsIn()
        {
            string home = Phone.NewHome();
            // Uses a different member from LogIn, so the password change cannot touch the login
            // that every other test relies on; after logout the old password must be refused.
            string output = phone.Run(home, "type UID_Entry 9123456780", "type Password_Entry ravi2026", "tap LogInButton", "tap SettingsImage",
                "type CurrentPassword_Entry ravi2026", "type NewPass_Entry ravi9", "type ConfPass_Entry ravi9", "tap UpdateLoginPassword_Button", "tap LogoutButton",
                "type UID_Entry 9123456780", "type Password_Entry ravi2026", "tap LogInButton");

            Assert.Contains("[Alert] Message: Login Password Changed Successfully [Ok]\n== HomePage", output);
            Assert.Contains("[Alert] Error: Invalid Login ID or Password [Ok]", output);

            // A new run on the same folder logs in with the new password and must reach the
            // member's home page.
            string screen = Phone.Screen(phone.Run(home, "type UID_Entry 9123456780", "type Password_Entry ravi9", "tap LogInButton"));
            Assert.Contains("UnameLabel: Ravi Deshmukh", screen);
        }

        [Fact]
        public void ChangePassword_EmptyMismatchShortAndWrongCurrentPasswordAreRefused_AFailedRequestIsShown()
        {
            const string Rule = "[Alert] Alert: New Password and Confirm Password Must be Same and Password Length Must Be Greater Than 3 Charactor [Ok]";
            string home = Phone.NewHome();
            // In order: all fields empty, then abcd against abce, then abc twice (length 3, too
            // short), then a wrong current password that reaches the server.
            string output = phone.Run(home, LogIn, "tap SettingsImage", "tap UpdateLoginPassword_Button",
                "type CurrentPassword_Entry asha123", "type NewPass_Entry abcd", "type ConfPass_Entry abce", "tap UpdateLoginPassword_Button",
                "type NewPass_Entry abc", "type ConfPass_Entry abc", "tap UpdateLoginPassword_Button",
                "type CurrentPassword_Entry wrong", "type NewPass_Entry abcd", "type ConfPass_Entry abcd", "tap UpdateLoginPassword_Button");

            Assert.Contains("[Alert] Alert: Please Fill Details and Try again [Ok]", output);
            // The mismatch and the short password each raise the same rule alert, so it appears
            // exactly twice.
            Assert.Equal(2, output.Split(Rule).Length - 1);
            Assert.Contains("[Alert] Message: Current Password is Wrong [Ok]", output);
            // No attempt may succeed, since a changed password for this member would break every
            // later LogIn.
            Assert.DoesNotContain("Successfully", output);

            // The folder still holds the cached login, so the run opens on the home page without
            // LogIn; the failed request must show its alert and stay on the change-password page.
            output = phone.RunOffline(home, "tap SettingsImage", "type CurrentPassword_Entry asha123", "type NewPass_Entry abcd", "type ConfPass_Entry abcd", "tap UpdateLoginPassword_Button");
            Assert.Contains("[Alert] Message: Internet Issue. Fail to Change Password [Ok]\n== ChangeLoginPassword", output);
        }

        [Fact]
        public void Logout_DropsTheCache_ANewStartShowsTheLoginScreen()
        {
            string home = Phone.NewHome();
            // Logging out must return to the login page, and a new start on the same folder must
            // not find a cached login.
            Assert.StartsWith("== MainPage", Phone.Screen(phone.Run(home, LogIn, "tap LogoutButton")));

            Assert.StartsWith("== MainPage", Phone.Screen(phone.Run(home)));
        }

        [Fact]
        public void ShellRoutes_ReachTheLoginAndHomePages()
        {
            // Builds the app without the phone: both arguments are null, and the database path is
            // set to a fresh folder before the App is created.
            global::Xamarin.Forms.Forms.Init(null, null);
            App.DBLocation = Path.Combine(Phone.NewHome(), "CrazyPoints.db3");
            new App();

            // Login and SignIn are both routes to the login page, and Dashboard to the home page.
            Assert.IsType<MainPage>(Routing.GetOrCreateContent("Login"));
            Assert.IsType<MainPage>(Routing.GetOrCreateContent("SignIn"));
            Assert.IsType<OnLogin.HomePage>(Routing.GetOrCreateContent("Dashboard"));
        }
    }
}
