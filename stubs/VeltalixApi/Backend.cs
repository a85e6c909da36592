// Stands in for the Veltalix API (the app's backend): its data in memory and what it does with
// it — accounts, sessions, one-time codes, fuel cards and stations. Every failure is an ApiError
// that the server answers with its status and an error body.
using System.Globalization;
using System.Security.Cryptography;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;

namespace VeltalixApi;

/// <summary>
/// Status is the HTTP status the server answers with and Code the short error name that goes into
/// the error body; the text becomes the exception's Message.
/// </summary>
public sealed class ApiError(int status, string code, string text) : Exception(text)
{
    public int Status { get; } = status;
    public string Code { get; } = code;
}

/// <summary>
/// All changing state (the seed lists, open sessions and pending codes) is guarded by one lock. A
/// token works only while its session id is still in sessions, so signing out or deleting the
/// account stops its tokens at once, whatever their lifetime.
/// </summary>
public sealed class Backend(Seed data, Jwt jwt, TimeSpan accessTokenLifetime, TimeSpan refreshTokenLifetime)
{
    /// <summary>
    /// 8 to 20 characters with a lower-case letter, an upper-case letter, a digit and one of
    /// _ . ! @ $ * = - ?
    /// </summary>
    public const string PasswordRegex = @"^(?=.*[a-z])(?=.*[A-Z])(?=.*\d)(?=.*[_.!@$*=\-?])[A-Za-z\d_.!@$*=\-?]{8,20}$";

    /// <summary>
    /// A code is valid for 15 minutes from when it is made; ResendCodes starts this window again
    /// without changing the code.
    /// </summary>
    private static readonly TimeSpan CodeLifetime = TimeSpan.FromMinutes(15);

    /// <summary>
    /// The fuel price keys that sell each fuel type.
    /// </summary>
    private static readonly Dictionary<string, string[]> FuelKeys = new()
    {
        ["gasoline"] = ["gasoline", "super_gasoline"],
        ["diesel"] = ["diesel", "super_diesel"],
        ["gpl"] = ["gpl"],
        ["methane"] = ["methane"]
    };

    /// <summary>
    /// Expires can be set so that a resend can move it later; NewEmail is filled only for the
    /// "email" purpose.
    /// </summary>
    private sealed class PendingCode
    {
        public required string Code { get; set; }
        public required DateTimeOffset Expires { get; set; }
        public string? NewEmail { get; init; }
    }

    private readonly object gate = new();
    /// <summary>
    /// Session id to customer id; a token whose session is gone no longer works.
    /// </summary>
    private readonly Dictionary<string, long> sessions = [];
    /// <summary>
    /// (customer id, purpose: signup, recovery or email) to the code waiting for confirmation.
    /// </summary>
    private readonly Dictionary<(long, string), PendingCode> codes = [];

    /// <summary>
    /// The moment "days_ago" counts from.
    /// </summary>
    public DateTime Started { get; } = DateTime.Now;

    /// <summary>
    /// Reads made through Data do not take gate.
    /// </summary>
    public Seed Data => data;

    #region Accounts

    /// <summary>
    /// The email is trimmed and matched without regard to case; the password must match exactly.
    /// The confirmation check comes after the password check, so 403 is given only to someone who
    /// knows the password. Each sign-in opens a new session, so one customer can hold several
    /// sessions.
    /// </summary>
    public JsonObject SignIn(string? email, string? password)
    {
        lock (gate)
        {
            var customer = FindByEmail(email);
            if (customer is null || customer.password != password)
                throw new ApiError(401, "INVALID_CREDENTIALS", "Email or password is wrong");
            if (!customer.confirmed)
                throw new ApiError(403, "EMAIL_NOT_CONFIRMED", "The email of this account is not confirmed yet");

            // The "N" format gives 32 hex digits without dashes.
            var sessionId = Guid.NewGuid().ToString("N");
            sessions[sessionId] = customer.id;
            return LoginData(customer, sessionId);
        }
    }

    /// <summary>
    /// Gives new tokens for the same session id, so refreshing opens no new session.
    /// </summary>
    public JsonObject Refresh(string? refreshToken)
    {
        lock (gate)
        {
            var claims = jwt.Read(refreshToken, "refresh");
            // An unreadable token, a closed session and a deleted customer all give the same 401.
            if (claims is null || !sessions.TryGetValue(claims.SessionId, out var customerId) ||
                Find(customerId) is not { } customer)
                throw new ApiError(401, "INVALID_REFRESH_TOKEN", "The refresh token is not valid");

            return LoginData(customer, claims.SessionId);
        }
    }

    /// <summary>
    /// The customer of a valid access token whose session is open; 401 otherwise.
    /// </summary>
    public (SeedCustomer Customer, string SessionId) Authenticate(string? authorization)
    {
        lock (gate)
        {
            // Example: "bearer abc " gives "abc". A header without the prefix passes null on to
            // jwt.Read.
            var token = authorization?.StartsWith("Bearer ", StringComparison.OrdinalIgnoreCase) == true
                ? authorization["Bearer ".Length..].Trim()
                : null;
            var claims = jwt.Read(token, "access");
            if (claims is null || !sessions.TryGetValue(claims.SessionId, out var customerId) ||
                Find(customerId) is not { } customer)
                throw new ApiError(401, "UNAUTHORIZED", "Missing, invalid or expired access token");

            return (customer, claims.SessionId);
        }
    }

    /// <summary>
    /// As Authenticate, and the customer in the path must be the token's own (403 otherwise).
    /// </summary>
    public SeedCustomer Authorize(string? authorization, string customerId)
    {
        // The ids are compared as invariant-culture strings, so "1001" matches id 1001 but "01001"
        // does not.
        var (customer, _) = Authenticate(authorization);
        if (customer.id.ToString(CultureInfo.InvariantCulture) != customerId)
            throw new ApiError(403, "FORBIDDEN", "A customer may only reach its own data");

        return customer;
    }

    /// <summary>
    /// Closes only the session of this token; the customer's other sessions stay open. The username
    /// is compared with the email without regard to case, but it is not trimmed.
    /// </summary>
    public void SignOut(string? authorization, string? username)
    {
        var (customer, sessionId) = Authenticate(authorization);
        if (!string.Equals(customer.email, username, StringComparison.OrdinalIgnoreCase))
            throw new ApiError(403, "FORBIDDEN", "The username is not the token's customer");

        // Authenticate has already released the lock, so the lock is taken again here.
        lock (gate)
            sessions.Remove(sessionId);
    }

    /// <summary>
    /// A new account, to be confirmed with the code sent to its email unless confirmed is set.
    /// </summary>
    public SeedCustomer SignUp(string? name, string? surname, string? email, string? password,
        IDictionary<int, bool> consents, bool confirmed)
    {
        // Checks run in this order: name, email, password, then every required agreement, which
        // must be present in consents and true. All of them run before the lock is taken.
        if (string.IsNullOrWhiteSpace(name) || string.IsNullOrWhiteSpace(surname))
            throw new ApiError(400, "NAME_REQUIRED", "Name and surname are required");
        CheckEmail(email);
        CheckPassword(password);
        foreach (var agreement in data.agreements.Where(a => a.required))
        {
            if (!consents.TryGetValue(agreement.id, out var value) || !value)
                throw new ApiError(400, "AGREEMENT_REQUIRED", $"Agreement {agreement.id} is mandatory");
        }

        lock (gate)
        {
            // The check and the Add below happen under one hold of the lock, so no other call can
            // register the same email between them.
            CheckEmailFree(email!, null);
            // The id is the highest existing id plus one, or 1001 when there are no customers (ids
            // 1001 and 1005 give 1006). A consent is stored for every known agreement, false when
            // missing; entries for unknown agreement ids are dropped.
            var customer = new SeedCustomer
            {
                id = data.customers.Select(c => c.id).DefaultIfEmpty(1000).Max() + 1,
                email = email!.Trim(),
                password = password!,
                name = name.Trim(),
                surname = surname.Trim(),
                consents = data.agreements.ToDictionary(a => a.id.ToString(CultureInfo.InvariantCulture),
                    a => consents.TryGetValue(a.id, out var value) && value),
                confirmed = confirmed
            };
            data.customers.Add(customer);
            // With confirmed set, no code is made and the account can sign in right away.
            if (!confirmed)
                NewCode(customer, "signup", null);

            return customer;
        }
    }

    public void ConfirmSignup(string email, string? otp)
    {
        lock (gate)
        {
            var customer = FindByEmail(email) ?? throw UnknownCustomer();
            // The code is used up, so a second confirmation fails with 404 NO_PENDING_CODE.
            UseCode(customer, "signup", otp);
            customer.confirmed = true;
        }
    }

    public void RequestRecovery(string? email)
    {
        lock (gate)
        {
            var customer = FindByEmail(email) ?? throw UnknownCustomer();
            // Replaces any earlier recovery code, so only the latest one works.
            NewCode(customer, "recovery", null);
        }
    }

    /// <summary>
    /// Checks the recovery code; it stays valid for setting the new password.
    /// </summary>
    public void ConfirmRecovery(string email, string? otp)
    {
        lock (gate)
        {
            var customer = FindByEmail(email) ?? throw UnknownCustomer();
            // CheckCode leaves the code waiting, so SaveRecoveredPassword accepts the same code.
            // That method checks the code itself, so calling this one first is not required.
            CheckCode(customer, "recovery", otp);
        }
    }

    public void SaveRecoveredPassword(string email, string? newPassword, string? otp)
    {
        // The password is checked before the lookup, so a bad password gives 400 even for an
        // unknown email.
        CheckPassword(newPassword);
        lock (gate)
        {
            var customer = FindByEmail(email) ?? throw UnknownCustomer();
            UseCode(customer, "recovery", otp);
            customer.password = newPassword!;
        }
    }

    /// <summary>
    /// Sends again every code waiting for the account whose current or new email this is.
    /// </summary>
    public void ResendCodes(string? email)
    {
        lock (gate)
        {
            var customer = FindByEmail(email) ?? data.customers.FirstOrDefault(c =>
                codes.TryGetValue((c.id, "email"), out var pending) &&
                string.Equals(pending.NewEmail, email?.Trim(), StringComparison.OrdinalIgnoreCase));
            if (customer is null)
                throw UnknownCustomer();

            // Every pending purpose of the customer is resent, such as both its signup and email
            // codes, each with its same code and a new expiry.
            var pendingCodes = codes.Where(c => c.Key.Item1 == customer.id).ToList();
            if (pendingCodes.Count == 0)
                throw new ApiError(404, "NO_PENDING_CODE", "No code is waiting for this account");

            foreach (var (key, pending) in pendingCodes)
            {
                pending.Expires = DateTimeOffset.UtcNow.Add(CodeLifetime);
                PrintCode(customer, key.Item2, pending);
            }
        }
    }

    public void RequestEmailChange(SeedCustomer customer, string? newEmail)
    {
        CheckEmail(newEmail);
        lock (gate)
        {
            // The comparison ignores case, so changing only the case of the address is refused.
            if (string.Equals(customer.email, newEmail!.Trim(), StringComparison.OrdinalIgnoreCase))
                throw new ApiError(400, "SAME_EMAIL", "The new email is the current one");
            // Passing the customer as self keeps its own pending change from counting against it;
            // NewCode then replaces any earlier pending email change.
            CheckEmailFree(newEmail, customer);
            NewCode(customer, "email", newEmail.Trim());
        }
    }

    public void ConfirmEmailChange(SeedCustomer customer, string? otp)
    {
        lock (gate)
        {
            // With no pending change, newEmail stays null and UseCode throws 404 before the email
            // is assigned. The free check comes before UseCode, so a 409 leaves the code waiting.
            var newEmail = codes.TryGetValue((customer.id, "email"), out var pending) ? pending.NewEmail : null;
            if (newEmail is not null)
                CheckEmailFree(newEmail, customer);
            UseCode(customer, "email", otp);
            customer.email = newEmail!;
        }
    }

    public void ChangePassword(SeedCustomer customer, string? oldPassword, string? newPassword)
    {
        lock (gate)
        {
            // The old password is checked first, so a wrong old password gives 401 even when the
            // new one is invalid.
            if (customer.password != oldPassword)
                throw new ApiError(401, "INVALID_CREDENTIALS", "The current password is wrong");
            CheckPassword(newPassword);
            customer.password = newPassword!;
        }
    }

    /// <summary>
    /// Removes the customer, its sessions and codes; its cards are no longer linked.
    /// </summary>
    public void Delete(SeedCustomer customer)
    {
        // Card links live only on the customer, so once it is removed its cards can be added to
        // another account. Its tokens then fail in Authenticate because their sessions are gone.
        lock (gate)
        {
            data.customers.Remove(customer);
            foreach (var sessionId in sessions.Where(s => s.Value == customer.id).Select(s => s.Key).ToList())
                sessions.Remove(sessionId);
            foreach (var key in codes.Keys.Where(k => k.Item1 == customer.id).ToList())
                codes.Remove(key);
        }
    }

    #endregion

    #region Cards

    public List<SeedCard> Cards(SeedCustomer customer)
    {
        // The order follows customer.cards. Every linked ref must exist in data.cards, or First
        // throws.
        lock (gate)
            return customer.cards.Select(id => data.cards.First(c => c.card_ref == id)).ToList();
    }

    public SeedCard Card(SeedCustomer customer, string cardId)
    {
        lock (gate)
        {
            // NumberStyles.None accepts digits only: "12" parses, but " 12" or "+12" gives the
            // same 404 as a card that is not linked.
            if (!int.TryParse(cardId, NumberStyles.None, CultureInfo.InvariantCulture, out var cardRef) ||
                !customer.cards.Contains(cardRef))
                throw new ApiError(404, "CARD_NOT_LINKED", "The card is not linked to the customer");

            return data.cards.First(c => c.card_ref == cardRef);
        }
    }

    public void AddCard(SeedCustomer customer, string? pan)
    {
        // The number must be exactly 17 digits before any lookup is done.
        if (pan is null || !Regex.IsMatch(pan, @"^\d{17}$"))
            throw new ApiError(400, "PAN_INVALID", "The card number must have 17 digits");

        lock (gate)
        {
            var card = data.cards.FirstOrDefault(c => c.pan == pan)
                       ?? throw new ApiError(404, "CARD_NOT_FOUND", "No card has this number");
            // Any link counts, the customer's own included, so adding a card a second time gives
            // 409.
            if (data.customers.Any(c => c.cards.Contains(card.card_ref)))
                throw new ApiError(409, "CARD_ALREADY_LINKED", "The card is already linked");

            customer.cards.Add(card.card_ref);
        }
    }

    public void RemoveCard(SeedCustomer customer, string cardId)
    {
        // Card throws 404 for a card that is not linked; the lock is then taken again for the
        // removal.
        var card = Card(customer, cardId);
        lock (gate)
            customer.cards.Remove(card.card_ref);
    }

    #endregion

    #region Stations

    /// <summary>
    /// Stations within distanceKm of the point, nearest first, with their distance in km; the
    /// filters that are null are not applied.
    /// </summary>
    public List<(SeedStation Station, double DistanceKm)> FindStations(double lat, double lon, double distanceKm,
        string? name, bool isEv, IReadOnlyCollection<string>? brands, string? fuelTypeId)
    {
        string[]? fuelKeys = null;
        // Null or "*" applies no fuel filter. Otherwise the id picks its price keys: "diesel"
        // keeps stations with "diesel" or "super_diesel" in self or served, and an unknown id
        // gives 400.
        if (fuelTypeId is not null && fuelTypeId != "*" && !FuelKeys.TryGetValue(fuelTypeId, out fuelKeys))
            throw new ApiError(400, "FUEL_UNKNOWN", $"Unknown fuel type {fuelTypeId}");

        // The distance is worked out for every station and the radius is inclusive. isEv false
        // does not filter at all; it does not mean non-EV only. No lock is taken here.
        return data.stations
            .Select(s => (Station: s, DistanceKm: GreatCircleKm(lat, lon, s.lat, s.lon)))
            .Where(x => x.DistanceKm <= distanceKm)
            .Where(x => name is null || x.Station.name.Contains(name, StringComparison.OrdinalIgnoreCase))
            .Where(x => !isEv || x.Station.ev is not null)
            .Where(x => brands is null || IsOfBrands(x.Station, brands))
            .Where(x => fuelKeys is null || fuelKeys.Any(k => x.Station.self.ContainsKey(k) || x.Station.served.ContainsKey(k)))
            .OrderBy(x => x.DistanceKm)
            .ToList();
    }

    /// <summary>
    /// "*" takes every brand; an all-lowercase id (the "others" entry of the brand list) takes the
    /// stations whose brand is not in the list.
    /// </summary>
    private bool IsOfBrands(SeedStation station, IReadOnlyCollection<string> brands)
    {
        // Example: with data.brands ["Eni","Q8"] and a request for ["Q8","others"], a Q8 station
        // matches, an unlisted "Foo" station matches through "others", and an Eni station does
        // not. Any id with no upper-case letters, such as "q8", also acts as "others".
        if (brands.Contains("*"))
            return true;

        var isListed = data.brands.Any(b => string.Equals(b, station.brand, StringComparison.OrdinalIgnoreCase));
        return brands.Any(b => string.Equals(b, station.brand, StringComparison.OrdinalIgnoreCase)) ||
               (!isListed && brands.Any(b => b == b.ToLowerInvariant()));
    }

    /// <summary>
    /// Uses the haversine formula with a mean Earth radius of 6371.0088 km; Math.Min keeps rounding
    /// above 1 from making Asin return NaN. Points one degree of latitude apart are about 111.19 km
    /// apart.
    /// </summary>
    public static double GreatCircleKm(double lat1, double lon1, double lat2, double lon2)
    {
        const double earthRadiusKm = 6371.0088;
        var dLat = (lat2 - lat1) * Math.PI / 180;
        var dLon = (lon2 - lon1) * Math.PI / 180;
        var a = Math.Pow(Math.Sin(dLat / 2), 2) +
                Math.Cos(lat1 * Math.PI / 180) * Math.Cos(lat2 * Math.PI / 180) * Math.Pow(Math.Sin(dLon / 2), 2);
        return 2 * earthRadiusKm * Math.Asin(Math.Min(1, Math.Sqrt(a)));
    }

    #endregion

    #region Helpers

    /// <summary>
    /// Both tokens carry the same customer and session id and differ only in kind and lifetime. The
    /// lifetimes are given in whole seconds, truncated, and sessionState is the session id.
    /// </summary>
    private JsonObject LoginData(SeedCustomer customer, string sessionId)
    {
        var customerId = customer.id.ToString(CultureInfo.InvariantCulture);
        return new JsonObject
        {
            ["accessToken"] = jwt.Create(customerId, sessionId, "access", accessTokenLifetime),
            ["expiresIn"] = (int)accessTokenLifetime.TotalSeconds,
            ["refreshExpiresIn"] = (int)refreshTokenLifetime.TotalSeconds,
            ["refreshToken"] = jwt.Create(customerId, sessionId, "refresh", refreshTokenLifetime),
            ["tokenType"] = "Bearer",
            ["notBeforePolicy"] = 0,
            ["sessionState"] = sessionId,
            ["scope"] = "profile email",
            ["username"] = customer.email,
            ["name"] = customer.name,
            ["surname"] = customer.surname,
            ["account_ref"] = customerId
        };
    }

    private SeedCustomer? Find(long customerId) => data.customers.FirstOrDefault(c => c.id == customerId);

    /// <summary>
    /// The argument is trimmed, but stored emails are compared as they are.
    /// </summary>
    private SeedCustomer? FindByEmail(string? email) =>
        data.customers.FirstOrDefault(c => string.Equals(c.email, email?.Trim(), StringComparison.OrdinalIgnoreCase));

    private static ApiError UnknownCustomer() => new(404, "CUSTOMER_NOT_FOUND", "No customer has this email");

    private static void CheckEmail(string? email)
    {
        if (email is null || !Regex.IsMatch(email.Trim(), @"^[^@\s]+@[^@\s]+\.[^@\s]+$"))
            throw new ApiError(400, "EMAIL_INVALID", "The email is not valid");
    }

    private static void CheckPassword(string? password)
    {
        // Each lookahead demands one character class, and the final class allows no other
        // characters: "Abcdef1!" passes, "abcdef1!" fails for lack of an upper-case letter, and
        // "Abcdef1#" fails on the "#".
        if (password is null || !Regex.IsMatch(password, PasswordRegex))
            throw new ApiError(400, "PASSWORD_INVALID",
                "The password needs 8 to 20 characters with a lower-case and an upper-case letter, a digit and one of _ . ! @ $ * = - ?");
    }

    /// <summary>
    /// 409 when another customer has this email, or waits to change to it.
    /// </summary>
    private void CheckEmailFree(string email, SeedCustomer? self)
    {
        // An email counts as used when it is another customer's current email or the new email of
        // its pending change. Self is left out, so a customer asking again for its own pending
        // address is not blocked.
        var isUsed = data.customers.Any(c => c != self && (
            string.Equals(c.email, email.Trim(), StringComparison.OrdinalIgnoreCase) ||
            (codes.TryGetValue((c.id, "email"), out var pending) &&
             string.Equals(pending.NewEmail, email.Trim(), StringComparison.OrdinalIgnoreCase))));
        if (isUsed)
            throw new ApiError(409, "EMAIL_ALREADY_USED", "The email is already used");
    }

    private void NewCode(SeedCustomer customer, string purpose, string? newEmail)
    {
        // GetInt32 gives a value from 0 to 999999, and "D6" pads it to six digits, so 42 becomes
        // "000042".
        var pending = new PendingCode
        {
            Code = RandomNumberGenerator.GetInt32(0, 1_000_000).ToString("D6", CultureInfo.InvariantCulture),
            Expires = DateTimeOffset.UtcNow.Add(CodeLifetime),
            NewEmail = newEmail
        };
        // Each customer has at most one code per purpose; a new code replaces the old one.
        codes[(customer.id, purpose)] = pending;
        PrintCode(customer, purpose, pending);
    }

    /// <summary>
    /// A line on the console takes the place of the email that would carry the code.
    /// </summary>
    private static void PrintCode(SeedCustomer customer, string purpose, PendingCode pending)
    {
        // An email change sends the code to the new address; every other purpose sends it to the
        // current email.
        Console.WriteLine($"[code] {purpose} code for {pending.NewEmail ?? customer.email}: {pending.Code}");
    }

    private void CheckCode(SeedCustomer customer, string purpose, string? otp)
    {
        if (!codes.TryGetValue((customer.id, purpose), out var pending))
            throw new ApiError(404, "NO_PENDING_CODE", "No code is waiting for this account");
        // Expiry is checked before the match, so an expired code gives 410 even when it is wrong.
        // The comparison is strict, so a code is still valid at the exact moment it expires.
        if (pending.Expires < DateTimeOffset.UtcNow)
            throw new ApiError(410, "CODE_EXPIRED", "The code has expired");
        // The otp is trimmed and compared exactly; a null otp gives 400.
        if (pending.Code != otp?.Trim())
            throw new ApiError(400, "CODE_INVALID", "The code is wrong");
    }

    /// <summary>
    /// The code is removed only after every check passes, so a failed attempt leaves it waiting.
    /// </summary>
    private void UseCode(SeedCustomer customer, string purpose, string? otp)
    {
        CheckCode(customer, purpose, otp);
        codes.Remove((customer.id, purpose));
    }

    #endregion
}
