/*
 * Runs the sign-in screen. It signs a user in with typed credentials, with a Facebook access
 * token, or silently from the token JSON saved by an earlier login, then runs the setup steps
 * before opening the main tabs. Every path goes through Login, which stores the returned token and
 * user in Services.Session and in the static settings-backed properties, then hands off to
 * onAutoLogin. The constructor starts the silent path through getAccountSettings whenever a saved
 * User string exists, so a restart can skip the form. The controls switch between a busy state
 * (spinner running, access label shown, entry and button layouts hidden) and an idle state that
 * reverses it.
 */
using JaldaVex.Helpers;
using JaldaVex.Models;
using JaldaVex.Services;
using Plugin.Connectivity;
using Plugin.DeviceInfo.Abstractions;
using Plugin.FacebookClient;
using Plugin.FacebookClient.Abstractions;
using Plugin.Permissions;
using Plugin.Permissions.Abstractions;
using Plugin.Settings;
using Plugin.Settings.Abstractions;
using Rg.Plugins.Popup.Extensions;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace JaldaVex.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LoginPage : ContentPage
    {
        /// <summary>
        /// Filled by the location permission request in Login. Only the Location entry of the
        /// returned map is read.
        /// </summary>
        Dictionary<Permission, PermissionStatus> resultLocation;
        /// <summary>
        /// Every static property below reads and writes CrossSettings.Current under a fixed key.
        /// Values therefore persist across app restarts and are shared by every instance of the
        /// page.
        /// </summary>
        private static ISettings appSettings
        {
            get { return CrossSettings.Current; }
        }
        /// <summary>
        /// Until a value is stored under its key, the getter returns an empty string, the default
        /// passed to GetValueOrDefault.
        /// </summary>
        public static string Username
        {
            get { return appSettings.GetValueOrDefault("LOGIN_USERNAME", string.Empty); }
            set { appSettings.AddOrUpdateValue("LOGIN_USERNAME", value); }
        }
        public static string Password
        {
            get { return appSettings.GetValueOrDefault("LOGIN_PASSWORD", string.Empty); }
            set { appSettings.AddOrUpdateValue("LOGIN_PASSWORD", value); }
        }
        /// <summary>
        /// Reads as false until some value has been stored.
        /// </summary>
        public static bool IsPrivacy_Accepted
        {
            get { return appSettings.GetValueOrDefault("ISPRIVACY_ACCEPTED", false); }
            set { appSettings.AddOrUpdateValue("ISPRIVACY_ACCEPTED", value); }
        }
        /// <summary>
        /// Holds the raw JSON of the last successful login response, written by
        /// saveAccountSettings. At construction a non-empty value starts a silent login, and Login
        /// parses it as a TokenClient.
        /// </summary>
        public static string User
        {
            get { return appSettings.GetValueOrDefault("LOGIN_USER", string.Empty); }
            set { appSettings.AddOrUpdateValue("LOGIN_USER", value); }
        }
        /// <summary>
        /// Defaults to an empty JSON object rather than an empty string. It is rewritten with the
        /// serialized user on the saved-token path and with the server's copy after the upsert in
        /// onAutoLogin.
        /// </summary>
        public static string ConnectedUser
        {
            get { return appSettings.GetValueOrDefault("LOGIN_CONNECTEDUSER", "{}"); }
            set { appSettings.AddOrUpdateValue("LOGIN_CONNECTEDUSER", value); }
        }
        /// <summary>
        /// Written with the token Guid only on the saved-token path of Login.
        /// </summary>
        public static string Token
        {
            get { return appSettings.GetValueOrDefault("LOGIN_TOKEN", string.Empty); }
            set { appSettings.AddOrUpdateValue("LOGIN_TOKEN", value); }
        }
        /// <summary>
        /// Records which base URL was active at the last successful login. On the saved-token path,
        /// Login compares it with the staging URL to choose the server.
        /// </summary>
        public static string Type
        {
            get { return appSettings.GetValueOrDefault("URL_TYPE", string.Empty); }
            set { appSettings.AddOrUpdateValue("URL_TYPE", value); }
        }
        /// <summary>
        /// Serialized UserSetting. onAutoLogin restores it into the session only when the stored
        /// string is non-empty.
        /// </summary>
        public static string SettingStorage
        {
            get { return appSettings.GetValueOrDefault("SETTING", string.Empty); ; }
            set { appSettings.AddOrUpdateValue("SETTING", value); }
        }
        /// <summary>
        /// Facebook user-data response. It stays null until the Facebook button returns data, and
        /// Login later reads its email field.
        /// </summary>
        FacebookResponse<string> fr = null;
        /// <summary>
        /// The constructor calls getAccountSettings without awaiting it, because that method is
        /// async void. A silent login can therefore run while the page is still being shown.
        /// </summary>
        public LoginPage()
        {
            InitializeComponent();
            PageHelper.EnsureTopPadding(this);
            // On iOS both login buttons get a vertical margin of 5 above and below and none at the
            // sides.
            if (Device.RuntimePlatform == Device.iOS)
            {
                loginBtn.Margin = new Thickness(0, 5, 0, 5);
                btFacebookLogin.Margin = new Thickness(0, 5, 0, 5);
            }
            getAccountSettings();

            MessagingCenter.Subscribe<object, object>(this, "MESSAGING_CENTER_ISPRIVACY_ACCEPTED", (sender, e) =>
            {
            });
        }
        /// <summary>
        /// Requests email, first name, gender and last name, with read permission for email. Any
        /// exception goes only to debug output, and no control is changed.
        /// </summary>
        private async void OnLoginFacebookButtonClicked(object sender, EventArgs e)
        {
            try
            {
                if (CrossFacebookClient.Current != null)
                {
                    fr = await CrossFacebookClient.Current.RequestUserDataAsync(new string[] { "email", "first_name", "gender", "last_name" }, new string[] { "email" }, FacebookPermissionType.Read);
                    if (fr != null)
                    {
                        // The empty user argument routes Login past the saved-token branch, and
                        // the non-empty active token selects the Facebook branch.
                        await Login(string.Empty, CrossFacebookClient.Current.ActiveToken);
                    }
                }
            }
            catch (Exception ex)
            {
                Debug.WriteLine(ex);
            }
        }
        /// <summary>
        /// Calls Login with both arguments empty, so it reads the username and password entries.
        /// </summary>
        private async void OnLoginButtonClicked(object sender, EventArgs e)
        {
            await Login();
        }
        /// <summary>
        /// DeviceOS and DeviceOSVersion are filled in Login only when the DeviceInfo plugin is
        /// supported. onAutoLogin later sends them with the user upsert.
        /// </summary>
        string DeviceOS;
        string DeviceOSVersion;
        /// <summary>
        /// Holds the last vehicle page read by onAutoLogin.
        /// </summary>
        VehicleUserClient.RootUserVehicleObject vehicleUserObj;
        /// <summary>
        /// Picks one of four paths from its arguments. A non-empty user means saved JSON. An empty
        /// user with a token means Facebook. Both empty with filled entries means credentials.
        /// Otherwise the form is reset. Exceptions are caught and logged.
        /// </summary>
        public async Task Login(string user = "", string facebookAccessToken="")
        {
            try
            {
                // When the connectivity plugin is not supported, the device is assumed online and
                // login goes ahead.
                if (!CrossConnectivity.IsSupported || CrossConnectivity.Current.IsConnected)
                {
                    // On iOS, location permission is requested before any login path. Any status
                    // other than Granted ends Login at once, and the controls are left as they
                    // are.
                    if (Device.RuntimePlatform == Device.iOS)
                    {
                        resultLocation = await CrossPermissions.Current.RequestPermissionsAsync(Permission.Location);
                        var hasLocationPermission = resultLocation.FirstOrDefault(x => x.Key == Permission.Location);
                        if (hasLocationPermission.Value != PermissionStatus.Granted)
                            return;
                    }
                    TokenClient tc = null;
                    WSResult result = null;
                    LoginParam login = null;
                    IDeviceInfo deviceInfo = null;

                    // When device info is unavailable, deviceInfo stays null and both device
                    // strings keep their earlier values.
                    if (Plugin.DeviceInfo.CrossDeviceInfo.IsSupported)
                    {
                        deviceInfo = Plugin.DeviceInfo.CrossDeviceInfo.Current;
                        DeviceOS = Device.RuntimePlatform;
                        DeviceOSVersion = deviceInfo.Version;
                    }
                    // Every login starts on the portal base URL. Staging is chosen only by a
                    // ".testing" username or by the saved Type.
                    Services.Session.Base_Url = "https://portal.example/api/WebServices";
                    if (string.IsNullOrEmpty(user))
                    {
                        if (!string.IsNullOrEmpty(facebookAccessToken))
                        {
                            // Switches to the busy state on the main thread, because Login may
                            // resume away from the UI thread after an await.
                            Device.BeginInvokeOnMainThread(() =>
                            {
                                indicator.IsRunning = true;
                                buttonLayout.IsVisible = false;
                                signupLayout.IsVisible = false;
                                UpdateBtn.IsVisible = false;
                                entryLayout.IsVisible = false;
                                accessLbl.IsVisible = true;
                                alertLayout.IsVisible = false;
                                lostLabel.IsVisible = false;
                            });
                            
                            // Without device info, both Device and Version are sent as "UNKNOWN".
                            login = new LoginParam
                            {
                                AccessToken = facebookAccessToken,
                                Source = "App",
                                Device = deviceInfo != null ? deviceInfo.Platform.ToString() : "UNKNOWN",
                                Version = deviceInfo != null ? deviceInfo.Version : "UNKNOWN",
                            };
                            // No session token exists yet, so the request carries the fixed public
                            // token string and names the FacebookLogin method.
                            result = await Services.ServiceClient.SendData("YOUR_PUBLIC_LOGIN_TOKEN", "FacebookLogin", login);

                            // Success needs both Status true and a non-null Object. The Object's
                            // string form is the TokenClient JSON, and the same text is persisted
                            // as User.
                            if (result.Status && result.Object != null)
                            {
                                TokenClient tokenFB = Newtonsoft.Json.JsonConvert.DeserializeObject<TokenClient>(result.Object.ToString());
                                if (tokenFB != null)
                                {
                                    Services.Session.AUTH_TOKEN = tokenFB.Guid;
                                    Services.Session.ConnectedUser = tokenFB.User;
                                    // Persists the raw response and the active base URL, so the
                                    // next launch can sign in silently against the same server.
                                    saveAccountSettings(result.Object.ToString());
                                    try
                                    {
                                        // Accounts created through Facebook without an email get
                                        // an "@nomail" placeholder. It is replaced with the email
                                        // of the Facebook response and pushed back to the server.
                                        // Any failure is swallowed, so login continues.
                                        if (Services.Session.ConnectedUser.Email.Contains("@nomail"))
                                        {
                                            // When the Facebook data has no email field, the
                                            // null-conditional access and the ?? operator keep the
                                            // existing placeholder address.
                                            Services.Session.ConnectedUser.Email = Newtonsoft.Json.Linq.JObject.Parse(fr.Data)["email"]?.ToString() ?? Services.Session.ConnectedUser.Email;
                                            ParamsIn param = new ParamsIn { EntityName = "UserClient", EntityJson = Services.Session.ConnectedUser };
                                            await Services.ServiceClient.SendData(Services.Session.AUTH_TOKEN, "UpsertEntity", param);
                                        }
                                    }
                                    catch { }
                                    // onAutoLogin is async void and is not awaited, so Login
                                    // returns while the setup steps continue.
                                    onAutoLogin(2);
                                }
                            }
                            else
                            {
                                // Back to the idle form, with the server's MessageForUser shown in
                                // the alert.
                                Device.BeginInvokeOnMainThread(() =>
                                {
                                    indicator.IsRunning = false;
                                    accessLbl.IsVisible = false;
                                    entryLayout.IsVisible = true;
                                    buttonLayout.IsVisible = true;
                                    signupLayout.IsVisible = true;
                                    alertLayout.IsVisible = true;
                                    lblAlert.Text = result.MessageForUser;
                                });
                            }
                        }
                        else if (!string.IsNullOrEmpty(usernameEntry.Text) && !string.IsNullOrEmpty(passwordEntry.Text))
                        {
                            Device.BeginInvokeOnMainThread(() =>
                            {
                                indicator.IsRunning = true;
                                buttonLayout.IsVisible = false;
                                signupLayout.IsVisible = false;
                                UpdateBtn.IsVisible = false;
                                entryLayout.IsVisible = false;
                                accessLbl.IsVisible = true;
                                alertLayout.IsVisible = false;
                                lostLabel.IsVisible = false;
                            });

                            login = new LoginParam
                            {
                                UsernameOrEmail = usernameEntry.Text,
                                Password = passwordEntry.Text,
                                Source = "App",
                                Device = deviceInfo.Platform.ToString(),
                                Version = deviceInfo.Version
                            };
                            // Example: "user.testing" sends username "user" to the staging base
                            // URL. Replace removes every occurrence of ".testing", not only the
                            // trailing one.
                            if (usernameEntry.Text.EndsWith(".testing"))
                            {
                                Services.Session.Base_Url = "https://staging.example/api/WebServices";
                                login.UsernameOrEmail = login.UsernameOrEmail.Replace(".testing", string.Empty);
                            }
                            // Uses the same fixed public token as the Facebook path, with the
                            // LoginUser method name.
                            result = await Services.ServiceClient.SendData("YOUR_PUBLIC_LOGIN_TOKEN", "LoginUser", login);

                            if (result.Status && result.Object != null)
                            {
                                TokenClient tokenEmail = Newtonsoft.Json.JsonConvert.DeserializeObject<TokenClient>(result.Object.ToString());
                                if (tokenEmail != null)
                                {
                                    Services.Session.AUTH_TOKEN = tokenEmail.Guid;
                                    Services.Session.ConnectedUser = tokenEmail.User;
                                    saveAccountSettings(result.Object.ToString());
                                    // Type 1 marks a credential login for the consent popup in
                                    // onAutoLogin.
                                    onAutoLogin(1);
                                }
                            }
                            else
                            {
                                Device.BeginInvokeOnMainThread(() =>
                                {
                                    indicator.IsRunning = false;
                                    accessLbl.IsVisible = false;
                                    entryLayout.IsVisible = true;
                                    buttonLayout.IsVisible = true;
                                    signupLayout.IsVisible = true;
                                });
                                // Only iOS and Android get the wrong-credentials alert. Other
                                // platforms get the idle form with no alert.
                                switch (Device.RuntimePlatform)
                                {
                                    case Device.iOS:
                                        imgAlert.Source = ImageSource.FromFile("wrong_credentials_white.png");
                                        lblAlert.Text = "Verifica le tue credenziali e riprova";
                                        alertLayout.IsVisible = true;
                                        break;
                                    case Device.Android:
                                        imgAlert.Source = ImageSource.FromFile("wrong_credentials_white.png");
                                        lblAlert.Text = "Verifica le tue credenziali e riprova";
                                        alertLayout.IsVisible = true;
                                        break;
                                }
                            }
                        }
                        else
                        {
                            // With no user, no token and an empty entry, no request is sent. The
                            // form returns to idle with the login, register and Facebook buttons
                            // re-enabled.
                            Device.BeginInvokeOnMainThread(() =>
                            {
                                lostLabel.IsVisible = true;
                                loginBtn.Text = "Login";
                                loginBtn.IsEnabled = true;
                                btRegister.IsEnabled = true;
                                btFacebookLogin.IsEnabled = true;
                                indicator.IsRunning = false;
                                buttonLayout.IsVisible = true;
                                signupLayout.IsVisible = true;
                                lostLabel.IsVisible = true;
                                entryLayout.IsVisible = true;
                                accessLbl.IsVisible = false;
                            });
                        }
                    }
                    else
                    {
                        // Saved-token path, reached from getAccountSettings with the JSON stored
                        // in User.
                        try
                        {
                            Device.BeginInvokeOnMainThread(() =>
                            {
                                indicator.IsRunning = true;
                                buttonLayout.IsVisible = false;
                                signupLayout.IsVisible = false;
                                UpdateBtn.IsVisible = false;
                                entryLayout.IsVisible = false;
                                accessLbl.IsVisible = true;
                                alertLayout.IsVisible = false;
                                lostLabel.IsVisible = false;
                            });
                            // The session token is cleared first, so a parse failure below leaves
                            // no earlier token in the session.
                            Services.Session.AUTH_TOKEN = string.Empty;
                            Services.Session.Base_Url = "https://portal.example/api/WebServices";
                            // Type defaults to an empty string, never null. Any value other than
                            // the staging URL keeps the portal URL.
                            if (Type.Equals("https://staging.example/api/WebServices"))
                            {
                                Services.Session.Base_Url = "https://staging.example/api/WebServices";
                            }

                            // Malformed saved JSON throws here, and the catch below returns the
                            // form to idle.
                            TokenClient tokenClient = Newtonsoft.Json.JsonConvert.DeserializeObject<TokenClient>(user);
                            if (tokenClient != null)
                            {
                                Services.Session.AUTH_TOKEN = tokenClient.Guid;
                                Services.Session.ConnectedUser = tokenClient.User;
                                // Token and ConnectedUser are refreshed from the saved JSON. User
                                // itself is not rewritten on this path.
                                Token = tokenClient.Guid;
                                ConnectedUser = Newtonsoft.Json.JsonConvert.SerializeObject(tokenClient.User);
                                // Always passes type 1, so the consent popup is told this is a
                                // credential login even when the saved account came from Facebook.
                                onAutoLogin(1);
                            }
                            else
                            {
                                Device.BeginInvokeOnMainThread(() =>
                                {
                                    indicator.IsRunning = false;
                                    accessLbl.IsVisible = false;
                                    entryLayout.IsVisible = true;
                                    buttonLayout.IsVisible = true;
                                    signupLayout.IsVisible = true;
                                    lblAlert.IsVisible = true;
                                    lblAlert.Text = result.MessageForUser;
                                });
                            }
                        }
                        catch (Exception ex)
                        {
                            Device.BeginInvokeOnMainThread(() =>
                            {
                                indicator.IsRunning = false;
                                loginBtn.Text = "Login";
                                loginBtn.IsEnabled = true;
                                btRegister.IsEnabled = true;
                                btFacebookLogin.IsEnabled = true;
                                buttonLayout.IsVisible = true;
                                signupLayout.IsVisible = true;
                                UpdateBtn.IsVisible = false;
                                entryLayout.IsVisible = true;
                                accessLbl.IsVisible = false;
                                if (result != null && !result.Status)
                                {
                                    switch (Device.RuntimePlatform)
                                    {
                                        case Device.iOS:
                                            imgAlert.Source = ImageSource.FromFile("wrong_credentials_white.png");
                                            if (result.MessageForUser != null)
                                            {
                                                lblAlert.Text = result.MessageForUser;
                                            }
                                            else
                                            {
                                                lblAlert.Text = "Errore imprevisto";
                                            }
                                            alertLayout.IsVisible = true;
                                            break;
                                        case Device.Android:
                                            imgAlert.Source = ImageSource.FromFile("wrong_credentials_white.png");
                                            if (result.MessageForUser != null)
                                            {
                                                lblAlert.Text = result.MessageForUser;
                                            }
                                            else
                                            {
                                                lblAlert.Text = "Errore imprevisto";
                                            }
                                            alertLayout.IsVisible = true;
                                            break;
                                    }
                                }
                            });
                        }
                    }
                }
                else
                {
                    // Offline case: the idle form is shown with the no-connection alert, on iOS
                    // and Android only.
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        indicator.IsRunning = false;
                        buttonLayout.IsVisible = true;
                        signupLayout.IsVisible = true;
                        entryLayout.IsVisible = true;
                        accessLbl.IsVisible = false;
                    });
                    switch (Device.RuntimePlatform)
                    {
                        case Device.iOS:
                            imgAlert.Source = ImageSource.FromFile("no_connection_white.png");
                            lblAlert.Text = "Connessione internet assente";
                            alertLayout.IsVisible = true;
                            break;
                        case Device.Android:
                            imgAlert.Source = ImageSource.FromFile("no_connection_white.png");
                            lblAlert.Text = "Connessione internet assente";
                            alertLayout.IsVisible = true;
                            break;
                    }
                }
            }
            catch (Exception ex)
            {
                Debug.WriteLine(ex.ToString());
                Services.Logger.INSTANCE.Log("Errore nella login", ex, typeof(JaldaVex.Views.LoginPage).ToString(), "Login()");
            }
        }
        /// <summary>
        /// Opens the same version popup that onAutoLogin shows when an update is required.
        /// </summary>
        private async void OnUpdateClicked(object o, EventArgs e)
        {
            await Navigation.PushPopupAsync(new Views.popup.VersionPopup());
        }
        /// <summary>
        /// This runs after a token is set: it checks the version, asks for consent, loads settings,
        /// levels and vehicles, then opens the main tabs. It is async void, so callers cannot await
        /// it; a failed step brings the form back with a message.
        /// </summary>
        private async void onAutoLogin(int type) // 1 --> normal 2 --> facebook
        {
            try
            {
                // Application parameters are fetched first. Both the version check and the
                // Range_Km_Ore parameter below depend on them.
                WSResult notificationObject = await Services.ServiceClient.GetData(Services.Session.AUTH_TOKEN, "GetAllParams");
                // A failed parameters call ends in the wrong-credentials alert in the else branch
                // further down.
                if (notificationObject.Status && notificationObject.Object != null)
                {
                    // The parameters are stored as a dictionary keyed by parameter name.
                    Services.Session.ApplicationParameters = Newtonsoft.Json.JsonConvert.DeserializeObject<Dictionary<string, ParametersClient>>(notificationObject.Object.ToString());
                    // The server minimum is compared with this build's version,
                    // Session.ACTUAL_VERSION, also sent as AppVersion below. A missing
                    // Check_Min_Version key, or a value that is not a number, throws and lands in
                    // the catch below.
                    int verApp = Convert.ToInt32(Services.Session.ApplicationParameters["Check_Min_Version"].Value);
                    // When the server requires a later version, login stops here. Only the update
                    // button stays visible, and the session token stays set in memory.
                    if (Services.Session.ACTUAL_VERSION < verApp)
                    {
                        indicator.IsRunning = false;
                        buttonLayout.IsVisible = false;
                        entryLayout.IsVisible = false;
                        signupLayout.IsVisible = false;
                        accessLbl.IsVisible = false;
                        UpdateBtn.IsVisible = true;
                        await Navigation.PushPopupAsync(new Views.popup.VersionPopup());
                    }
                    else
                    {
                        // The consent popup opens only for type 1 or 2 and only when the user has
                        // not accepted InformationPrivacy. The type is passed through to
                        // GDPRPopup.
                        switch (type)
                        {
                            case 1:
                                if (!Services.Session.ConnectedUser.InformationPrivacy)
                                {
                                    await Navigation.PushPopupAsync(new Views.popup.GDPRPopup(1, Services.Session.ConnectedUser));
                                }
                                break;
                            case 2:
                                if (!Services.Session.ConnectedUser.InformationPrivacy)
                                {
                                    await Navigation.PushPopupAsync(new Views.popup.GDPRPopup(2, Services.Session.ConnectedUser));
                                }
                                break;
                        }
                        // Invalid stored JSON throws here, and the catch shows the generic error.
                        if (!string.IsNullOrEmpty(SettingStorage))
                        {
                            UserSetting setting = Newtonsoft.Json.JsonConvert.DeserializeObject<UserSetting>(SettingStorage);
                            Services.Session.UserSetting = setting;
                        }
                        // A missing Range_Km_Ore key throws. The catch then shows the generic
                        // error. A present value is parsed as RangeKmOre JSON.
                        if (Services.Session.ApplicationParameters["Range_Km_Ore"].Value != null)
                        {
                            JaldaVex.Models.RangeKmOre des = Newtonsoft.Json.JsonConvert.DeserializeObject<RangeKmOre>(Services.Session.ApplicationParameters["Range_Km_Ore"].Value.ToString());
                            Services.Session.Range = des;
                        }
                        ParamsIn paramsIn = new ParamsIn { EntityName = "LevelClient" };
                        // The level list is requested with only an entity name. The vehicle
                        // request runs only if this call succeeds, and a failure shows the
                        // server's message.
                        WSResult resultLevel = await Services.ServiceClient.GetData(Services.Session.AUTH_TOKEN, "SelectRecord", paramsIn);
                        if (resultLevel.Status && resultLevel.Object != null)
                        {
                            ListLevelClient listLevel = Newtonsoft.Json.JsonConvert.DeserializeObject<ListLevelClient>(resultLevel.Object.ToString());
                            if (listLevel != null)
                            {
                                Services.Session.ListLevel = listLevel;
                            }
                            // Filters vehicles by the connected user's id, turned into a string by
                            // OnStringHashtable. Only the first page of PAGING_SIZE_SMALL records
                            // is fetched.
                            Dictionary<string, string> filter = new Dictionary<string, string>();
                            filter.Add("UserId", Services.Session.ConnectedUser.Id.ToString()); //filtra per utente
                            string filterString = Services.Session.OnStringHashtable(filter);
                            ParamsIn recordList = new ParamsIn { Id = 0, EntityName = "VehicleUserClient", Page = 1, PageSize = Services.Session.PAGING_SIZE_SMALL, strFilters = filterString };
                            WSResult resultVehicle = await Services.ServiceClient.GetData(Services.Session.AUTH_TOKEN, "SelectRecord", recordList);

                            if (resultVehicle.Status && resultVehicle.Object != null)
                            {
                                vehicleUserObj = Newtonsoft.Json.JsonConvert.DeserializeObject<VehicleUserClient.RootUserVehicleObject>(resultVehicle.Object.ToString());
                                // A null result or an empty ListItems opens ChargeCar instead of
                                // the main tabs.
                                if (vehicleUserObj == null || (vehicleUserObj != null && vehicleUserObj.ListItems.Count == 0))
                                {
                                    await Navigation.PushModalAsync(new ChargeCar(), true);
                                }
                                else
                                {
                                    Services.Session.VehicleUserList = vehicleUserObj.ListItems;
                                    // The vehicle flagged IsDefault becomes the current car. If
                                    // none is flagged, CurrentUserCar is null.
                                    Services.Session.CurrentUserCar = Services.Session.VehicleUserList.Where(v => v.IsDefault == true).ToList().FirstOrDefault();
                                    // Builds a new UserClient from the session user plus the
                                    // device OS, OS version and app version. Only the fields
                                    // listed here are sent in the upsert.
                                    UserClient entityJson = new UserClient
                                    {
                                        Id = Services.Session.ConnectedUser.Id,
                                        Name = Services.Session.ConnectedUser.Name,
                                        LastName = Services.Session.ConnectedUser.LastName,
                                        Nickname = Services.Session.ConnectedUser.Nickname,
                                        Email = Services.Session.ConnectedUser.Email,
                                        FacebookId = Services.Session.ConnectedUser.FacebookId,
                                        Gender = Services.Session.ConnectedUser.Gender,
                                        Profession = Services.Session.ConnectedUser.Profession,
                                        UserProfileId = Services.Session.ConnectedUser.UserProfileId,
                                        Password = Services.Session.ConnectedUser.Password,
                                        BirthDate = Services.Session.ConnectedUser.BirthDate,
                                        YearPatentRelease = Services.Session.ConnectedUser.YearPatentRelease,
                                        OSType = DeviceOS,
                                        OSVersion = DeviceOSVersion,
                                        AppVersion = Services.Session.ACTUAL_VERSION.ToString(),
                                    };
                                    ParamsIn param = new ParamsIn { EntityName = "UserClient", EntityJson = entityJson};
                                    WSResult result = await Services.ServiceClient.SendData(Services.Session.AUTH_TOKEN, "UpsertEntity", param);
                                    // When the upsert succeeds, the server's copy replaces the
                                    // session user and the persisted ConnectedUser. A failed
                                    // upsert is ignored, and the tabs still open.
                                    if (result.Status)
                                    {
                                        UserClient UpdateUser = Newtonsoft.Json.JsonConvert.DeserializeObject<UserClient>(result.Object.ToString());
                                        if (UpdateUser != null)
                                        {
                                            Services.Session.ConnectedUser = UpdateUser;
                                            ConnectedUser = result.Object.ToString();
                                        }
                                    }
                                    // The main tabs are opened modally, with false passed to
                                    // TabbedPageBar.
                                    await Navigation.PushModalAsync(new TabbedPageBar(false), true);
                                }
                            }
                            else
                            {
                                showLoginError(resultVehicle.MessageForUser);
                            }
                        }
                        else
                        {
                            showLoginError(resultLevel.MessageForUser);
                        }
                    }
                }
                else
                {
                    // Reached when GetAllParams fails. The form returns to idle with the
                    // wrong-credentials alert on iOS and Android.
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        indicator.IsRunning = false;
                        accessLbl.IsVisible = false;
                        entryLayout.IsVisible = true;
                        buttonLayout.IsVisible = true;
                        signupLayout.IsVisible = true;
                    });
                    switch (Device.RuntimePlatform)
                    {
                        case Device.iOS:
                            imgAlert.Source = ImageSource.FromFile("wrong_credentials_white.png");
                            lblAlert.Text = "Verifica le tue credenziali e riprova";
                            alertLayout.IsVisible = true;
                            break;
                        case Device.Android:
                            imgAlert.Source = ImageSource.FromFile("wrong_credentials_white.png");
                            lblAlert.Text = "Verifica le tue credenziali e riprova";
                            alertLayout.IsVisible = true;
                            break;
                    }
                }
            }
            catch (Exception ex)
            {
                Debug.WriteLine(ex.ToString());
                Services.Logger.INSTANCE.Log("Error login", ex, "JaldaVex.Views.Login", "onAutoLogin()");
                // Passes null, so the alert shows the generic message.
                showLoginError(null);
            }
        }
        /// <summary>
        /// Back to the idle form after a failed step of onAutoLogin, with the server's message or
        /// a generic one.
        /// </summary>
        private void showLoginError(string message)
        {
            // Dispatches to the main thread because onAutoLogin may resume off the UI thread after
            // its awaits.
            Device.BeginInvokeOnMainThread(() =>
            {
                indicator.IsRunning = false;
                accessLbl.IsVisible = false;
                entryLayout.IsVisible = true;
                buttonLayout.IsVisible = true;
                signupLayout.IsVisible = true;
                lblAlert.Text = message ?? "Errore imprevisto";
                alertLayout.IsVisible = true;
            });
        }
        /// <summary>
        /// A non-empty saved User starts the saved-token path of Login. As async void, it lets the
        /// constructor finish before the login completes.
        /// </summary>
        private async void getAccountSettings()
        {
            if (!string.IsNullOrEmpty(User))
            {
                await Login(User);
            }
        }
        /// <summary>
        /// Type changes only for the two known base URLs. Any other URL leaves the earlier Type in
        /// place.
        /// </summary>
        private void saveAccountSettings(string user)
        {
            User = user;
            switch (Services.Session.Base_Url)
            {
                case "https://staging.example/api/WebServices":
                    Type = "https://staging.example/api/WebServices";
                    break;
                case "https://portal.example/api/WebServices":
                    Type = "https://portal.example/api/WebServices";
                    break;
            }
        }
        /// <summary>
        /// Only shows the alert layout. The image and text are whatever was last set.
        /// </summary>
        public void ShowDialog()
        {
            alertLayout.IsVisible = true;
        }
        /// <summary>
        /// Opens sign-up as a modal page over the login screen.
        /// </summary>
        private async void OnSignUpButtonClicked(object sender, EventArgs e)
        {
            await Navigation.PushModalAsync(new SignUpPage());
        }
        /// <summary>
        /// Shows the lost-password dialog as a popup.
        /// </summary>
        private async void OnLostPasswordClicked(object o, EventArgs e)
        {
            await Navigation.PushPopupAsync(new Views.popup.LostPasswordPopup());
        }
    }
}
