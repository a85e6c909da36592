// Stands in for the Veltalix web pages that the app opens in a WebView (sign-up and password
// recovery) and for its privacy page: plain HTML forms posted back to this server.
using System.Net;

namespace VeltalixApi;

public static class Pages
{
    /// <summary>
    /// The sign-up form; the agreement answers of the query (agreement id = true|false) travel as
    /// hidden fields.
    /// </summary>
    public static string Signup(Dictionary<string, string> fields, string? error)
    {
        var consents = string.Concat(fields
            .Where(f => int.TryParse(f.Key, out _))
            .Select(f => $"<input type=\"hidden\" name=\"{E(f.Key)}\" value=\"{E(f.Value)}\">"));

        return Page("Registrazione", $"""
            <h1>Registrazione</h1>
            {Error(error)}
            <form method="post" action="/web/signup">
              {consents}
              <label>Nome <input name="name" value="{E(fields.GetValueOrDefault("name"))}" required></label>
              <label>Cognome <input name="surname" value="{E(fields.GetValueOrDefault("surname"))}" required></label>
              <label>Email <input name="email" type="email" value="{E(fields.GetValueOrDefault("email"))}" required></label>
              <label>Password <input name="password" type="password" required></label>
              <p class="hint">Da 8 a 20 caratteri, con una minuscola, una maiuscola, una cifra e uno tra _ . ! @ $ * = - ?</p>
              <button type="submit">REGISTRATI</button>
            </form>
            """);
    }

    public static string SignupCompleted() =>
        Page("Registrazione completata", "<h1>Account creato con successo</h1><p>Ora puoi accedere.</p>");

    public static string RecoveryEmail(string? email, string? error) => Page("Recupera password", $"""
        <h1>Recupera password</h1>
        {Error(error)}
        <form method="post" action="/web/password-recovery">
          <label>Email <input name="email" type="email" value="{E(email)}" required></label>
          <button type="submit">INVIA CODICE</button>
        </form>
        """);

    public static string RecoveryCode(string email, string? error) => Page("Recupera password", $$"""
        <h1>Imposta una nuova password</h1>
        <p>Abbiamo inviato un codice a 6 cifre all'indirizzo {{E(email)}}.</p>
        {{Error(error)}}
        <form method="post" action="/web/password-recovery/confirm">
          <input type="hidden" name="email" value="{{E(email)}}">
          <label>Codice <input name="otp" inputmode="numeric" pattern="\d{6}" required></label>
          <label>Nuova password <input name="password" type="password" required></label>
          <label>Conferma password <input name="password_confirmation" type="password" required></label>
          <button type="submit">SALVA PASSWORD</button>
        </form>
        """);

    public static string RecoveryCompleted() =>
        Page("Password modificata", "<h1>Password modificata con successo</h1><p>Ora puoi accedere.</p>");

    public static string Privacy() => Page("Privacy", """
        <h1>Informativa sulla privacy</h1>
        <p>I dati dell'account (nome, cognome, email) e delle carte carburante collegate servono solo a
        fornire il servizio. Puoi cancellare il profilo in qualsiasi momento dalle impostazioni dell'app.</p>
        """);

    /// <summary>
    /// The Italian text of an error of the backend, for the pages.
    /// </summary>
    public static string Text(ApiError error) => error.Code switch
    {
        "NAME_REQUIRED" => "Nome e cognome sono obbligatori",
        "EMAIL_INVALID" => "L'email non è corretta",
        "PASSWORD_INVALID" => "La password deve avere da 8 a 20 caratteri, con una minuscola, una maiuscola, una cifra e uno tra _ . ! @ $ * = - ?",
        "AGREEMENT_REQUIRED" => "Per registrarti devi accettare i consensi obbligatori",
        "EMAIL_ALREADY_USED" => "Email già utilizzata",
        "CUSTOMER_NOT_FOUND" => "Utente non trovato",
        "CODE_INVALID" => "Il codice non è corretto",
        "CODE_EXPIRED" => "Codice di sicurezza scaduto",
        "NO_PENDING_CODE" => "Nessun codice richiesto per questo indirizzo",
        _ => error.Message
    };

    private static string Error(string? error) =>
        error is null ? "" : $"<p class=\"error\">{E(error)}</p>";

    private static string E(string? text) => WebUtility.HtmlEncode(text ?? "");

    private static string Page(string title, string body) => $$"""
        <!DOCTYPE html>
        <html lang="it">
        <head>
          <meta charset="utf-8">
          <meta name="viewport" content="width=device-width, initial-scale=1">
          <title>{{E(title)}}</title>
          <style>
            body { font-family: sans-serif; margin: 1.5em; }
            label { display: block; margin: .8em 0; }
            input { display: block; width: 100%; padding: .4em; box-sizing: border-box; }
            .error { color: #b00020; }
            .hint { font-size: .85em; color: #555; }
            button { padding: .6em 1.2em; }
          </style>
        </head>
        <body>
        {{body}}
        </body>
        </html>
        """;
}
