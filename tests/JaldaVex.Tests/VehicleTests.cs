/*
 * Walks the Auto tab's vehicle flows, each test on a new account: adding a car through the brand,
 * model and version pickers, confirming it, switching the car in use, browsing, deleting, photos
 * and lifetime totals. OnAutoTab, ChooseAlfa and WithAlfa build on each other, so a test starts
 * from one car, from a second car at its confirmation popup, or from two cars with the arrows
 * shown. Session state is read on the app's thread through AndroidHost.Run. Some tests change the
 * backend directly with the session token, so that the app runs into a refusal from the server.
 */
using System;
using System.IO;
using System.Linq;
using Android.App;
using JaldaVex.Models;
using JaldaVex.Services;
using Plugin.Connectivity;
using Plugin.Media;
using Xunit;

namespace JaldaVex.Tests
{
    // Jobs 10-18: the vehicles on the Auto tab (DatiAuto) and their popups.
    public class VehicleTests
    {
        // A new user, logged in, with the first car (Fiat Panda), on the Auto tab.
        static Phone OnAutoTab()
        {
            // Clears any photo an earlier test left for the camera and gallery to return.
            CrossMedia.PhotoFile = null;
            var nick = Phone.NewAccount();
            return new Phone().Do("tap Inizia").LogIn(nick).AddFirstCar().OpenAuto().Sees("VehicleBrandLbl: Fiat");
        }

        // AddCar from the Auto tab: Alfa Romeo Giulietta 1.6, up to the confirmation.
        static Phone ChooseAlfa(Phone phone)
        {
            // The second brand sits at picker index 1; each Sees waits until the next picker has
            // been filled from the backend.
            phone.Do("tap addBtn").Sees("1:Alfa Romeo").Do("set brandPicker 1").Sees("0:Giulietta");
            return phone.Do("set modelPicker 0").Sees("0:1.6").Do("set versionPicker 0").Sees("Aggiungi Veicolo\n").Do("tap addBtn").Sees("=== ConfirmAddCarPopup");
        }

        static Phone WithAlfa()
        {
            return ChooseAlfa(OnAutoTab()).Do("tap Conferma").Sees("Complimenti").Do("tap chiudi").Sees("ArrowRight");
        }

        internal static string Photo(int bytes)
        {
            var file = Path.Combine(Path.GetTempPath(), "jaldavex-" + Guid.NewGuid().ToString("N") + ".jpg");
            // Zero bytes gives an empty file, which the popup reports as no image received; 300
            // bytes gives a file that uploads.
            File.WriteAllBytes(file, Enumerable.Repeat((byte)0xd8, bytes).ToArray());
            return file;
        }

        [Fact]
        public void FirstCarNeedsAllThreeChoices()
        {
            using (var phone = new Phone())
            {
                phone.Do("tap Inizia").LogIn(Phone.NewAccount()).Sees("=== ChargeCar").Do("tap btAddCar").Sees("0:Fiat");
                phone.Do("set brandPicker 0").Sees("0:Panda").Do("set modelPicker 0").Sees("0:1.2").Do("set versionPicker 0").Sees("Aggiungi Veicolo\n");
                // Changing the brand after all three choices clears model and version, so addBtn
                // leaves the page on AddCar.
                phone.Do("set brandPicker 2").Sees("0:Golf").Do("tap addBtn").Sees("=== AddCar");
                // wait 1 gives the vehicle lookup time to turn addBtn on.
                phone.Do("set modelPicker 0").Sees("0:1.0 TSI").Do("set versionPicker 0", "wait 1", "tap addBtn").Sees("=== MainPage");
                phone.OpenAuto().Sees("VehicleBrandLbl: Volkswagen").Sees("kmAutoLbl: Dati non disponibili").Sees("La galleria è vuota!");
                // With only one car there is no other car to put in use.
                Assert.DoesNotContain("CurrentCarBtn", phone.Screen);
            }
        }

        [Fact]
        public void AFailedVehicleLookupTurnsAddingOff()
        {
            using (var phone = new Phone())
            {
                phone.Do("tap Inizia").LogIn(Phone.NewAccount()).Sees("=== ChargeCar").Do("tap btAddCar").Sees("0:Fiat");
                phone.Do("set brandPicker 0").Sees("0:Panda").Do("set modelPicker 0").Sees("0:1.2").Do("set versionPicker 0").Sees("Aggiungi Veicolo\n");
                // Logging the session out on the backend makes the next lookup fail, which turns
                // the add button off.
                Assert.True(ServiceClient.SendData(Session.AUTH_TOKEN, "LogoutUser").Result.Status);
                phone.Do("set versionPicker 1").Sees("Aggiungi Veicolo (non attivo)");
            }
        }

        [Fact]
        public void AnotherCarIsConfirmedByNameAndOnlyOnce()
        {
            using (var phone = ChooseAlfa(OnAutoTab()))
            {
                phone.Sees("Alfa Romeo\n").Sees("Giulietta").Sees("1.6 JTDm 120 CV Super");
                phone.Do("tap Conferma").Sees("clicca su 'Usa questo veicolo'").Do("tap chiudi").Sees("ArrowRight");
                // The same car a second time meets the server's refusal as a failure alert, and
                // the list still holds two cars.
                ChooseAlfa(phone).Do("tap Conferma").Sees("avviso: Caricamento Fallito").Do("answer yes", "tap Annulla");
                Assert.Equal(2, AndroidHost.Run(() => Session.VehicleUserList.Count));
            }
        }

        [Fact]
        public void UnlistedModelGoesToSupport()
        {
            var console = Console.Out;
            var mail = new StringWriter();
            try
            {
                using (var phone = OnAutoTab())
                {
                    phone.Do("tap addBtn", "tap Clicca qui", "set brandEntry Dacia", "tap Invia al supporto");
                    phone.Sees("Inserisci il modello").Sees("Inserisci l'alimentazione");
                    // Redirected only now, so mail captures just what the last Invia prints.
                    Console.SetOut(mail);
                    phone.Do("set modelEntry Spring", "set versionPicker 4", "set noteEntry anno 2022", "tap Invia al supporto").Sees("=== DatiAuto");
                }
            }
            finally
            {
                Console.SetOut(console);
            }
            // versionPicker 4 reads as Elettrico; the subject line ends in LF, while the field
            // lines are separated by CRLF.
            Assert.Contains("Richiesta aggiunta nuovo veicolo\nMarca: Dacia\r\nModello: Spring\r\nAlimentazione: Elettrico\r\nNote: anno 2022", mail.ToString());
        }

        [Fact]
        public void OtherCarBecomesTheOneInUseWhenOnline()
        {
            using (var phone = WithAlfa())
            {
                phone.Do("tap ArrowRight", "tap Usa questo veicolo").Sees("=== SetCurrentVehiclePopup").Sees("Alfa Romeo");
                try
                {
                    // Offline, Sì shows the connection alert; the finally restores the static
                    // plugin even if an assertion fails.
                    CrossConnectivity.Current.IsConnected = false;
                    phone.Do("tap Sì").Sees("AlertLbl: Connessione internet assente");
                }
                finally
                {
                    CrossConnectivity.Current.IsConnected = true;
                }
                phone.Do("tap Sì").Sees("profilare il tuo stile di guida").Do("tap chiudi");
                // The other car is now in use, so its button shows as inactive.
                phone.Sees("VehicleBrandLbl: Alfa Romeo").Sees("Veicolo in uso (non attivo)");
                Assert.Equal("Alfa Romeo", AndroidHost.Run(() => Session.CurrentUserCar.Vehicle.VehicleBrand.Name));
            }
        }

        [Fact]
        public void ArrowsBrowseTheCarsUpToEitherEnd()
        {
            using (var phone = WithAlfa())
            {
                phone.Do("tap ArrowLeft").Sees("VehicleBrandLbl: Fiat");
                // From the first car two right taps stop at the second and last car.
                phone.Do("tap ArrowRight", "tap ArrowRight").Sees("VehicleBrandLbl: Alfa Romeo").Sees("Usa questo veicolo");
                phone.Do("tap ArrowLeft").Sees("VehicleBrandLbl: Fiat").Sees("Veicolo in uso (non attivo)");
            }
        }

        [Fact]
        public void OnlyACarNotInUseCanBeDeleted()
        {
            using (var phone = WithAlfa())
            {
                // The car in use shows no delete icon.
                Assert.DoesNotContain("DeleteImg", phone.Screen);
                phone.Do("tap ArrowRight", "tap DeleteImg").Sees("BrandLbl: Alfa Romeo").Do("tap Sì").Sees("=== DatiAuto");
                phone.Sees("VehicleBrandLbl: Fiat");
                // With one car left, both the arrow and the delete icon disappear.
                Assert.DoesNotContain("ArrowRight", phone.Screen);
                Assert.DoesNotContain("DeleteImg", phone.Screen);
                Assert.Single(AndroidHost.Run(() => Session.VehicleUserList));
            }
        }

        [Fact]
        public void ServerRefusesDeletingACarPutInUseElsewhere()
        {
            using (var phone = WithAlfa())
            {
                phone.Do("tap ArrowRight").Sees("DeleteImg");
                var (token, alfa) = AndroidHost.Run(() => (Session.AUTH_TOKEN, Session.VehicleUserList.First(v => !v.IsDefault).Id));
                // Makes the second car the default directly on the backend; the app still offers
                // to delete it and must show the server's refusal.
                Assert.True(ServiceClient.SendData(token, "SetVechicleUserIsDefault", new ParamsSigleIdClient { Id = alfa }).Result.Status);
                phone.Do("tap DeleteImg", "tap Sì").Sees("alertLbl: Non puoi eliminare il veicolo in uso");
            }
        }

        [Fact]
        public void CarPhotoFromGalleryOrCamera()
        {
            using (var phone = OnAutoTab())
            {
                phone.Do("tap CurrentVehicleImage", "tap CameraImg").Sees("=== ConfirmChangeImagePopup");
                // An empty file chosen through the gallery is rejected.
                phone.Do("photo " + Photo(0), "tap GalleryImg").Sees("messageLbl: Nessuna immagine ricevuta").Do("tap OK");
                phone.Do("tap CurrentVehicleImage", "photo " + Photo(300), "tap CameraImg").Sees("Foto caricata!").Do("tap OK");
                // The uploaded image's URL carries a ?v= query and shows in the gallery.
                phone.Sees(".jpg?v=").Sees("* [immagine] http");
                Assert.DoesNotContain("La galleria è vuota!", phone.Screen);
            }
        }

        [Fact]
        public void GalleryPhotoIsDeletedOnce()
        {
            using (var phone = OnAutoTab())
            {
                phone.Do("tap CurrentVehicleImage", "photo " + Photo(300), "tap GalleryImg").Sees("Foto caricata!").Do("tap OK");
                // Substring(13) drops the 13-character "* [immagine] " prefix and keeps the URL
                // that the tap command takes.
                var url = phone.Sees("* [immagine] http").Screen.Split('\n').Select(l => l.Trim()).First(l => l.StartsWith("* [immagine] http")).Substring(13);
                phone.Do("tap " + url).Sees("=== ImagePopup").Do("tap Elimina").Sees("Foto eliminata!");
                // back shows the popup again for the deleted image; deleting it again gets the
                // not-found message.
                phone.Do("back").Sees("=== ImagePopup").Do("tap Elimina").Sees("messageLbl: Immagine non trovata").Do("tap OK");
                // With the gallery empty, the car.png placeholder is back.
                phone.Sees("La galleria è vuota!").Sees("car.png");
            }
        }

        [Fact]
        public void LifetimeKmAndDrivingTimeOfTheCarInUse()
        {
            string settings;
            using (var phone = OnAutoTab())
            {
                settings = phone.Settings;
                var (token, car) = AndroidHost.Run(() => (Session.AUTH_TOKEN, Session.CurrentUserCar.Id));
                // Two batches of 36000 s each on the car in use: 2000 km and 20 hours in all.
                foreach (var km in new[] { 1200.0, 800.0 })
                    Phone.Upload(token, car, DateTime.Now, km, 36000, new double[] { 1, 0, 0, 0 });
            }
            // A new Phone on the same settings opens on MainPage; the totals show as bands, with
            // 2000 km in 1.000 - 5.000 and 20 hours in 10 - 50.
            using (var again = new Phone(settings))
                again.Sees("=== MainPage").OpenAuto().Sees("kmAutoLbl: 1.000 - 5.000 Km").Sees("OreTotaliLbl: 10 - 50 ore");
        }
    }
}
