using System.IO;
using System.Linq;
using BelbeVo.Class;
using Platform;
using Xamarin.Forms;
using Xunit;

using static BelbeVo.Tests.Start;

namespace BelbeVo.Tests
{
    public class AccountTests
    {
        // Members of the stand-in server's data; the base64 of each password holds a '+'.
        const string Mail = "camille.martin@belbevo.example", Password = "Belbe>vo?", PassBase64 = "QmVsYmU+dm8/";
        /// <summary>
        /// The second member signs in on reservation; Password2 is also the wrong password for Mail
        /// in the refused-sign-in theory. Its saved form is checked against DataHelper.Base64Encode
        /// rather than a literal.
        /// </summary>
        const string Mail2 = "lucas.bernard@belbevo.example", Password2 = "Zumba>>9";

        /// <summary>
        /// Every read of a page goes through Phone.Invoke, as here.
        /// </summary>
        static bool Showing(Page page, string name) => Phone.Invoke(() => page.FindByName<VisualElement>(name).IsVisible);

        /// <summary>The web view's address after a sign-in on compte or reservation.</summary>
        static string CompteAutologin(string mail, string password) =>
            "https://www.belbevo.com/fr/flux/autologin/index.html?email=" + System.Uri.EscapeDataString(mail) + "&password=" + System.Uri.EscapeDataString(password)
            + "&lien=https://www.belbevo.com/fr/account/appli/index.html?layout=false";

        /// <summary>
        /// Same shape as CompteAutologin but on the other host, with lien pointing at the bookings.
        /// EscapeDataString turns "Zumba&gt;&gt;9" into "Zumba%3E%3E9" and the '@' of the mail into
        /// %40; the lien itself is left unescaped.
        /// </summary>
        static string ReservationAutologin(string mail, string password) =>
            "https://www.sport-club.example/fr/flux/autologin/index.html?email=" + System.Uri.EscapeDataString(mail) + "&password=" + System.Uri.EscapeDataString(password)
            + "&lien=https://www.sport-club.example/fr/account/reservations/index.html?layout=false";

        /// <summary>
        /// Gives null while the source is not a UrlWebViewSource, so the waits that compare it with
        /// an expected address keep polling until a URL is set.
        /// </summary>
        static string Url(Page page, string webView) => Phone.Invoke(() => (page.FindByName<WebView>(webView).Source as UrlWebViewSource)?.Url);

        /// <summary>compte, opened by the home page's account icon, once it shows the form or the account.</summary>
        static compte OpenCompte(MainPage main)
        {
            Phone.Tap(Shown(main).FindByName<Image>("BTCpt"));
            Assert.True(Phone.WaitFor(() => Shown(main) is compte));
            var page = (compte)Shown(main);
            // The != is true only when exactly one of the form and the account grids shows, so the
            // caller acts only once the page has settled on one of them.
            Assert.True(Phone.WaitFor(() => Showing(page, "GRD_ID") != Showing(page, "GRD_Cpt")));
            return page;
        }

        /// <summary>reservation, opened by its menu entry, once it shows the form or the bookings.</summary>
        static reservation OpenReservation(MainPage main)
        {
            // Open comes from Start through the static using and taps the side-menu row with this
            // title.
            Open(main, "Réservation");
            Assert.True(Phone.WaitFor(() => Shown(main) is reservation));
            var page = (reservation)Shown(main);
            Assert.True(Phone.WaitFor(() => Showing(page, "GRD_ID") != Showing(page, "GRD_Cpt")));
            return page;
        }

        /// <summary>
        /// Nothing waits here; each caller waits for the saved config, the URL or the dialog that
        /// should follow.
        /// </summary>
        static void SignIn(Page page, string mail, string password)
        {
            Phone.Type(page.FindByName<Entry>("ENT_mail"), mail);
            Phone.Type(page.FindByName<Entry>("ENT_pass"), password);
            Phone.Tap(page.FindByName<Button>("BTN_save"));
        }

        static void SignOut(Page page)
        {
            Phone.Tap(page.FindByName<Label>("BTN_Deconnect"));
            // The ?. keeps the wait polling while no config can be read, and both fields must have
            // gone back to "".
            Assert.True(Phone.WaitFor(() => SavedConfig()?.Mail == "" && SavedConfig()?.Pass == ""));
            Assert.True(Phone.WaitFor(() => Showing(page, "GRD_ID") && !Showing(page, "GRD_Cpt") && !Showing(page, "GRD_Deconnect")));
        }

        [Fact]
        public void Compte_signs_in_shows_orders_and_details_and_signs_out()
        {
            // The default config holds no credentials, so the page opens on the form.
            var main = Start.App(folder => Start.Config(folder));
            var page = OpenCompte(main);
            Phone.Tap(page.FindByName<Button>("BTN_forget"));
            // Single also proves that the forgotten-password button opened no other address.
            Assert.Equal("https://www.belbevo.com/fr/identifiez-vous/mot-de-passe-oublie/", Phone.OpenedUris.Single().OriginalString);

            // The mail is padded with spaces; the saved Mail and the autologin address below
            // expect it trimmed.
            SignIn(page, " " + Mail + " ", Password);

            Assert.True(Phone.WaitFor(() => SavedConfig()?.Mail == Mail));
            Assert.Equal(PassBase64, SavedConfig().Pass);
            Assert.True(Phone.WaitFor(() => Url(page, "wbw_Cpt") == CompteAutologin(Mail, Password)));
            Assert.True(Showing(page, "GRD_Cpt") && Showing(page, "GRD_btn") && !Showing(page, "GRD_ID"));
            // The tab buttons are keyed by their text; ToDictionary throws if two of them share a
            // text.
            var tabs = Phone.Invoke(() => page.FindByName<Grid>("GRD_btn").Children.OfType<Button>().ToDictionary(b => b.Text));
            // Each tab shows its own grid and hides the one that was showing before it.
            Phone.Tap(tabs["Mes commandes"]);
            Assert.True(Phone.WaitFor(() => Showing(page, "GRD_Comm") && !Showing(page, "GRD_Cpt")));
            Assert.Equal("https://www.belbevo.com/fr/mon-compte/mes-commandes/index.html?layout=false", Url(page, "wbw_Comm"));
            Phone.Tap(tabs["Mes informations"]);
            Assert.True(Phone.WaitFor(() => Showing(page, "GRD_Info") && !Showing(page, "GRD_Comm")));
            Assert.Equal("https://www.belbevo.com/fr/mon-compte/mise-a-jour/index.html?layout=false", Url(page, "wbw_Info"));
            Phone.Tap(tabs["Mon compte"]);
            Assert.True(Phone.WaitFor(() => Showing(page, "GRD_Cpt") && !Showing(page, "GRD_Info")));

            SignOut(page);
            Assert.False(Showing(page, "GRD_btn"));
            Assert.Empty(Phone.Dialogs);
            Assert.Empty(Phone.Crashes);
        }

        [Fact]
        public void Reservation_signs_in_to_the_bookings_mails_for_lost_credentials_and_signs_out()
        {
            var main = Start.App(folder => Start.Config(folder));
            var page = OpenReservation(main);
            // The lost-credentials link is the single Label inside the StackLayout that is the
            // first child of the BTN_forgetAll grid.
            Phone.Tap(Phone.Invoke(() => ((StackLayout)page.FindByName<Grid>("BTN_forgetAll").Children[0]).Children.OfType<Label>().Single()));
            Assert.Equal("mailto:identifiants@sport-club.example?subject=Pertes des identifiants", Phone.OpenedUris.Single().OriginalString);

            SignIn(page, Mail2, Password2);

            Assert.True(Phone.WaitFor(() => SavedConfig()?.Mail == Mail2));
            Assert.Equal(DataHelper.Base64Encode(Password2), SavedConfig().Pass);
            Assert.True(Phone.WaitFor(() => Url(page, "wbw_Cpt") == ReservationAutologin(Mail2, Password2)));
            // Reservation shows GRD_Deconnect where compte shows the GRD_btn tabs.
            Assert.True(Showing(page, "GRD_Cpt") && Showing(page, "GRD_Deconnect") && !Showing(page, "GRD_ID"));
            SignOut(page);
            Assert.Empty(Phone.Dialogs);
            Assert.Empty(Phone.Crashes);
        }

        [Fact]
        public void Reopening_the_account_signs_in_from_config()
        {
            // The config already holds Mail and PassBase64, so opening compte should sign in
            // without the form.
            var main = Start.App(folder => Start.Config(folder, Mail, PassBase64));

            var page = OpenCompte(main);

            // Checked without waiting, since OpenCompte has already waited for one grid to show.
            Assert.True(Showing(page, "GRD_Cpt") && !Showing(page, "GRD_ID"));
            // The address must carry Password decoded from the stored PassBase64.
            Assert.True(Phone.WaitFor(() => Url(page, "wbw_Cpt") == CompteAutologin(Mail, Password)));
            Assert.Empty(Phone.Dialogs);
        }

        [Fact]
        public void A_config_that_does_not_read_still_signs_in_on_both_pages()
        {
            // This config.xml is cut short and cannot be read as XML; the test expects both pages
            // to sign in regardless and nothing to crash.
            var main = Start.App(folder => File.WriteAllText(Path.Combine(folder, "config.xml"), "<Config>"));

            Page page = OpenCompte(main);
            SignIn(page, Mail, Password);
            Assert.True(Phone.WaitFor(() => Url(page, "wbw_Cpt") == CompteAutologin(Mail, Password)));
            page = OpenReservation(main);
            SignIn(page, Mail2, Password2);
            Assert.True(Phone.WaitFor(() => Url(page, "wbw_Cpt") == ReservationAutologin(Mail2, Password2)));
            Assert.Empty(Phone.Crashes);
        }

        /// <summary>
        /// Three refusals: an empty mail, a mail with no domain, and Mail paired with Password2,
        /// which is the other member's password.
        /// </summary>
        [Theory]
        [InlineData("", Password, "Veuillez saisir votre email et votre mot de passe")]
        [InlineData("camille.martin", Password, "Email non valide")]
        [InlineData(Mail, Password2, "Erreur d'identification, veuillez vérifier vos identifiants")]
        public void A_refused_sign_in_gives_its_alert_and_keeps_the_form_on_both_pages(string mail, string password, string alert)
        {
            var main = Start.App(folder => Start.Config(folder));

            void Refused(Page page)
            {
                SignIn(page, mail, password);

                Assert.True(Phone.WaitFor(() => Phone.PendingDialog?.Message == alert));
                // Phone.WaitIdle then lets the page finish handling the choice before the grids
                // are checked.
                Phone.PendingDialog.Choose("J'ai compris");
                Phone.WaitIdle();
                Assert.True(Showing(page, "GRD_ID") && !Showing(page, "GRD_Cpt"));
                // The default config's Mail is "", so this shows the refused sign-in saved
                // nothing.
                Assert.Equal("", SavedConfig().Mail);
            }
            Refused(OpenCompte(main));
            Refused(OpenReservation(main));
            // One alert per page, so neither page raised a second dialog for its refusal.
            Assert.Equal(2, Phone.Dialogs.Count);
        }
    }
}
