/*
 * Asks the user to confirm removing a linked vehicle and sends a removal request for its record to
 * the server. On success it broadcasts a vehicle-changed message and closes itself. On failure it
 * shows an inline message and stays open.
 */
using System;
using JaldaVex.Models;
using JaldaVex.Services;
using Plugin.Connectivity;
using Rg.Plugins.Popup.Extensions;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace JaldaVex.Views.popup
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class DeleteCarPopup : PopupPage
	{
		/// <summary>
		/// Set once by the constructor and read again when deletion is confirmed.
		/// </summary>
		VehicleUserClient vehicle;

		// Il pop-up viene chiamato dalla CarsPage che gli passa il veicolo tramite parametri
		public DeleteCarPopup(VehicleUserClient vehicle)
		{
			InitializeComponent();
			this.vehicle = vehicle;
			// The vehicle passed in, and its nested Vehicle and VehicleBrand, must be non-null, or
			// the popup cannot be constructed.
			BrandLbl.Text = this.vehicle.Vehicle.VehicleBrand.Name;
		}


		// click del pulsante di conferma eliminazione.
		// invio al server la richiesta di rimozione del record del veicolo.
		async void DeleteCarClicked(object o, EventArgs e)
		{
			// Hides any earlier message so a retry starts without stale text.
			alertLbl.IsVisible = false;

			// When the connectivity plugin is unsupported, the request is attempted anyway.
			if (!CrossConnectivity.IsSupported || CrossConnectivity.Current.IsConnected)
			{
				try
				{
					VehicleUserClient entityJson = new VehicleUserClient()
					{	Id = vehicle.Id,
						VehicleId = vehicle.VehicleId,
						UserId = Session.ConnectedUser.Id
					};
					ParamsIn param = new ParamsIn()
					{
						EntityName = "VehicleUserClient",
						Id = vehicle.Id
					};
					WSResult result = await ServiceClient.SendData(Session.AUTH_TOKEN, "RemoveRecord", param);

					if (result.Status)
					{
						// The message goes out before the popup closes, so subscribers can refresh
						// their vehicle lists.
						MessagingCenter.Send<object>(this, "MESSAGING_CENTER_VEHICLE_CHANGED");
						// per chiudere il pop-up
						await Navigation.PopPopupAsync();
					}
					else
					{
						// The server's own text is preferred, and a generic message is shown only
						// when it is null.
						if (result.MessageForUser != null)
						{
							alertLbl.Text = result.MessageForUser;
							alertLbl.IsVisible = true;

						}
						else
						{	
							alertLbl.Text = "Errore imprevisto, riprova più tardi";
							alertLbl.IsVisible = true;
						}

					}

				}
				catch (Exception ex)
				{
					// Exceptions are only logged, so the popup stays open with no alert shown.
					Logger.INSTANCE.Log("Errore eliminazione auto", ex, "JaldaVex.Views.popup.DeleteCarPopup", "DeleteCarClicked" );
				}


			}
			else
			{
				alertLbl.Text = "Connessione Internet assente";
				alertLbl.IsVisible = true;
			}
		}
		/// <summary>
		/// Closes without sending any request.
		/// </summary>
		async void OnBackPressed(object o, EventArgs e)
		{
			// Chiusura del pop-up
			await Navigation.PopPopupAsync();
		}
	}
}
