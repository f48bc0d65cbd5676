/*
 * Confirms linking a vehicle to the signed-in user. On confirm it upserts a VehicleUserClient
 * through the service, adds the returned link to the session's vehicle list, broadcasts a
 * vehicle-changed message, then swaps this popup for a follow-up one. Cancel just closes all
 * popups.
 */
using JaldaVex.Models;
using JaldaVex.Services;
using Newtonsoft.Json;
using Rg.Plugins.Popup.Extensions;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace JaldaVex.Views.popup
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class ConfirmAddCarPopup : Rg.Plugins.Popup.Pages.PopupPage
	{
		/// <summary>
		/// Kept apart from BindingContext so the handler can read its Id and attach it to the
		/// server's reply.
		/// </summary>
		private VehicleClient vehicle;
		public ConfirmAddCarPopup(VehicleClient vehicle)
		{
			InitializeComponent();
			this.vehicle = vehicle;
			this.BindingContext = vehicle;
		}
		async void ConfirmAddCarSuccessClicked(System.Object sender, System.EventArgs e)
		{

			try
			{
				VehicleUserClient entityJson = new VehicleUserClient
				{
					Id = 0,
					VehicleId = this.vehicle.Id,
					UserId = Session.ConnectedUser.Id
				};

				ParamsIn param = new ParamsIn()
				{
					EntityName = "VehicleUserClient",
					EntityJson = entityJson
				};

				var result = await ServiceClient.SendData(Session.AUTH_TOKEN, "UpsertEntity", param);

				if (result.Status)
				{
					// A null Object becomes an empty string, which deserializes to null and falls
					// through to the failure alert.
					VehicleUserClient vehicleUserObj = JsonConvert.DeserializeObject<VehicleUserClient>(result.Object?.ToString() ?? string.Empty);
					if (vehicleUserObj != null)
					{
						vehicleUserObj.Vehicle = vehicle;
						JaldaVex.Services.Session.VehicleUserList.Add(vehicleUserObj);
						MessagingCenter.Send<object>(this, "MESSAGING_CENTER_VEHICLE_CHANGED");
						// Closing every open popup first keeps the follow-up popup from stacking
						// on this one.
						await Navigation.PopAllPopupAsync();
						string message = "Complimenti, clicca su 'Usa questo veicolo' per iniziare subito a monitorare il tuo stile di guida!";
						await Navigation.PushPopupAsync(new ConfirmUtilizationCarPopup(message));
						
					}
					else
					{
						await DisplayAlert("Caricamento Fallito", "c'è stato un imprevisto, riprova più tardi", "OK");
					}
				}
				else
				{
					await DisplayAlert("Caricamento Fallito", "c'è stato un imprevisto, riprova più tardi", "OK");
				}
			}
			catch (Exception ex)
			{
				// Exceptions are only logged, so the user sees no alert here.
				Logger.INSTANCE.Log("Associazione vettura a utente Fallita", ex, "JaldaVex.Views.AddCarPopup", "OnAddCarClicked");
			}
		}
		private async void ConfirmAddCarFailureClicked(System.Object sender, System.EventArgs e)
		{
			await Navigation.PopAllPopupAsync();
		}
	}
}
