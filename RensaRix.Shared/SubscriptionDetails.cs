/*
 * Holds an account and an integer state set by the constructor. Account is read-only after that.
 * VPNPlusState can also be changed later and is the only member given a JSON name, "vpnPlusState".
 */
using Newtonsoft.Json;

namespace RensaRix.Shared
{
    public class SubscriptionDetails
    {
        private AccountQL p_Account;
        private int p_VPNPlusState = 0;

        public AccountQL Account {
            get
            {
                return p_Account;
            }
        }

        [JsonProperty(PropertyName = "vpnPlusState")]
        public int VPNPlusState
        {
            get
            {
                return p_VPNPlusState;
            }
            set
            {
                p_VPNPlusState = value;
            }
        }

        public SubscriptionDetails(AccountQL account, int vpnPlusState)
        {
            p_Account = account;
            p_VPNPlusState = vpnPlusState;
        }
    }
}
