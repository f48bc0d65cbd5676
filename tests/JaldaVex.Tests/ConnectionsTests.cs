/*
 * Tests links between users. Accounts are created and linked through the backend with
 * ServiceClient calls under each account's token; then one of them logs in on a Phone, and the
 * test reads the Profilo list, the search, the popups and the weekly comparison. Account records
 * each user's car in the static cars map so that Drove can later upload a trip for that car. Send
 * fails the test with the server's message whenever a backend call is refused, so a setup error
 * shows at the call that caused it.
 */
using System;
using System.Collections.Generic;
using Android.Content;
using JaldaVex.Models;
using JaldaVex.Services;
using Plugin.Connectivity;
using Xunit;

namespace JaldaVex.Tests
{
    // Jobs 30 to 36: links between users ("collegamenti") on the Profile tab. The other users act
    // through the backend, as from their own phones.
    public class ConnectionsTests
    {
        // Each account's car in use, by user id.
        static readonly Dictionary<long, long> cars = new Dictionary<long, long>();

        // A user signed up and signed in through the backend, with a car in use.
        static TokenClient Account(string lastName = null)
        {
            // Phone.Driver returns the user's token, and through out the id of the car in use.
            // Vehicle 1 is passed for every account here.
            var user = Phone.Driver(1, out var car);
            cars[user.UserId] = car;
            // The user record is changed only when a surname is given. This lets
            // SeveralMatchesAreListedAndTheServerRefusesARepeatedRequest create two users that one
            // surname search finds.
            if (lastName != null)
                Send(user, "UpsertEntity", new ParamsIn { EntityName = "UserClient", EntityJson = new UserClient { Id = user.UserId, LastName = lastName } });
            return user;
        }

        static WSResult Send(TokenClient user, string method, object data)
        {
            // Result blocks until the call ends. The assertion carries MessageForUser, so a
            // refusal says why it failed.
            var result = ServiceClient.SendData(user.Guid, method, data).Result;
            Assert.True(result.Status, result.MessageForUser);
            return result;
        }

        // State 1 asks to see the other's data, 2 also lets the other see mine; accepting is State 2 from the other side.
        static void Link(TokenClient from, TokenClient to, int state) =>
            Send(from, "ConnectionUsersRequest", new ConnectToUserClient { UserIdToConnect = to.UserId, State = state });

        /// <summary>
        /// Accepting is a State 2 change sent from the receiving side, naming the user who asked.
        /// </summary>
        static void Accept(TokenClient user, TokenClient from) =>
            Send(user, "ConnectionUsersChangeStatus", new ConnectToUserClient { UserIdToConnect = from.UserId, State = 2 });

        // A trip in the last complete week, its accelerations all in one band (0 scores 100, 1 scores 75).
        static void Drove(TokenClient user, int band)
        {
            // One acceleration in the chosen band and none in the others, so the week's score is
            // that band's score alone.
            var accs = new double[4];
            accs[band] = 1;
            // A trip of 15 km in 1200 s, starting at 9:00 seven days before today.
            Phone.Upload(user.Guid, cars[user.UserId], DateTime.Today.AddDays(-7).AddHours(9), 15, 1200, accs);
        }

        static Phone OnProfile(Phone phone, TokenClient user)
        {
            // The account already has a car from Driver, so MainPage is expected right after
            // login, before Profilo is opened.
            phone.Do("tap Inizia").LogIn(user.User.Nickname).Sees("=== MainPage").Do("tap Profilo");
            return phone.Sees("=== ProfilePage");
        }

        [Fact]
        public void Job30FindByCodeAndSendALinkRequest()
        {
            var friend = Account();
            var me = Account();
            using (var phone = new Phone())
            {
                // An account with no links shows the invitation to add friends.
                OnProfile(phone, me).Sees("Aggiungi i tuoi amici e collegati con loro!");
                phone.Do("set search " + friend.User.Code, "tap SearchNameBtn").Sees("Vuoi inoltrare la richiesta di collegamento a");
                // switchFriend makes it a two-way request, which the popup confirms with the
                // 'potrà vedere i tuoi dati' text. After closing, the row shows the request
                // pending and that the friend follows.
                phone.Do("tap switchFriend").Sees("potrà vedere i tuoi dati").Do("tap ConfirmBtn").Sees("Richiesta di collegamento inviata!");
                phone.Do("tap DeleteBtn").Sees("[0] * In attesa").Sees("[0] * Ti segue");
            }
        }

        [Fact]
        public void SearchRefusesEmptyShortOwnAndLinkedCodesAndTellsWhenNobodyIsFound()
        {
            var friend = Account();
            var me = Account();
            var tagged = Account();
            // A nickname made of 'ugo#' and the last five digits of the id: id 1234567 gives
            // ugo#34567. The search then takes this tag like a code.
            var tag = "ugo#" + tagged.UserId % 100000;
            Send(tagged, "UpsertEntity", new ParamsIn { EntityName = "UserClient", EntityJson = new UserClient { Id = tagged.UserId, Nickname = tag } });
            // A pending request to friend makes the friend's code count as already asked in the
            // search below.
            Link(me, friend, 1);
            using (var phone = new Phone())
            {
                OnProfile(phone, me).Sees("[lista] 1 righe");
                phone.Do("set search " + tag, "tap SearchNameBtn").Sees("Vuoi inoltrare la richiesta di collegamento a").Do("tap DeleteBtn");
                // An empty search, a three-character one, the user's own code and an already-asked
                // code are each refused by the app with a message of its own, checked with
                // Printed.
                phone.Do("tap SearchNameBtn").Printed("Inserire il codice da ricercare!");
                phone.Do("set search AB1", "tap SearchNameBtn").Printed("La lunghezza della ricerca deve essere di almeno 4 caratteri");
                phone.Do("set search " + me.User.Code, "tap SearchNameBtn").Printed("Non puoi aggiungerti ai tuoi collegamenti!");
                phone.Do("set search " + friend.User.Code, "tap SearchNameBtn").Printed("Hai già inoltrato la richiesta a questo contattato!");
                // A well-formed code that no one has gets the not-found message.
                phone.Do("set search QQQQ0000", "tap SearchNameBtn").Sees("Utente non trovato");
            }
        }

        [Fact]
        public void SeveralMatchesAreListedAndTheServerRefusesARepeatedRequest()
        {
            // Six random hex characters make the surname unique to this test, so the search lists
            // just these two users.
            var surname = "Lista" + Guid.NewGuid().ToString("N").Substring(0, 6);
            var asked = Account(surname);
            var other = Account(surname);
            var me = Account();
            Link(me, asked, 1);
            using (var phone = new Phone())
            {
                OnProfile(phone, me).Do("set search " + surname, "tap SearchNameBtn").Sees("[lista] 2 righe");
                // The app still lets the already-asked user be chosen; it is the server that
                // answers that the request exists.
                phone.Do("tap " + asked.User.Code, "tap ConfirmBtn").Sees("Hai già inoltrato la richiesta a questo utente");
                phone.Do("tap DeleteBtn").Sees("=== ProfilePage");
                // Searching again and choosing the other user sends a new request, so the list
                // then holds both requests.
                phone.Do("set search " + surname, "tap SearchNameBtn", "tap " + other.User.Code, "tap ConfirmBtn").Sees("Richiesta di collegamento inviata!");
                phone.Do("tap DeleteBtn").Sees("[lista] 2 righe");
            }
        }

        [Fact]
        public void Job31ConnectionsShowTheirStatusAndTheListExpands()
        {
            var me = Account();
            var asking = Account();
            var asked = Account();
            var linked = Account();
            var fourth = Account();
            // From me's side: a request received from asking, a two-way request sent to asked, a
            // link accepted with linked, and another request received from fourth.
            Link(asking, me, 1);
            Link(me, asked, 2);
            Link(linked, me, 2);
            Accept(me, linked);
            Link(fourth, me, 1);
            using (var phone = new Phone())
            {
                OnProfile(phone, me).Sees("[lista] 4 righe");
                // Each row has two statuses: the first about the user's side, the second about
                // whether the other follows.
                Assert.Contains("[0] * In attesa\n    [0] * Non ti segue più", phone.Screen);
                Assert.Contains("[1] * In attesa\n    [1] * Ti segue", phone.Screen);
                Assert.Contains("[2] * Segui\n    [2] * Ti segue", phone.Screen);
                // Each tap of the expander flips the arrow image, so the second tap brings back
                // the collapsed arrow.
                phone.Do("tap ExpandListlayout").Sees("up_arrow_white.png").Do("tap ExpandListlayout").Sees("down_arrow_white.png");
            }
        }

        [Fact]
        public void ConnectionsTellWhenOfflineOrWhenTheServerFails()
        {
            var me = Account();
            using (var phone = new Phone())
            {
                // Leaving Profilo first makes the next tap load the connections again, this time
                // while offline.
                OnProfile(phone, me).Do("tap Home");
                CrossConnectivity.Current.IsConnected = false;
                try
                {
                    phone.Do("tap Profilo").Sees("Connessione Internet assente!");
                }
                finally
                {
                    CrossConnectivity.Current.IsConnected = true;
                }
                // Ending the session on the server makes the next reload show the expired-session
                // message.
                Assert.True(ServiceClient.SendData(Session.AUTH_TOKEN, "LogoutUser").Result.Status);
                phone.Do("tap Home", "tap Profilo").Sees("Sessione scaduta, effettua di nuovo l'accesso");
            }
        }

        [Fact]
        public void Job32AcceptALinkRequest()
        {
            var friend = Account();
            var me = Account();
            Link(friend, me, 1);
            using (var phone = new Phone())
            {
                // Tapping a request received opens the question of whether to let the requester
                // see the user's data.
                OnProfile(phone, me).Do("tap myConnectionList 0").Sees("Vuoi permettere a Anna Bianchi di vedere i tuoi dati?");
                // After accepting, the row shows that the user follows, while the other side reads
                // as not following.
                phone.Do("tap ConfirmBtn").Sees("Collegamento riuscito!").Do("tap DeleteBtn").Sees("[0] * Segui\n    [0] * Non ti segue più");
            }
        }

        [Fact]
        public void AcceptingARequestAlreadyAnsweredShowsTheServerMessage()
        {
            var friend = Account();
            var me = Account();
            Link(friend, me, 1);
            using (var phone = new Phone())
            {
                OnProfile(phone, me).Sees("[lista] 1 righe");
                // The request is accepted through the backend after the list has loaded, so the
                // phone's row is out of date and the server's message is shown.
                Accept(me, friend);
                phone.Do("tap myConnectionList 0", "tap ConfirmBtn").Sees("Nessuna richiesta di collegamento in attesa");
            }
        }

        [Fact]
        public void Job33EndALinkAfterSayingNoOnce()
        {
            var friend = Account();
            var me = Account();
            Link(friend, me, 1);
            Accept(me, friend);
            using (var phone = new Phone())
            {
                // Ending a link takes two confirmations; DeleteBtn on the second one keeps the
                // link.
                OnProfile(phone, me).Do("tap myConnectionList 0").Sees("Vuoi interrompere il collegamento con Anna Bianchi?");
                phone.Do("tap ConfirmBtn").Sees("Sei sicuro di voler interrompere il collegamento con Anna Bianchi?");
                phone.Do("tap DeleteBtn").Sees("[0] * Segui");
                // InterruptBtn ends the link, and the list goes back to the empty invitation.
                phone.Do("tap myConnectionList 0", "tap ConfirmBtn", "tap InterruptBtn").Sees("Collegamento Interrotto");
                phone.Do("tap DeleteBtn").Sees("Aggiungi i tuoi amici e collegati con loro!");
            }
        }

        [Fact]
        public void Job34CompareMyWeekWithAFriend()
        {
            var friend = Account();
            var me = Account();
            // friend drives in band 0 (score 100) and me in band 1 (score 75). friend's State 2
            // request lets me see friend's statistics without accepting it.
            Drove(friend, 0);
            Drove(me, 1);
            Link(friend, me, 2);
            using (var phone = new Phone())
            {
                OnProfile(phone, me).Sees("ScoreLbl: 75").Do("tap myConnectionList 0").Sees("OtherScore: 100");
                phone.Sees("MyScore: 75").Sees("OtherUser: Anna");
            }
        }

        [Fact]
        public void FriendStatisticsNeedTheirConsentAndMineNeedMyTrips()
        {
            var sharing = Account();
            var notSharing = Account();
            var me = Account();
            Drove(sharing, 0);
            Link(sharing, me, 2);
            Link(notSharing, me, 1);
            using (var phone = new Phone())
            {
                // The sharing friend's score is shown, while mine is missing because me uploaded
                // no trip.
                OnProfile(phone, me).Do("tap myConnectionList 0").Sees("OtherScore: 100").Sees("MyScore: Non hai statistiche");
                // notSharing asked with State 1 only, so its statistics are not available.
                phone.Do("tap BackBtn", "tap myConnectionList 1").Sees("Le statistiche di Anna non sono disponibili");
            }
        }

        [Fact]
        public void Job35CopyMyCode()
        {
            var me = Account();
            using (var phone = new Phone())
            {
                OnProfile(phone, me).Do("tap codeLabel").Printed("[toast] Codice copiato");
                // The clipboard is read back through the platform service to check that it holds
                // the user code.
                var clipboard = (ClipboardManager)Android.App.Application.Context.GetSystemService(Context.ClipboardService);
                Assert.Equal(me.User.Code, clipboard.PrimaryClip.Text);
            }
        }

        [Fact]
        public void Job36ShareMyCode()
        {
            var me = Account();
            using (var phone = new Phone())
            {
                OnProfile(phone, me).Do("tap InfoImage").Sees("Collegati con chi vuoi");
                // The share text ends with the user code.
                phone.Do("tap ShareBtn").Printed("[condivisione] Collegati con me su JaldaVex! Il mio codice utente è " + me.User.Code);
                phone.Do("tap Chiudi").Sees("=== ProfilePage");
            }
        }
    }
}
