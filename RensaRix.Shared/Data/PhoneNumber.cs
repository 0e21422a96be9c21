namespace RensaRix.Shared
{
    /// <summary>
    /// Phone number for 2FA, sent to the service as JSON; the field names are the JSON keys. The
    /// country code holds digits only, without a leading plus.
    /// </summary>
    public class PhoneNumber
    {
        public string phone_number;
        public string country_code;
    }
}
