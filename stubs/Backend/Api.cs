// Backend stand-in: the request handlers, one per web-service method the app calls.
using System.Globalization;
using System.Text.Json;
using System.Text.Json.Nodes;

namespace JaldaVex.Backend;

// Request shapes: the fields the server reads, named as in the app's models.
public class ParamsIn { public long Id; public string EntityName, strFilters; public JsonElement EntityJson; public int Page, PageSize; }
public class LoginParam { public string UsernameOrEmail, Password, AccessToken, Source, Device, Version; }
public class UserIn { public long Id; public string Name, LastName, Nickname, Email, Gender, Profession, Password, FCMDevice, OSType, OSVersion, AppVersion; public DateTime? BirthDate; public int YearPatentRelease; public bool InformationPrivacy, MarketingPrivacy, NewsletterPrivacy; }
public class PrivacyIn { public UserIn User; public bool InformationPrivacy, MarketingPrivacy, NewsletterPrivacy; public string IpPrivacy; }
public class VehicleUserIn { public long Id, VehicleId; public bool IsDefault; }
public class BatchIn { public long VehicleUserId; public string DriveInSession; public DateTimeOffset TimeStamp; public int DrivingTime; public double EsimatedKM, UrbanDrivingTime, ExtraurbanDrivingTime, MaxAccValue, MaxDecValue; public double[] Accs, Fuels; }
public class ConnectIn { public long UserIdToConnect; public int State; }
public class TextIn { public long Id, UserId; public string Email, OldPassword, NewPassword, Subject, Body, MailTo, TypeItem, IdItem, Uri; }

/// <summary>One call: checks the tokenkey, then does the method's work on the store.</summary>
public class Api(Store store, HttpContext context, JsonElement input, byte[] file)
{
    const string FacebookPrefix = "fb-test:", ProfileName = "Utente";
    State S => store.S;
    User me;
    Token token;
    ParamsIn p;
    Dictionary<long, WeekEntry> lastWeek;

    ParamsIn P => p ??= In<ParamsIn>();
    Dictionary<long, WeekEntry> LastWeek => lastWeek ??= Statistics.Week(store, Statistics.LastWeek);
    DateTime Now => DateTime.Now;

    /// <summary>
    /// The first switch holds the methods gated by a fixed application key and needing no session.
    /// Every other method needs the tokenkey header to be the Guid of an open session.
    /// </summary>
    public object Run(string method)
    {
        switch (method)
        {
            case "LoginUser": return Key("YOUR_PUBLIC_LOGIN_TOKEN", LoginUser);
            case "FacebookLogin": return Key("YOUR_PUBLIC_LOGIN_TOKEN", FacebookLogin);
            case "RefreshAuthToken": return Key("YOUR_CLIENT_KEY", RefreshAuthToken);
            case "UserRegister": return Key("YOUR_CLIENT_ID", UserRegister);
            case "UpsertUserPrivacy": return Key("YOUR_CLIENT_ID", UpsertUserPrivacy);
            case "RecoveryPassword": return Key("YOUR_SERVICE_APP_KEY", RecoveryPassword);
            case "GetAllParamsNotLoggedIn": return Key("YOUR_NOT_LOGGED_IN_ID", () => store.Parameters);
            case "LogApp": return Key("YOUR_API_TOKEN", Log);
            case "Log": return Log();
        }
        // The handler is picked before the session check, so an unknown method fails with
        // "Servizio non disponibile" even without a session. GetTotalUsers counts vehicle-users
        // with last-week data, because LastWeek is keyed by vehicle-user Id.
        Func<object> handler = method switch
        {
            "GetAllParams" => () => store.Parameters,
            "LogoutUser" => LogoutUser,
            "ChangePassword" => ChangePassword,
            "DeleteUserAccount" => DeleteUserAccount,
            "SelectRecord" => SelectRecord,
            "UpsertEntity" => UpsertEntity,
            "RemoveRecord" => RemoveRecord,
            "SetVechicleUserIsDefault" => () => MakeDefault(OwnVehicleUser(In<TextIn>().Id)),
            "UploadFileImage" => UploadFileImage,
            "DeleteFileImage" => DeleteFileImage,
            "SendMailToSupport" => SendMailToSupport,
            "ConnectionUsersRequest" => ConnectionUsersRequest,
            "ConnectionUsersChangeStatus" => ConnectionUsersChangeStatus,
            "ConnectionUsersSelect" => ConnectionUsersSelect,
            "SelectUserByName" => SelectUserByName,
            "DataCollectionRegister" => DataCollectionRegister,
            "GetInstantStatistics" => GetInstantStatistics,
            "GetStatistics" => GetStatistics,
            "GetStatisticsLastWeek" => GetStatisticsLastWeek,
            "GetUserTopTen" => GetUserTopTen,
            "GetTotalUsers" => () => LastWeek.Count > 0 ? LastWeek.Count : S.Users.Count(u => u.Active),
            _ => throw new ApiError("Servizio non disponibile"),
        };
        // The access time is stamped before the handler runs, so a call that then throws still
        // counts as access.
        me = Caller() ?? throw new ApiError("Sessione scaduta, effettua di nuovo l'accesso");
        me.LastDateAccess = Now;
        return handler();
    }

    // ---- transport helpers

    string Header(string name) => context.Request.Headers[name].ToString();

    /// <summary>
    /// An exact, case-sensitive match is required.
    /// </summary>
    object Key(string literal, Func<object> handler) =>
        Header("tokenkey") == literal ? handler() : throw new ApiError("Chiave applicazione non valida");

    User Caller()
    {
        var guid = Header("tokenkey");
        // A token whose LogoutDate is still default is an open session. A session of an inactive
        // user counts as expired.
        token = S.Tokens.FirstOrDefault(t => t.Guid == guid && t.LogoutDate == default);
        return token == null ? null : S.Users.FirstOrDefault(u => u.Id == token.UserId && u.Active);
    }

    /// <summary>
    /// Anything that is not a JSON object gives a default T, so handlers see zero Ids and null
    /// strings rather than an error.
    /// </summary>
    T In<T>() where T : new() => input.ValueKind == JsonValueKind.Object ? input.Deserialize<T>(Program.Json) : new T();

    T Entity<T>() => P.EntityJson.ValueKind == JsonValueKind.Object ? P.EntityJson.Deserialize<T>(Program.Json) : throw new ApiError("Dati mancanti");

    Dictionary<string, string> Filters()
    {
        var filters = new Dictionary<string, string>();
        // The format is "key:value|key:value", split at the first colon only. "a:b:c" gives a =
        // "b:c", parts without a colon are skipped, and a repeated key keeps its last value.
        foreach (var pair in (P.strFilters ?? string.Empty).Split('|').Select(f => f.Split(':', 2)).Where(f => f.Length == 2))
            filters[pair[0]] = pair[1];
        return filters;
    }

    /// <summary>
    /// Pages are 1-based and a Page of 0 or less reads as 1. Page 3 with PageSize 20 skips 40 items
    /// and takes 20. A PageSize of 0 or less returns everything.
    /// </summary>
    IEnumerable<T> Page<T>(IEnumerable<T> items) =>
        P.PageSize > 0 ? items.Skip((Math.Max(P.Page, 1) - 1) * P.PageSize).Take(P.PageSize) : items;

    static object List<T>(IEnumerable<T> items) => new { ListItems = items.ToList() };

    /// <summary>
    /// A null or empty first value never matches, so blank e-mails or nicknames never collide.
    /// </summary>
    static bool Same(string a, string b) => !string.IsNullOrEmpty(a) && string.Equals(a, b, StringComparison.OrdinalIgnoreCase);

    /// <summary>
    /// Null or blank input leaves the field unchanged; otherwise the field gets the trimmed value.
    /// </summary>
    static void Set(ref string field, string value) { if (!string.IsNullOrWhiteSpace(value)) field = value.Trim(); }

    /// <summary>
    /// Any other format throws a FormatException.
    /// </summary>
    static DateTime Day(string yyyyMMdd) => DateTime.ParseExact(yyyyMMdd, "yyyyMMdd", CultureInfo.InvariantCulture);

    string Url(string image) => $"{context.Request.Scheme}://{context.Request.Host}/Images/{image}";

    void Send(long userId, string to, string subject, string body)
    {
        S.Outbox.Add(new Mail { UserId = userId, MailTo = to, Subject = subject, Body = body, Date = Now });
        Console.WriteLine($"[posta] a {to}: {subject}\n{body}");
    }

    // ---- shapes sent back

    int Score(User u) =>
        S.VehicleUsers.FirstOrDefault(v => v.UserId == u.Id && v.IsDefault) is { } vu && LastWeek.TryGetValue(vu.Id, out var e) ? (int)Math.Round(e.Score) : 0;

    static object LevelJson(Level l, int score) => new { l.Id, l.Guid, l.CreationDate, l.LastModifiedDate, l.Title, l.Description, l.LimitValue1, l.LimitValue2, l.LimitValue3, l.Priority, IsEnabled = score >= l.LimitValue1 };

    /// <summary>The full own profile, or the public part of another user's (no e-mail, phone, device, birth date, privacy).</summary>
    object UserJson(User u, bool full = true)
    {
        int score = Score(u);
        // This picks the last level, in list order, whose LimitValue1 is at most the score,
        // falling back to the first level.
        var level = store.Levels.LastOrDefault(l => l.LimitValue1 <= score) ?? store.Levels[0];
        // Age drops by one if this year's birthday is still ahead: a birth on day 200 with today
        // on day 150, 30 years apart, gives 29.
        int years = u.BirthDate is { } birth ? DateTime.Today.Year - birth.Year - (DateTime.Today.DayOfYear < birth.DayOfYear ? 1 : 0) : 0;
        // The public view nulls or zeroes every private field. Password is always null.
        return new
        {
            u.Id, u.Guid, u.Code, u.CreationDate, u.LastModifiedDate, u.Name, u.LastName,
            Email = full ? u.Email : null, u.Nickname, FacebookId = full ? u.FacebookId : null, Phone = full ? u.Phone : null,
            BirthDate = full ? u.BirthDate : null, Years = full ? years : 0, u.Gender, u.YearPatentRelease, u.Profession,
            u.LastDateChangePassword, u.LastDateAccess, u.Active, u.UserProfileId, UserProfile = (object)null, UserProfileName = ProfileName,
            Password = (string)null, Score = score, FCMDevice = full ? u.FCMDevice : null, LevelId = level.Id, Level = LevelJson(level, score),
            ImgUri = Url(u.Image ?? "avatar.png"), u.OSType, u.OSVersion, u.AppVersion,
            InformationPrivacy = full && u.InformationPrivacy, MarketingPrivacy = full && u.MarketingPrivacy, NewsletterPrivacy = full && u.NewsletterPrivacy,
            IpPrivacy = full ? u.IpPrivacy : null, AcceptedPrivacyDateTime = full ? u.AcceptedPrivacyDateTime : default, CompanyId = 0L, Company = (object)null,
        };
    }

    JsonObject VehicleJson(JsonObject vehicle)
    {
        // The catalog nodes are cloned because a JsonNode can have only one parent. Attaching the
        // stored nodes directly would throw and would also alter the catalog.
        var o = (JsonObject)vehicle.DeepClone();
        // The cast throws if the vehicle lacks the Id field.
        o["VehicleBrand"] = store.Find("VehicleBrandClient", (long)vehicle["VehicleBrandId"])?.DeepClone();
        o["VehicleModel"] = store.Find("VehicleModelClient", (long)vehicle["VehicleModelId"])?.DeepClone();
        o["VehicleVersion"] = store.Find("VehicleVersionClient", (long)vehicle["VehicleVersionId"])?.DeepClone();
        return o;
    }

    object VehicleUserJson(VehicleUser vu)
    {
        LastWeek.TryGetValue(vu.Id, out var week);
        return new
        {
            vu.Id, vu.Guid, vu.CreationDate, vu.LastModifiedDate, vu.UserId, User = (object)null, vu.VehicleId,
            Vehicle = VehicleJson(store.Find("VehicleClient", vu.VehicleId)), vu.IsDefault,
            ImgUri = (vu.Images.Count > 0 ? vu.Images : ["car.png"]).Select(Url).ToList(),
            ClusterId = 0L, Cluster = (object)null,
            WeeklySuggestion = week == null ? null : Statistics.Suggestion(week),
            WeeklySummary = week == null ? null : Statistics.Summary(Statistics.LastWeek, week, Statistics.Rank(LastWeek, vu.Id)),
            WeeklyFuel = week == null ? null : Statistics.Fuel(week),
        };
    }

    object Points(IEnumerable<(DateTime, WeekEntry, int)> weeks)
    {
        var label = store.Parameters["Statistics_Week"].Value;
        // There is a single series labelled by the Statistics_Week parameter. When there are no
        // weeks, both lists are empty rather than null.
        return weeks.Any()
            ? new { ListTypeStatistics = new List<string> { label }, ListStatistics = new List<object> { Statistics.Point(label, weeks) } }
            : new { ListTypeStatistics = new List<string>(), ListStatistics = new List<object>() };
    }

    // ---- users and sessions

    object NewToken(User user, LoginParam login)
    {
        user.LastDateAccess = Now;
        // Each login adds a new token; earlier tokens of the same user stay open.
        var t = new Token { Id = store.NextId(), Guid = Guid.NewGuid().ToString(), LoginDate = Now, UserId = user.Id, Source = login.Source, Device = login.Device, Version = login.Version };
        S.Tokens.Add(t);
        return new { t.Id, t.Guid, t.LoginDate, t.LogoutDate, t.UserId, User = UserJson(user), UserProfileName = ProfileName, t.Source, t.Device, t.Version };
    }

    User NewUser(string name, string lastName, string nickname, string email, string passwordHash, string code)
    {
        var user = new User
        {
            Id = store.NextId(), Guid = Guid.NewGuid().ToString(), Code = code, CreationDate = Now, LastModifiedDate = Now, LastDateAccess = Now,
            Name = name, LastName = lastName, Nickname = nickname, Email = email, PasswordHash = passwordHash, Active = true, UserProfileId = 3, FacebookId = "0",
        };
        S.Users.Add(user);
        return user;
    }

    string NewCode()
    {
        string code;
        // Drawing repeats until the code is unused by any user, deleted users aside.
        do code = Store.RandomCode(8); while (S.Users.Any(u => u.Code == code));
        return code;
    }

    void CheckUnique(string email, string nickname, User self)
    {
        // Comparisons ignore case and skip the user being edited, so keeping one's own e-mail is
        // allowed. A null value skips its check.
        if (email != null && S.Users.Any(u => u != self && Same(u.Email, email)))
            throw new ApiError("Questa email è già registrata");
        if (nickname != null && S.Users.Any(u => u != self && Same(u.Nickname, nickname)))
            throw new ApiError("Questo nickname è già in uso");
        // The length check comes after uniqueness, so a taken nickname of 11 characters reports
        // "già in uso".
        if (nickname?.Length > 10)
            throw new ApiError("Il nickname può avere al massimo 10 caratteri");
    }

    object LoginUser()
    {
        var login = In<LoginParam>();
        var name = login.UsernameOrEmail?.Trim();
        // An e-mail match is tried before a nickname match, across all active users.
        var user = S.Users.FirstOrDefault(u => u.Active && Same(u.Email, name)) ?? S.Users.FirstOrDefault(u => u.Active && Same(u.Nickname, name));
        if (user == null || !Store.Verify(login.Password, user.PasswordHash))
            throw new ApiError("Credenziali non valide");
        return NewToken(user, login);
    }

    /// <summary>The Facebook stand-in's token is "fb-test:&lt;email&gt;": that e-mail is the Facebook identity.</summary>
    object FacebookLogin()
    {
        var login = In<LoginParam>();
        // The e-mail must have an '@' after at least one character.
        var email = login.AccessToken?.StartsWith(FacebookPrefix) == true ? login.AccessToken.Substring(FacebookPrefix.Length).Trim() : null;
        if (email == null || email.IndexOf('@') < 1)
            throw new ApiError("Accesso con Facebook non riuscito");
        var user = S.Users.FirstOrDefault(u => u.Active && Same(u.FacebookId, email));
        if (user == null)
        {
            // An existing account with this e-mail, active or not, is never linked to Facebook.
            if (S.Users.Any(u => Same(u.Email, email)))
                throw new ApiError("Esiste già un account con questa email: accedi con email e password");
            var code = NewCode();
            // The new user's Nickname and Code are the same fresh code, and the Name is the part
            // of the e-mail before '@'.
            user = NewUser(email.Substring(0, email.IndexOf('@')), string.Empty, code, email, null, code);
            user.FacebookId = email;
            // Facebook gives no birth date: an unknown one is a date 80 or more years back, which the app reads as "not given".
            user.BirthDate = new DateTime(1900, 1, 1);
        }
        return NewToken(user, login);
    }

    object RefreshAuthToken()
    {
        var guid = Header("checktoken");
        var t = S.Tokens.FirstOrDefault(x => x.Guid == guid && x.LogoutDate == default);
        // The session is read from the checktoken header and its Guid is returned unchanged; no
        // new token is issued.
        return t != null && S.Users.Any(u => u.Id == t.UserId && u.Active) ? t.Guid : throw new ApiError("Sessione scaduta, effettua di nuovo l'accesso");
    }

    object LogoutUser()
    {
        // This is the token resolved by Caller for this call.
        token.LogoutDate = Now;
        return null;
    }

    object UserRegister()
    {
        var u = In<UserIn>();
        var email = u.Email?.Trim();
        var nickname = u.Nickname?.Trim();
        if (string.IsNullOrEmpty(email) || email.IndexOf('@') < 1 || string.IsNullOrEmpty(nickname) || string.IsNullOrEmpty(u.Password))
            throw new ApiError("Dati di registrazione incompleti");
        CheckUnique(email, nickname, null);
        var user = NewUser(u.Name?.Trim(), u.LastName?.Trim(), nickname, email, Store.Hash(u.Password), NewCode());
        user.Gender = u.Gender;
        user.Profession = u.Profession;
        user.BirthDate = u.BirthDate;
        user.YearPatentRelease = u.YearPatentRelease;
        return UserJson(user);
    }

    /// <summary>Sign-up sends the new user with Id 0: then it is found by e-mail.</summary>
    object UpsertUserPrivacy()
    {
        var privacy = In<PrivacyIn>();
        // The lookup ignores Active, and this method needs only the client key, not a session.
        var user = privacy.User == null ? null
            : privacy.User.Id != 0 ? S.Users.FirstOrDefault(u => u.Id == privacy.User.Id)
            : S.Users.FirstOrDefault(u => Same(u.Email, privacy.User.Email?.Trim()));
        if (user == null)
            throw new ApiError("Utente non trovato");
        user.InformationPrivacy = privacy.InformationPrivacy;
        user.MarketingPrivacy = privacy.MarketingPrivacy;
        user.NewsletterPrivacy = privacy.NewsletterPrivacy;
        user.IpPrivacy = privacy.IpPrivacy;
        // Both dates get the same instant.
        user.AcceptedPrivacyDateTime = user.LastModifiedDate = Now;
        return null;
    }

    object RecoveryPassword()
    {
        var email = In<TextIn>().Email?.Trim();
        var user = S.Users.FirstOrDefault(u => u.Active && Same(u.Email, email)) ?? throw new ApiError("Email non registrata");
        // This gives eight letters then two digits, ten characters in all. The alphabets leave out
        // l, o, 0 and 1.
        var password = Store.RandomCode(8, "abcdefghijkmnpqrstuvwxyz") + Store.RandomCode(2, "23456789");
        user.PasswordHash = Store.Hash(password);
        user.LastDateChangePassword = Now;
        Send(user.Id, user.Email, "JaldaVex - Recupero password",
            $"Ciao {user.Name},\r\nla tua nuova password temporanea è: {password}\r\nDopo l'accesso puoi cambiarla dal tuo profilo.");
        return null;
    }

    object ChangePassword()
    {
        var change = In<TextIn>();
        // The old password is checked before the new one is looked at.
        if (!Store.Verify(change.OldPassword, me.PasswordHash))
            throw new ApiError("La password attuale non è corretta");
        if (string.IsNullOrEmpty(change.NewPassword))
            throw new ApiError("La nuova password non è valida");
        me.PasswordHash = Store.Hash(change.NewPassword);
        me.LastDateChangePassword = Now;
        return null;
    }

    object DeleteUserAccount()
    {
        // The body must repeat the caller's own Id as confirmation.
        if (In<TextIn>().UserId != me.Id)
            throw new ApiError("Operazione non consentita");
        // ToList is needed because RemoveVehicleUser removes from S.VehicleUsers, and changing a
        // List while enumerating it throws.
        foreach (var vu in S.VehicleUsers.Where(v => v.UserId == me.Id).ToList())
            RemoveVehicleUser(vu);
        if (me.Image != null)
            S.Images.Remove(me.Image);
        // Connections and every session of the user go too. Outbox mails stay.
        S.Pairs.RemoveAll(x => x.A == me.Id || x.B == me.Id);
        S.Tokens.RemoveAll(t => t.UserId == me.Id);
        S.Users.Remove(me);
        return null;
    }

    /// <summary>Merges the app's (often partial) profile: server-managed fields are kept, empty strings don't overwrite.</summary>
    object UpsertUser(UserIn u)
    {
        if (u.Id != me.Id)
            throw new ApiError("Operazione non consentita");
        var email = string.IsNullOrWhiteSpace(u.Email) ? null : u.Email.Trim();
        if (email != null && email.IndexOf('@') < 1)
            throw new ApiError("Indirizzo email non valido");
        CheckUnique(email, string.IsNullOrWhiteSpace(u.Nickname) ? null : u.Nickname.Trim(), me);
        // The e-mail was trimmed and validated above; the other fields are trimmed by Set.
        Set(ref me.Email, email);
        Set(ref me.Nickname, u.Nickname);
        Set(ref me.Name, u.Name);
        Set(ref me.LastName, u.LastName);
        Set(ref me.Gender, u.Gender);
        Set(ref me.Profession, u.Profession);
        Set(ref me.FCMDevice, u.FCMDevice);
        Set(ref me.OSType, u.OSType);
        Set(ref me.OSVersion, u.OSVersion);
        Set(ref me.AppVersion, u.AppVersion);
        if (u.YearPatentRelease > 0)
            me.YearPatentRelease = u.YearPatentRelease;
        if (u.BirthDate != null)
            me.BirthDate = u.BirthDate;
        // Marketing and newsletter choices change only when the request has InformationPrivacy
        // set. InformationPrivacy itself is never changed here.
        if (u.InformationPrivacy)
        {
            me.MarketingPrivacy = u.MarketingPrivacy;
            me.NewsletterPrivacy = u.NewsletterPrivacy;
        }
        me.LastModifiedDate = Now;
        return UserJson(me);
    }

    // ---- records

    bool CanSee(long userId) => userId == me.Id || PairOf(me.Id, userId)?.Follows(me.Id) == 2;

    VehicleUser OwnVehicleUser(long id) =>
        S.VehicleUsers.FirstOrDefault(v => v.Id == id && v.UserId == me.Id) ?? throw new ApiError("Veicolo non trovato");

    VehicleUser VisibleVehicleUser(long id) =>
        S.VehicleUsers.FirstOrDefault(v => v.Id == id && CanSee(v.UserId)) ?? throw new ApiError("Veicolo non trovato");

    object MakeDefault(VehicleUser vu)
    {
        // This leaves exactly one default per user and touches LastModifiedDate on all of that
        // user's vehicles.
        foreach (var v in S.VehicleUsers.Where(v => v.UserId == vu.UserId))
        {
            v.IsDefault = v == vu;
            v.LastModifiedDate = Now;
        }
        return null;
    }

    void RemoveVehicleUser(VehicleUser vu)
    {
        // The vehicle's image bytes and driving batches go with it.
        foreach (var image in vu.Images)
            S.Images.Remove(image);
        S.Batches.RemoveAll(b => b.VehicleUserId == vu.Id);
        S.VehicleUsers.Remove(vu);
    }

    object SelectRecord()
    {
        var filters = Filters();
        // A filter key absent from the record gives null, which never matches.
        bool Match(JsonObject o) => filters.All(f => o[f.Key]?.ToString() == f.Value);
        // A missing key defaults to the caller's Id; a non-numeric value throws.
        long Filter(string key) => filters.TryGetValue(key, out var v) ? long.Parse(v) : me.Id;
        return P.EntityName switch
        {
            "LevelClient" => List(Page(store.Levels.Select(l => LevelJson(l, Score(me))))),
            "VehicleBrandClient" or "VehicleModelClient" or "VehicleVersionClient" => List(Page(store.Catalog[P.EntityName].Where(Match))),
            "VehicleClient" => List(Page(store.Catalog["VehicleClient"].Where(Match).Select(VehicleJson))),
            "VehicleUserClient" => List(Page(S.VehicleUsers.Where(v => v.UserId == Filter("UserId") && CanSee(v.UserId)).Select(VehicleUserJson))),
            "UserClient" => List(Page(S.Users.Where(u => u.Id == Filter("Id") && u.Active).Select(u => UserJson(u, u == me)))),
            _ => throw new ApiError("Entità non gestita"),
        };
    }

    object UpsertEntity() => P.EntityName switch
    {
        "UserClient" => UpsertUser(Entity<UserIn>()),
        "VehicleUserClient" => UpsertVehicleUser(Entity<VehicleUserIn>()),
        _ => throw new ApiError("Entità non gestita"),
    };

    /// <summary>Id 0 adds a vehicle (the first one becomes the default); another Id can only be made the default.</summary>
    object UpsertVehicleUser(VehicleUserIn v)
    {
        // For an existing vehicle only IsDefault = true has an effect. False is ignored, so the
        // default can't be cleared this way.
        if (v.Id != 0)
        {
            var existing = OwnVehicleUser(v.Id);
            if (v.IsDefault)
                MakeDefault(existing);
            return VehicleUserJson(existing);
        }
        if (store.Find("VehicleClient", v.VehicleId) == null)
            throw new ApiError("Veicolo non trovato");
        // The list is taken before the Add, so an empty one means this is the user's first
        // vehicle.
        var mine = S.VehicleUsers.Where(x => x.UserId == me.Id).ToList();
        if (mine.Any(x => x.VehicleId == v.VehicleId))
            throw new ApiError("Hai già aggiunto questo veicolo");
        var vu = new VehicleUser { Id = store.NextId(), Guid = Guid.NewGuid().ToString(), CreationDate = Now, LastModifiedDate = Now, UserId = me.Id, VehicleId = v.VehicleId };
        S.VehicleUsers.Add(vu);
        if (v.IsDefault || mine.Count == 0)
            MakeDefault(vu);
        return VehicleUserJson(vu);
    }

    object RemoveRecord()
    {
        if (P.EntityName != "VehicleUserClient")
            throw new ApiError("Entità non gestita");
        var vu = OwnVehicleUser(P.Id);
        // The default vehicle can't be removed until another one is made the default.
        if (vu.IsDefault)
            throw new ApiError("Non puoi eliminare il veicolo in uso");
        RemoveVehicleUser(vu);
        return null;
    }

    // ---- images and mail

    object UploadFileImage()
    {
        var type = Header("TypeItem");
        // An unparsable IdItem gives 0, which then fails the ownership checks.
        long.TryParse(Header("IdItem"), out var id);
        if (file == null || file.Length == 0)
            throw new ApiError("Nessuna immagine ricevuta");
        // Every upload gets a new random name, so the previous URL stops working.
        var name = Guid.NewGuid().ToString("N") + ".jpg";
        if (type == "User")
        {
            if (id != me.Id)
                throw new ApiError("Operazione non consentita");
            if (me.Image != null)
                S.Images.Remove(me.Image);
            me.Image = name;
        }
        else if (type == "VehicleUser")
            OwnVehicleUser(id).Images.Add(name);
        else
            throw new ApiError("Tipo di immagine non gestito");
        // The bytes are stored only after all checks pass, so a rejected upload stores nothing.
        S.Images[name] = file;
        return Url(name);
    }

    /// <summary>The app sends the URL as shown, possibly with a "?v=H" suffix: the file name identifies it.</summary>
    object DeleteFileImage()
    {
        var request = In<TextIn>();
        if (request.TypeItem != "VehicleUser" || !long.TryParse(request.IdItem, out var id))
            throw new ApiError("Immagine non trovata");
        // ".../Images/abc.jpg?v=3" gives "abc.jpg".
        var url = request.Uri?.Split('?')[0] ?? string.Empty;
        var name = url.Substring(url.LastIndexOf('/') + 1);
        // The name must belong to that vehicle before any bytes are removed.
        if (!OwnVehicleUser(id).Images.Remove(name))
            throw new ApiError("Immagine non trovata");
        S.Images.Remove(name);
        return null;
    }

    object SendMailToSupport()
    {
        var mail = In<TextIn>();
        // A MailTo sent by the app takes the place of the Email_Support_To address.
        Send(me.Id, mail.MailTo ?? store.Parameters["Email_Support_To"].Value, mail.Subject, mail.Body);
        return null;
    }

    object Log()
    {
        // A missing body is stored as JSON null. Clone keeps the element valid after the request's
        // document is gone.
        S.Logs.Add(input.ValueKind == JsonValueKind.Undefined ? JsonDocument.Parse("null").RootElement : input.Clone());
        // Only the newest 500 entries are kept.
        if (S.Logs.Count > 500)
            S.Logs.RemoveRange(0, S.Logs.Count - 500);
        return null;
    }

    // ---- connections

    Pair PairOf(long x, long y) => S.Pairs.FirstOrDefault(c => (c.A == x && c.B == y) || (c.A == y && c.B == x));

    /// <summary>Caller asks to follow the other (pending); State 2 also lets the other follow the caller.</summary>
    object ConnectionUsersRequest()
    {
        var request = In<ConnectIn>();
        if (request.UserIdToConnect == me.Id)
            throw new ApiError("Non puoi collegarti con te stesso");
        var other = S.Users.FirstOrDefault(u => u.Id == request.UserIdToConnect && u.Active) ?? throw new ApiError("Utente non trovato");
        var pair = PairOf(me.Id, other.Id);
        // Follows gives 0 for none, 1 for pending and 2 for accepted.
        if (pair?.Follows(me.Id) == 1)
            throw new ApiError("Hai già inoltrato la richiesta a questo utente");
        if (pair?.Follows(me.Id) == 2)
            throw new ApiError("Sei già collegato con questo utente");
        if (pair == null)
            S.Pairs.Add(pair = new Pair { Id = store.NextId(), A = me.Id, B = other.Id });
        // This sets or resets the caller's follow to pending.
        pair.SetFollows(me.Id, 1);
        pair.RequestFrom = me.Id;
        pair.ConnectedDate = Now;
        if (request.State == 2)
            pair.SetFollows(other.Id, 2);
        return null;
    }

    /// <summary>State 2 accepts the other's pending request to follow the caller; State 0 ends it (or declines it).</summary>
    object ConnectionUsersChangeStatus()
    {
        var request = In<ConnectIn>();
        var pair = PairOf(me.Id, request.UserIdToConnect) ?? throw new ApiError("Collegamento non trovato");
        if (request.State == 2)
        {
            // Only a pending request (1) can be accepted.
            if (pair.Follows(request.UserIdToConnect) != 1)
                throw new ApiError("Nessuna richiesta di collegamento in attesa");
            pair.SetFollows(request.UserIdToConnect, 2);
            pair.ConnectedDate = Now;
        }
        else if (request.State == 0)
        {
            // The pair is removed only when neither side follows the other.
            pair.SetFollows(request.UserIdToConnect, 0);
            if (pair.AFollowsB == 0 && pair.BFollowsA == 0)
                S.Pairs.Remove(pair);
        }
        else
            throw new ApiError("Stato di collegamento non valido");
        return null;
    }

    /// <summary>MeStatus: the other follows the caller; RelatedUserStatus: the caller follows the other.</summary>
    object ConnectionUsersSelect() => List(S.Pairs.Where(c => c.A == me.Id || c.B == me.Id).Select(c =>
    {
        var other = S.Users.First(u => u.Id == (c.A == me.Id ? c.B : c.A));
        return new
        {
            c.Id, c.ConnectedDate, Me = me.Id, UserMe = UserJson(me, false), RelatedUser = other.Id, UserRelatedUser = UserJson(other, false),
            ConnectionRequestFromUser = c.RequestFrom, MeStatus = c.Follows(other.Id), RelatedUserStatus = c.Follows(me.Id),
            ImgUriRelatedUser = Url(other.Image ?? "avatar.png"),
        };
    }));

    /// <summary>strFilters is the raw search text: a user's Code, or part of a name or nickname.</summary>
    object SelectUserByName()
    {
        var text = P.strFilters?.Trim() ?? string.Empty;
        // Empty search text matches nothing, so an empty search returns no users.
        bool Has(string s) => text.Length > 0 && s?.Contains(text, StringComparison.OrdinalIgnoreCase) == true;
        return List(Page(S.Users.Where(u => u.Active && u.Id != me.Id
                && (Same(u.Code, text) || Has(u.Nickname) || Has(u.Name) || Has(u.LastName) || Has(u.Name + " " + u.LastName)))
            .Select(u => UserJson(u, false))));
    }

    // ---- driving data and statistics

    object DataCollectionRegister()
    {
        var b = Entity<BatchIn>();
        var vu = OwnVehicleUser(b.VehicleUserId);
        // A batch resent with the same vehicle, session and timestamp is ignored and still reports
        // success.
        if (!S.Batches.Any(x => x.VehicleUserId == vu.Id && x.DriveInSession == b.DriveInSession && x.TimeStamp == b.TimeStamp))
            S.Batches.Add(new Batch
            {
                Id = store.NextId(), VehicleUserId = vu.Id, DriveInSession = b.DriveInSession, TimeStamp = b.TimeStamp, DrivingTime = b.DrivingTime,
                EsimatedKM = b.EsimatedKM, UrbanDrivingTime = b.UrbanDrivingTime, ExtraurbanDrivingTime = b.ExtraurbanDrivingTime,
                MaxAccValue = b.MaxAccValue, MaxDecValue = b.MaxDecValue, Accs = b.Accs, Fuels = b.Fuels,
            });
        return null;
    }

    (VehicleUser, DateTime, DateTime) Range()
    {
        var filters = Filters();
        // All three filters are required; a missing key throws. Both dates are inclusive, compared
        // by day.
        return (VisibleVehicleUser(long.Parse(filters["VehicleUserId"])), Day(filters["dateFrom"]), Day(filters["dateTo"]));
    }

    object GetInstantStatistics()
    {
        var (vu, from, to) = Range();
        var batches = S.Batches.Where(b => b.VehicleUserId == vu.Id && b.TimeStamp.Date >= from && b.TimeStamp.Date <= to).ToList();
        // Kilometres are rounded to three decimals.
        return new { EsimatedKM = Math.Round(batches.Sum(b => b.EsimatedKM), 3), DrivingTime = batches.Sum(b => b.DrivingTime) };
    }

    /// <summary>The weeks with data in the range, newest first, each with its full-week score and position.</summary>
    object GetStatistics()
    {
        var (vu, from, to) = Range();
        // Each batch date maps to its week's Monday. A week is skipped when that week's table
        // lacks the vehicle.
        return Points(S.Batches.Where(b => b.VehicleUserId == vu.Id && b.TimeStamp.Date >= from && b.TimeStamp.Date <= to)
            .Select(b => Statistics.Monday(b.TimeStamp.Date)).Distinct().OrderByDescending(m => m)
            .Select(m => (Monday: m, Week: Statistics.Week(store, m)))
            .Where(w => w.Week.ContainsKey(vu.Id))
            .Select(w => (w.Monday, w.Week[vu.Id], Statistics.Rank(w.Week, vu.Id))).ToList());
    }

    /// <summary>ParamsIn.Id is the vehicle-user (own or a followed friend's): one point for the last complete week, if any.</summary>
    object GetStatisticsLastWeek()
    {
        var vu = VisibleVehicleUser(P.Id);
        return Points(LastWeek.TryGetValue(vu.Id, out var e) ? [(Statistics.LastWeek, e, Statistics.Rank(LastWeek, vu.Id))] : []);
    }

    /// <summary>
    /// Each entry's vehicle must still have its brand and model Ids, or the casts throw.
    /// </summary>
    object GetUserTopTen() => List(Statistics.Ranking(LastWeek).Take(10).Select(e =>
    {
        var vu = S.VehicleUsers.First(v => v.Id == e.VehicleUserId);
        var user = S.Users.First(u => u.Id == vu.UserId);
        var vehicle = store.Find("VehicleClient", vu.VehicleId);
        return new
        {
            user.Id, user.Name, user.LastName, user.Nickname,
            VehicleBrand = store.Find("VehicleBrandClient", (long)vehicle["VehicleBrandId"])?["Name"]?.ToString(),
            VehicleModel = store.Find("VehicleModelClient", (long)vehicle["VehicleModelId"])?["Name"]?.ToString(),
            Position = Statistics.Rank(LastWeek, e.VehicleUserId),
        };
    }));
}
