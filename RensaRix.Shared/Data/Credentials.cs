namespace RensaRix.Shared
{
    /// <summary>
    /// Login request the UI sends to the service as JSON; the field names are the JSON keys.
    /// two_fa_token stays null until the user answers the 2FA dialog.
    /// </summary>
    public class Credentials
    {
        public string username;
        public string password;
        public string two_fa_token;
    }
}
