/*
 * Popup page where the user picks a car through three cascading pickers, brand then model then
 * version, and then adds it. Each picker change queries the service with "SelectRecord", filtered
 * by the ids chosen in the pickers above it. A version change looks up the matching vehicle and
 * stores it in selectedVehicle, which the add button handler reads later. For a first car the link
 * is saved directly and the caller page is refreshed. Otherwise a confirmation popup opens.
 * SetCallerRef must be called with a ChargeCar before a first car is added, because addFirstCar
 * casts callerPage to that type.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using JaldaVex.Models;
using JaldaVex.Services;
using Newtonsoft.Json;
using Plugin.Connectivity;
using Rg.Plugins.Popup.Extensions;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace JaldaVex.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AddCar : Rg.Plugins.Popup.Pages.PopupPage
    {
        /// <summary>
        /// Brand list last loaded by OnLoadItem; it backs the brand picker's ItemsSource.
        /// </summary>
        private Models.VehicleBrandClient.RootBrand brandObj;
        /// <summary>
        /// Model list for the current brand, replaced on every brand change.
        /// </summary>
        private Models.VehicleModelClient.RootModelObject modelsList;
        /// <summary>
        /// Version list for the current brand and model, replaced on every model change.
        /// </summary>
        private Models.VehicleVersionClient.RootVersionObject versionsList;
        /// <summary>
        /// Result of the vehicle lookup for the full brand/model/version selection; null when the
        /// lookup failed or the selection is incomplete.
        /// </summary>
        private Models.RootVehicle selectedVehicle;
        /// <summary>
        /// Chooses the add path: true saves the vehicle link immediately, false asks for
        /// confirmation in a popup.
        /// </summary>
        private Boolean isFirstCar;
        /// <summary>
        /// Page that opened this popup, set through SetCallerRef; addFirstCar casts it to
        /// ChargeCar.
        /// </summary>
        ContentPage callerPage;

      
        /// <summary>
        /// The brand and model handlers are attached only if the device is connected when the popup
        /// is built. If it is offline at that moment they are never attached for this instance, and
        /// the alert layout is shown instead.
        /// </summary>
        public AddCar(Boolean isFirstCar)
        {
            InitializeComponent();

            this.isFirstCar = isFirstCar;

            // On iOS the add button starts grey with white text; it turns green once a vehicle
            // lookup succeeds.
            if (Device.RuntimePlatform == Device.iOS)
            {
                annullaBtn.Text = "  ANNULLA  ";
                addBtn.BackgroundColor = Color.FromHex("#ccc");
                addBtn.TextColor = Color.FromHex("#ffffff");
            }

            // When the connectivity plugin is not supported on the platform, the device is treated
            // as connected.
            if(!CrossConnectivity.IsSupported || CrossConnectivity.Current.IsConnected)
            {
              
                // A new brand invalidates everything below it. The model and version lists are
                // cleared and the version picker is greyed out before the model query runs. If
                // clearing a picker's ItemsSource resets its selection, the null checks in the
                // handlers stop any query on the emptied pickers.
                brandPicker.SelectedIndexChanged += async (sender, e) =>
                {
                    if (brandPicker.SelectedItem != null)
                    {
                        this.indicator.IsRunning = true;
                        this.alertLbl.IsVisible = false;
                        this.modelPicker.ItemsSource = null;
                        this.versionPicker.ItemsSource = null;
                        this.versionPicker.IsEnabled = false;
                        this.versionFrame.Opacity = 0.5;
                        try
                        {
                            Dictionary<string, string> filter = new Dictionary<string, string>();
                            // For example, a brand with Id 7 gives the single filter
                            // VehicleBrandId = "7", which Session.OnStringHashtable turns into the
                            // filter string.
                            filter.Add("VehicleBrandId", ((VehicleBrandClient)brandPicker.SelectedItem).Id.ToString());   
                            var filterString = Session.OnStringHashtable(filter);
                            var recordList = new ParamsIn
                            {
                                Id = 0,
                                EntityName = "VehicleModelClient",
                                Page = 1,
                                PageSize = Session.PAGING_SIZE_LARGE,
                                strFilters = filterString
                            };
                            // Only the first page is requested, sized by
                            // Session.PAGING_SIZE_LARGE, so any models beyond that page size are
                            // not listed.
                            var result = await ServiceClient.GetData(Session.AUTH_TOKEN, "SelectRecord", recordList, "sParamsIn");
                            if (result.Status)
                            {
                                this.modelsList = JsonConvert.DeserializeObject<Models.VehicleModelClient.RootModelObject>(result.Object.ToString());
                                if (this.modelsList != null)
                                {
                                    // The picker shows each item's Name property, and SelectedItem
                                    // is cast back to VehicleModelClient in the model handler.
                                    this.modelPicker.ItemsSource = modelsList.ListItems;
                                    this.modelPicker.ItemDisplayBinding = new Binding("Name");
                                    this.modelFrame.Opacity = 1;
                                    this.modelPicker.IsEnabled = true;
                                }
                            }
                            else if (!result.Status || result.Object == null)
                            {
                                // The alert label tells the user no matching models exist for the
                                // chosen brand.
                                this.alertLbl.Text = "Non esistono modelli corrispondenti";
                                this.alertLbl.IsVisible = true;
                            }

                        }
                        catch (Exception ex)
                        {
                            // Failures are only logged and the user sees no message; the finally
                            // block still stops the spinner.
                            Logger.INSTANCE.Log("Ricerca lista modelli auto fallita", ex, GetType().FullName,
                                "brandPicker.SelectedIndexChanged");
                        }
                        finally
                        {
                            this.indicator.IsRunning = false;
                        }
                    }
                }; 
                
                modelPicker.SelectedIndexChanged  += async (sender, e) =>
                {
                    // Both a brand and a model are needed, because the version query filters on
                    // both ids.
                    if (brandPicker.SelectedItem != null && modelPicker.SelectedItem != null)
                    {
                        this.indicator.IsRunning = true;
                        this.alertLbl.IsVisible = false;
                        // The version picker is only emptied here. It stays enabled and at full
                        // opacity until the new list arrives or a later brand change disables it.
                        this.versionPicker.ItemsSource = null;
                        try
                        {
                            Dictionary<string, string> filter = new Dictionary<string, string>();
                            filter.Add("VehicleBrandId", ((VehicleBrandClient)brandPicker.SelectedItem).Id.ToString());
                            // With brand 7 and model 12, the filter holds VehicleBrandId = "7" and
                            // VehicleModelId = "12".
                            filter.Add("VehicleModelId", ((VehicleModelClient) modelPicker.SelectedItem).Id.ToString());

                            var filterString = Session.OnStringHashtable(filter);
                            var recordList = new ParamsIn
                            {
                                Id = 0,
                                EntityName = "VehicleVersionClient",
                                Page = 1,
                                PageSize = Session.PAGING_SIZE_LARGE,
                                strFilters = filterString
                            };
                            // Same paged request as for models, using the VehicleVersionClient
                            // entity.
                            var result = await ServiceClient.GetData(Session.AUTH_TOKEN, "SelectRecord", recordList, "sParamsIn");
                            if (result.Status)
                            {
                                this.versionsList = JsonConvert.DeserializeObject<Models.VehicleVersionClient.RootVersionObject>(result.Object.ToString());
                                if(versionsList != null)
                                {
                                    this.versionPicker.ItemsSource = versionsList.ListItems;
                                    this.versionPicker.ItemDisplayBinding = new Binding("Name");
                                    this.versionFrame.Opacity = 1;
                                    this.versionPicker.IsEnabled = true;
                                }
                            }
                            else if (!result.Status || result.Object == null)
                            {
                                this.alertLbl.IsVisible = true;
                                // The alert label tells the user no matching versions exist for
                                // the chosen brand and model.
                                this.alertLbl.Text = "Non esistono versioni corrispondenti";
                            }
                        }
                        catch (Exception ex)
                        {
                            Logger.INSTANCE.Log("Ricerca lista versioni auto fallita",ex, GetType().FullName,
                                "modelPicker.SelectedIndexChanged");
                        }
                        finally
                        {
                            this.indicator.IsRunning = false;
                        }
                    }
                };

            }
            else
            {
                switch (Device.RuntimePlatform)
                {
                    case Device.iOS:
                        this.imgAlert.Source = ImageSource.FromFile("no_connection_white.png");
                        this.lblAlert.Text = "Connessione internet assente";
                        this.alertLayout.IsVisible = true;
                        break;
                    case Device.Android:
                        this.imgAlert.Source = ImageSource.FromFile("no_connection_white.png");
                        this.lblAlert.Text = "Connessione internet assente";
                        this.alertLayout.IsVisible = true;
                        break;
                }
            }
        }


        /// <summary>
        /// Must be called before a first car is added. addFirstCar uses this reference to refresh
        /// the caller's controls.
        /// </summary>
        public void SetCallerRef(ContentPage callerPage)
        {
            this.callerPage = callerPage;
        }

        /// <summary>
        /// Unlike the constructor, this handler checks connectivity again on every version change.
        /// When offline it shows the alert instead of querying.
        /// </summary>
        async void versionPicker_SelectedIndexChanged(object sender, EventArgs e)
        {

            // Any earlier alert is cleared before the new lookup.
            this.alertLbl.Text = ""; this.alertLbl.IsVisible = false;

            if (!CrossConnectivity.IsSupported || CrossConnectivity.Current.IsConnected)
            {
                if (brandPicker.SelectedItem != null && modelPicker.SelectedItem != null &&
                    versionPicker.SelectedItem != null)
                {
                    this.indicator.IsRunning = true;
                    try
                    {
                        var filter = new Dictionary<string, string>();
                        filter.Add("VehicleBrandId", ((VehicleBrandClient) brandPicker.SelectedItem).Id.ToString());
                        filter.Add("VehicleModelId", ((VehicleModelClient) modelPicker.SelectedItem).Id.ToString());
                        // All three ids narrow the VehicleClient query to the vehicles matching
                        // brand, model and version.
                        filter.Add("VehicleVersionId", ((VehicleVersionClient) versionPicker.SelectedItem).Id.ToString());

                        var filterString = Session.OnStringHashtable(filter);
                        var recordList = new ParamsIn
                        {
                            Id = 0,
                            EntityName = "VehicleClient",
                            Page = 1,
                            PageSize = Session.PAGING_SIZE_LARGE,
                            strFilters = filterString
                        };
                        var vehicleResult = await ServiceClient.GetData(Session.AUTH_TOKEN, "SelectRecord", recordList,
                            "sParamsIn");
                        // The add button is enabled only after a successful vehicle lookup. A
                        // failed lookup drops the previous selectedVehicle and disables it.
                        if (vehicleResult.Status)
                        {
                            // The add button turns green and is enabled.
                            this.selectedVehicle = JsonConvert.DeserializeObject<Models.RootVehicle>(vehicleResult.Object.ToString());
                            addBtn.BackgroundColor = Color.FromHex("#349800");
                            addBtn.IsEnabled = true;
                        }
                        else
                        {
                            this.selectedVehicle = null;
                            addBtn.IsEnabled = false;
                        }
                    }
                    catch (Exception ex)
                    {
                        // The log entry reuses the brand handler's name as its location label.
                        Logger.INSTANCE.Log("Ricerca veicolo utente fallita", ex, GetType().FullName,
                            "brandPicker.SelectedIndexChanged");
                    }
                    finally
                    {
                        this.indicator.IsRunning = false;
                    }
                }
                else
                {
                    // Clearing selectedVehicle makes both add paths do nothing until a full
                    // selection is made again.
                    this.selectedVehicle = null;
                }

            }
            else
            {
                this.alertLbl.Text = "Connessione Internet assente";
                this.alertLbl.IsVisible = true;
            }

        }

        /// <summary>
        /// On the first-car path the vehicle link is saved directly. Otherwise the confirmation
        /// popup receives the first vehicle the lookup returned. With no stored vehicle, or an
        /// empty result list, the click does nothing.
        /// </summary>
        async void OnAddCarClicked(object sender, System.EventArgs e)
        {
           
            if (isFirstCar)
            {
                await  addFirstCar();
            }
            else if (selectedVehicle != null && selectedVehicle.ListItems.Count > 0)
            {
                popup.ConfirmAddCarPopup confirmPopupUp = new popup.ConfirmAddCarPopup(selectedVehicle.ListItems[0]);
                await Navigation.PushPopupAsync(confirmPopupUp);
            }

        }

        /// <summary>
        /// Does nothing when no vehicle was found. Otherwise it links the first matching vehicle to
        /// the connected user as the default car through "UpsertEntity".
        /// </summary>
        async Task addFirstCar()
        {
            if (selectedVehicle != null)
            {
                
                this.indicator.IsRunning = true;
                try
                {

                    // Id 0 together with VehicleId and UserId is what the upsert request carries.
                    // IsDefault is always true on this path.
                    var entityJson = new Models.VehicleUserClient
                    {
                        Id = 0,
                        VehicleId = selectedVehicle.ListItems[0].Id,
                        UserId = Session.ConnectedUser.Id,
                        IsDefault = true
                    };

                    var param = new Models.ParamsIn
                    {
                        EntityName = "VehicleUserClient",
                        EntityJson = entityJson
                    };

                    WSResult result = await ServiceClient.SendData(Session.AUTH_TOKEN, "UpsertEntity", param);
                    if (result.Status)
                    {
                        // The saved link returned by the service becomes the session's only
                        // vehicle and also its current car.
                        Models.VehicleUserClient vehicleUserObj = Newtonsoft.Json.JsonConvert.DeserializeObject<Models.VehicleUserClient>(result.Object.ToString());
                        if (vehicleUserObj != null)
                        {
                            // Any earlier VehicleUserList is replaced, not appended to.
                            Session.VehicleUserList = new List<Models.VehicleUserClient>();
                            Session.VehicleUserList.Add(vehicleUserObj);
                            Session.CurrentUserCar = vehicleUserObj;
                          
                            ((ChargeCar)callerPage).UpdateCallerControls();

                            // The tabbed main page is pushed modally before every popup is closed,
                            // so this popup and any under it are removed after the main page is
                            // already shown.
                            await Navigation.PushModalAsync(new TabbedPageBar(false));
                            
                            await Navigation.PopAllPopupAsync();
                        }
                    }
                }
                catch (Exception ex)
                {
                    // A failure is logged only. The popup stays open and the spinner stops in
                    // finally.
                    Logger.INSTANCE.Log("Associazione vettura a utente Fallita", ex, GetType().FullName, "OnAddCarClicked");
                }
                finally
                {
                    this.indicator.IsRunning = false;
                }
                
            }
        }

        /// <summary>
        /// Loads all brands with no filter, one page of PAGING_SIZE_LARGE items. Being async void,
        /// it is not awaited by OnAppearing. Exceptions are caught here and logged.
        /// </summary>
        public async void OnLoadItem()
        {
            try
            {
                var recordList = new ParamsIn
                {
                    Id = 0,
                    EntityName = "VehicleBrandClient",
                    Page = 1,
                    PageSize = Session.PAGING_SIZE_LARGE
                };
                // There is no connectivity check here, so when offline the failure goes to the
                // catch block and is only logged.
                WSResult result = await ServiceClient.GetData(Session.AUTH_TOKEN,"SelectRecord",recordList,"sParamsIn");
                if (result.Status)
                {
                    this.brandObj = JsonConvert.DeserializeObject<Models.VehicleBrandClient.RootBrand>(result.Object.ToString());
                    if (this.brandObj != null)
                    {
                        // Replacing ItemsSource on each load means any earlier brand choice in the
                        // picker is not kept.
                        this.brandPicker.ItemsSource = this.brandObj.ListItems;
                        this.brandPicker.ItemDisplayBinding = new Binding("Name");
                     
                    }
                }

            }
            catch (Exception ex)
            {
                Logger.INSTANCE.Log("Ricerca lista marche fallita", ex, GetType().FullName, "OnLoadItem");
            }
           
        }

        /// <summary>
        /// Closes only this popup and returns to the page beneath it.
        /// </summary>
        async void OnBackClicked(System.Object o, System.EventArgs e)
        {
            await Navigation.PopPopupAsync();
        }

        /// <summary>
        /// Opens AddModelPopup on top of this popup, which stays open underneath.
        /// </summary>
        async void OnClickHereButton(object sender, EventArgs e)
        {
            await Navigation.PushPopupAsync(new popup.AddModelPopup());
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            // Runs every time the popup appears, so the brand list is fetched again on each
            // appearance.
            this.OnLoadItem();

        }
    }
}
