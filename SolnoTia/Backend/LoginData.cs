/*
 * Holds a signed-in account's profile, product values and plan names, and converts them to and
 * from a hand-written XML form, while Json.NET attributes map the same properties to JSON keys.
 * The XML constructor parses a Data root element field by field. When the root is missing or
 * parsing throws, it falls back to SetDefaults, so a failed parse yields empty strings, fresh
 * nested objects and an empty plan array rather than nulls. ToXml writes the element names the
 * constructor reads, so its output can be fed back in. Plans and Addons sections are read too,
 * overriding values from ProductAccess and ProductAddons, but ToXml never writes them.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Security;
using Newtonsoft.Json;
using System.Xml;

namespace SolnoTia.Backend
{
    /// <summary>
    /// Serializable together with SettingsSerializeAs.Binary lets an instance be stored as an
    /// application setting in binary form. The nested ProductAccess and ProductAddons types are
    /// marked Serializable as well, which binary serialization of this object graph requires.
    /// </summary>
    [Serializable]
    [SettingsSerializeAs(SettingsSerializeAs.Binary)]
    public class LoginData
    {
        /// <summary>
        /// Each JsonProperty name is the key used in the JSON payload. Renaming the C# property
        /// leaves JSON binding unchanged, but changing a PropertyName changes which key is read and
        /// written.
        /// </summary>
        [JsonProperty(PropertyName = "id")]
        public string ID {
            get;
            set;
        }

        [JsonProperty(PropertyName = "first_name")]
        public string FirstName {
            get;
            set;
        }

        [JsonProperty(PropertyName = "last_name")]
        public string LastName {
            get;
            set;
        }

        [JsonProperty(PropertyName = "email")]
        public string Email {
            get;
            set;
        }

        [JsonProperty(PropertyName = "vpnpassword")]
        public string VPNPassword {
            get;
            set;
        }

        [JsonProperty(PropertyName = "security_token")]
        public string SecurityToken {
            get;
            set;
        }

        /// <summary>
        /// The trial end and trial flag are kept as the raw text received. Nothing here parses them
        /// into a date or a boolean, so callers must interpret the strings themselves.
        /// </summary>
        [JsonProperty(PropertyName = "trial_end")]
        public string TrialEnd {
            get;
            set;
        }

        [JsonProperty(PropertyName = "in_trial")]
        public string InTrial {
            get;
            set;
        }

        /// <summary>
        /// Unlike the scalar fields, the nested objects and PlanNames can be null when set through
        /// the full constructor or assigned directly. ToXml then omits their sections.
        /// </summary>
        [JsonProperty(PropertyName = "product_access")]
        public ProductAccess ProductAccess {
            get;
            set;
        }

        [JsonProperty(PropertyName = "product_addons")]
        public ProductAddons ProductAddons {
            get;
            set;
        }

        [JsonProperty(PropertyName = "plan_names")]
        public string[] PlanNames {
            get;
            set;
        }

        /// <summary>
        /// Json.NET uses this public parameterless constructor when deserializing, so a key missing
        /// from the JSON keeps the value from SetDefaults instead of being null.
        /// </summary>
        public LoginData()
        {
            SetDefaults();
        }

        /// <summary>
        /// Parses text in the form ToXml produces. An absent scalar element becomes an empty
        /// string, an absent nested section becomes a fresh object with all-null values, and absent
        /// plan names become an empty array, so a successful parse leaves no property null.
        /// </summary>
        public LoginData(string xml)
        {
            try
            {
                //Create new xml document
                string cleanXml = xml;
                // Text that already starts with a declaration is loaded as is; otherwise one is
                // prepended, which is how ToXml output, written without one, is accepted. A null
                // argument throws here and ends in the catch block with defaults.
                if (!cleanXml.StartsWith("<?xml"))
                {
                    cleanXml = "<?xml version=\"1.0\" encoding=\"utf-8\"?>" + Environment.NewLine + xml;
                }
                XmlDocument loginXml = new XmlDocument();
                // With no resolver, LoadXml does not fetch external DTDs or entities that the text
                // refers to.
                loginXml.XmlResolver = null;
                // Malformed text throws an XmlException, which the catch block below handles.
                loginXml.LoadXml(cleanXml);

                //Get data
                XmlNode xmlData = loginXml.SelectSingleNode("Data");
                // Selecting Data from the document matches only a root element named Data. Any
                // other root loads without error but leads to SetDefaults below.
                if (xmlData != null)
                {
                    // Every scalar below follows the same pattern: the element's InnerText when
                    // the element is present, which is an empty string for an empty element,
                    // otherwise String.Empty. Absent and empty elements therefore look the same
                    // afterwards.
                    XmlNode xmlNode = xmlData.SelectSingleNode("ID");
                    if (xmlNode != null)
                    {
                        ID = xmlNode.InnerText;
                    }
                    else
                    {
                        ID = String.Empty;
                    }

                    xmlNode = xmlData.SelectSingleNode("FirstName");
                    if (xmlNode != null)
                    {
                        FirstName = xmlNode.InnerText;
                    }
                    else
                    {
                        FirstName = String.Empty;
                    }

                    xmlNode = xmlData.SelectSingleNode("LastName");
                    if (xmlNode != null)
                    {
                        LastName = xmlNode.InnerText;
                    }
                    else
                    {
                        LastName = String.Empty;
                    }

                    xmlNode = xmlData.SelectSingleNode("Email");
                    if (xmlNode != null)
                    {
                        Email = xmlNode.InnerText;
                    }
                    else
                    {
                        Email = String.Empty;
                    }

                    xmlNode = xmlData.SelectSingleNode("VPNPassword");
                    if (xmlNode != null)
                    {
                        VPNPassword = xmlNode.InnerText;
                    }
                    else
                    {
                        VPNPassword = String.Empty;
                    }

                    xmlNode = xmlData.SelectSingleNode("SecurityToken");
                    if (xmlNode != null)
                    {
                        SecurityToken = xmlNode.InnerText;
                    }
                    else
                    {
                        SecurityToken = String.Empty;
                    }

                    xmlNode = xmlData.SelectSingleNode("TrialEnd");
                    if (xmlNode != null)
                    {
                        TrialEnd = xmlNode.InnerText;
                    }
                    else
                    {
                        TrialEnd = String.Empty;
                    }

                    xmlNode = xmlData.SelectSingleNode("InTrial");
                    if (xmlNode != null)
                    {
                        InTrial = xmlNode.InnerText;
                    }
                    else
                    {
                        InTrial = String.Empty;
                    }

                    //Product Access
                    this.ProductAccess = new ProductAccess();
                    // The ProductAccess object was just replaced, so if this element is absent all
                    // six values stay null. When it is present, each missing child is set to null
                    // explicitly, matching the constructor default.
                    xmlNode = xmlData.SelectSingleNode("ProductAccess");
                    if (xmlNode != null)
                    {
                        // XML child names differ from the property names: IdentiSafeBasic and
                        // IdentiSafePlus fill PrivacyBasic and PrivacyPlus, the same names ToXml
                        // writes.
                        XmlNode xmlAccess = xmlNode.SelectSingleNode("VPN");
                        if (xmlAccess != null)
                        {
                            // Element text is converted by the shared Universal.ToInt32 helper
                            // with an empty second argument before being stored. Every integer in
                            // this constructor goes through the same call.
                            this.ProductAccess.VPN = RensaRix.Shared.Universal.ToInt32(xmlAccess.InnerText, "");
                        }
                        else
                        {
                            this.ProductAccess.VPN = null;
                        }

                        xmlAccess = xmlNode.SelectSingleNode("IdentiSafeBasic");
                        if (xmlAccess != null)
                        {
                            this.ProductAccess.PrivacyBasic = RensaRix.Shared.Universal.ToInt32(xmlAccess.InnerText, "");
                        }
                        else
                        {
                            this.ProductAccess.PrivacyBasic = null;
                        }

                        xmlAccess = xmlNode.SelectSingleNode("IdentiSafePlus");
                        if (xmlAccess != null)
                        {
                            this.ProductAccess.PrivacyPlus = RensaRix.Shared.Universal.ToInt32(xmlAccess.InnerText, "");
                        }
                        else
                        {
                            this.ProductAccess.PrivacyPlus = null;
                        }

                        xmlAccess = xmlNode.SelectSingleNode("MaxPerformanceBasic");
                        if (xmlAccess != null)
                        {
                            this.ProductAccess.MaxPerformanceBasic = RensaRix.Shared.Universal.ToInt32(xmlAccess.InnerText, "");
                        }
                        else
                        {
                            this.ProductAccess.MaxPerformanceBasic = null;
                        }

                        xmlAccess = xmlNode.SelectSingleNode("MaxPerformancePlus");
                        if (xmlAccess != null)
                        {
                            this.ProductAccess.MaxPerformancePlus = RensaRix.Shared.Universal.ToInt32(xmlAccess.InnerText, "");
                        }
                        else
                        {
                            this.ProductAccess.MaxPerformancePlus = null;
                        }

                        xmlAccess = xmlNode.SelectSingleNode("Everything");
                        if (xmlAccess != null)
                        {
                            this.ProductAccess.Everything = RensaRix.Shared.Universal.ToInt32(xmlAccess.InnerText, "");
                        }
                        else
                        {
                            this.ProductAccess.Everything = null;
                        }
                    }

                    // Plans is read after ProductAccess, so any plan element found here overwrites
                    // the value set above. It writes only VPN, PrivacyBasic, PrivacyPlus and
                    // Everything; MaxPerformanceBasic and MaxPerformancePlus come only from
                    // ProductAccess.
                    xmlNode = xmlData.SelectSingleNode("Plans");
                    if (xmlNode != null)
                    {
                        // All six Family and Individual elements write the same VPN property, and
                        // absent ones leave it untouched, so the last element present in this
                        // order wins. For example, with Family_6Months and Individual_1Month both
                        // present, VPN ends up with Individual_1Month's value.
                        XmlNode xmlAccess = xmlNode.SelectSingleNode("Family_1Month");
                        if (xmlAccess != null)
                        {
                            this.ProductAccess.VPN = RensaRix.Shared.Universal.ToInt32(xmlAccess.InnerText, "");
                        }

                        xmlAccess = xmlNode.SelectSingleNode("Family_6Months");
                        if (xmlAccess != null)
                        {
                            this.ProductAccess.VPN = RensaRix.Shared.Universal.ToInt32(xmlAccess.InnerText, "");
                        }

                        xmlAccess = xmlNode.SelectSingleNode("Family_12Months");
                        if (xmlAccess != null)
                        {
                            this.ProductAccess.VPN = RensaRix.Shared.Universal.ToInt32(xmlAccess.InnerText, "");
                        }

                        xmlAccess = xmlNode.SelectSingleNode("Individual_1Month");
                        if (xmlAccess != null)
                        {
                            this.ProductAccess.VPN = RensaRix.Shared.Universal.ToInt32(xmlAccess.InnerText, "");
                        }

                        xmlAccess = xmlNode.SelectSingleNode("Individual_6Months");
                        if (xmlAccess != null)
                        {
                            this.ProductAccess.VPN = RensaRix.Shared.Universal.ToInt32(xmlAccess.InnerText, "");
                        }

                        xmlAccess = xmlNode.SelectSingleNode("Individual_12Months");
                        if (xmlAccess != null)
                        {
                            this.ProductAccess.VPN = RensaRix.Shared.Universal.ToInt32(xmlAccess.InnerText, "");
                        }

                        // In the same way the _Individual element, read second, wins over _Family
                        // for PrivacyBasic, and the same holds for PrivacyPlus below.
                        xmlAccess = xmlNode.SelectSingleNode("IdentiSafeBasic_Family");
                        if (xmlAccess != null)
                        {
                            this.ProductAccess.PrivacyBasic = RensaRix.Shared.Universal.ToInt32(xmlAccess.InnerText, "");
                        }

                        xmlAccess = xmlNode.SelectSingleNode("IdentiSafeBasic_Individual");
                        if (xmlAccess != null)
                        {
                            this.ProductAccess.PrivacyBasic = RensaRix.Shared.Universal.ToInt32(xmlAccess.InnerText, "");
                        }

                        xmlAccess = xmlNode.SelectSingleNode("IdentiSafePlus_Family");
                        if (xmlAccess != null)
                        {
                            this.ProductAccess.PrivacyPlus = RensaRix.Shared.Universal.ToInt32(xmlAccess.InnerText, "");
                        }

                        xmlAccess = xmlNode.SelectSingleNode("IdentiSafePlus_Individual");
                        if (xmlAccess != null)
                        {
                            this.ProductAccess.PrivacyPlus = RensaRix.Shared.Universal.ToInt32(xmlAccess.InnerText, "");
                        }

                        // VIP_12Months is read after VIP_1Month, so it decides Everything when
                        // both exist.
                        xmlAccess = xmlNode.SelectSingleNode("VIP_1Month");
                        if (xmlAccess != null)
                        {
                            this.ProductAccess.Everything = RensaRix.Shared.Universal.ToInt32(xmlAccess.InnerText, "");
                        }

                        xmlAccess = xmlNode.SelectSingleNode("VIP_12Months");
                        if (xmlAccess != null)
                        {
                            this.ProductAccess.Everything = RensaRix.Shared.Universal.ToInt32(xmlAccess.InnerText, "");
                        }
                    }

                    //Product Addons
                    this.ProductAddons = new ProductAddons();
                    // Same pattern as ProductAccess: the fresh ProductAddons keeps all-null values
                    // when this element is absent, and each missing child is set to null.
                    xmlNode = xmlData.SelectSingleNode("ProductAddons");
                    if (xmlNode != null)
                    {
                        XmlNode xmlAddon = xmlNode.SelectSingleNode("MonthlyMaintenance");
                        if (xmlAddon != null)
                        {
                            this.ProductAddons.MonthlyMaintenance = RensaRix.Shared.Universal.ToInt32(xmlAddon.InnerText, "");
                        }
                        else
                        {
                            this.ProductAddons.MonthlyMaintenance = null;
                        }

                        xmlAddon = xmlNode.SelectSingleNode("UnrestrictedStreaming");
                        if (xmlAddon != null)
                        {
                            this.ProductAddons.UnrestrictedStreaming = RensaRix.Shared.Universal.ToInt32(xmlAddon.InnerText, "");
                        }
                        else
                        {
                            this.ProductAddons.UnrestrictedStreaming = null;
                        }

                        xmlAddon = xmlNode.SelectSingleNode("ProtectionPlus");
                        if (xmlAddon != null)
                        {
                            this.ProductAddons.ProtectionPlus = RensaRix.Shared.Universal.ToInt32(xmlAddon.InnerText, "");
                        }
                        else
                        {
                            this.ProductAddons.ProtectionPlus = null;
                        }

                        xmlAddon = xmlNode.SelectSingleNode("PremiumPhoneSupport");
                        if (xmlAddon != null)
                        {
                            this.ProductAddons.PremiumPhoneSupport = RensaRix.Shared.Universal.ToInt32(xmlAddon.InnerText, "");
                        }
                        else
                        {
                            this.ProductAddons.PremiumPhoneSupport = null;
                        }

                        xmlAddon = xmlNode.SelectSingleNode("IdentiSafeBasic");
                        if (xmlAddon != null)
                        {
                            this.ProductAddons.PrivacyBasic = RensaRix.Shared.Universal.ToInt32(xmlAddon.InnerText, "");
                        }
                        else
                        {
                            this.ProductAddons.PrivacyBasic = null;
                        }

                        xmlAddon = xmlNode.SelectSingleNode("IdentiSafePlus");
                        if (xmlAddon != null)
                        {
                            this.ProductAddons.PrivacyPlus = RensaRix.Shared.Universal.ToInt32(xmlAddon.InnerText, "");
                        }
                        else
                        {
                            this.ProductAddons.PrivacyPlus = null;
                        }
                    }

                    // Addons is read after ProductAddons and uses the same child names, so a value
                    // here replaces the one read there. Children absent from Addons keep the
                    // earlier value rather than being cleared.
                    xmlNode = xmlData.SelectSingleNode("Addons");
                    if (xmlNode != null)
                    {
                        XmlNode xmlAddon = xmlNode.SelectSingleNode("MonthlyMaintenance");
                        if (xmlAddon != null)
                        {
                            this.ProductAddons.MonthlyMaintenance = RensaRix.Shared.Universal.ToInt32(xmlAddon.InnerText, "");
                        }

                        xmlAddon = xmlNode.SelectSingleNode("UnrestrictedStreaming");
                        if (xmlAddon != null)
                        {
                            this.ProductAddons.UnrestrictedStreaming = RensaRix.Shared.Universal.ToInt32(xmlAddon.InnerText, "");
                        }

                        xmlAddon = xmlNode.SelectSingleNode("ProtectionPlus");
                        if (xmlAddon != null)
                        {
                            this.ProductAddons.ProtectionPlus = RensaRix.Shared.Universal.ToInt32(xmlAddon.InnerText, "");
                        }

                        xmlAddon = xmlNode.SelectSingleNode("PremiumPhoneSupport");
                        if (xmlAddon != null)
                        {
                            this.ProductAddons.PremiumPhoneSupport = RensaRix.Shared.Universal.ToInt32(xmlAddon.InnerText, "");
                        }

                        xmlAddon = xmlNode.SelectSingleNode("IdentiSafeBasic");
                        if (xmlAddon != null)
                        {
                            this.ProductAddons.PrivacyBasic = RensaRix.Shared.Universal.ToInt32(xmlAddon.InnerText, "");
                        }

                        xmlAddon = xmlNode.SelectSingleNode("IdentiSafePlus");
                        if (xmlAddon != null)
                        {
                            this.ProductAddons.PrivacyPlus = RensaRix.Shared.Universal.ToInt32(xmlAddon.InnerText, "");
                        }
                    }

                    //Plan Names
                    List<string> planNames = new List<string>();
                    // Plan names come from child elements named string, the form ToXml writes. An
                    // absent PlanNames element gives an empty array.
                    xmlNode = xmlData.SelectSingleNode("PlanNames");
                    if (xmlNode != null)
                    {
                        // Children with any other name are ignored, and names keep their document
                        // order in the array.
                        foreach (XmlNode xmlPlanName in xmlNode.SelectNodes("string"))
                        {
                            planNames.Add(xmlPlanName.InnerText);
                        }
                    }
                    PlanNames = planNames.ToArray();
                }
                else
                {
                    // A document without a Data root yields the same empty state as the
                    // parameterless constructor.
                    SetDefaults();
                }
            }
            catch (System.Exception ex)
            {
                // The exception is logged and not rethrown, so the only visible sign of a failed
                // parse is the default values.
                Global.LogEvent(GetType(), ex, false, true, true, ".ctor");
                // SetDefaults overwrites every property, discarding fields already read before the
                // failure, so the object is not left half-filled.
                SetDefaults();
            }
        }

        /// <summary>
        /// Stores each argument as given with no null checks. The nested objects and the array are
        /// the caller's own instances, and nulls stay null, unlike the other two constructors.
        /// </summary>
        public LoginData(string id, string firstName, string lastName, string email, string vpnPassword, string securityToken, string trialEnd, string inTrial, ProductAccess productAccess, ProductAddons productAddons, string[] planNames)
        {
            ID = id;
            FirstName = firstName;
            LastName = lastName;
            Email = email;
            VPNPassword = vpnPassword;
            SecurityToken = securityToken;
            TrialEnd = trialEnd;
            InTrial = inTrial;
            ProductAccess = productAccess;
            ProductAddons = productAddons;
            PlanNames = planNames;
        }

        /// <summary>
        /// Resets every property to an empty value: empty strings, new nested objects whose values
        /// are all null, and a zero-length plan array. The parameterless and XML constructors both
        /// rely on it, and callers can also use it to clear an existing instance.
        /// </summary>
        public void SetDefaults()
        {
            ID = string.Empty;
            FirstName = string.Empty;
            LastName = string.Empty;
            Email = string.Empty;
            VPNPassword = string.Empty;
            SecurityToken = string.Empty;
            TrialEnd = string.Empty;
            InTrial = string.Empty;
            ProductAccess = new ProductAccess();
            ProductAddons = new ProductAddons();
            PlanNames = new string[0];
        }

        /// <summary>
        /// Builds the XML by string concatenation, one element per line, indented two spaces per
        /// level, with no XML declaration. Scalars always produce an element, even when empty; the
        /// nested sections and PlanNames are skipped when null.
        /// </summary>
        public string ToXml()
        {
            string xml = "<Data>" + Environment.NewLine;
            // SecurityElement.Escape replaces <, >, &, " and ' with entity references, so text
            // such as a password containing & stays well-formed and reads back unchanged through
            // InnerText.
            xml = xml + "  <ID>" + SecurityElement.Escape(this.ID) + "</ID>" + Environment.NewLine;
            xml = xml + "  <FirstName>" + SecurityElement.Escape(this.FirstName) + "</FirstName>" + Environment.NewLine;
            xml = xml + "  <LastName>" + SecurityElement.Escape(this.LastName) + "</LastName>" + Environment.NewLine;
            xml = xml + "  <Email>" + SecurityElement.Escape(this.Email) + "</Email>" + Environment.NewLine;
            xml = xml + "  <VPNPassword>" + SecurityElement.Escape(this.VPNPassword) + "</VPNPassword>" + Environment.NewLine;
            xml = xml + "  <SecurityToken>" + SecurityElement.Escape(this.SecurityToken) + "</SecurityToken>" + Environment.NewLine;
            xml = xml + "  <TrialEnd>" + SecurityElement.Escape(this.TrialEnd) + "</TrialEnd>" + Environment.NewLine;
            xml = xml + "  <InTrial>" + SecurityElement.Escape(this.InTrial) + "</InTrial>" + Environment.NewLine;
            if (this.ProductAccess != null)
            {
                xml = xml + "  <ProductAccess>" + Environment.NewLine;
                // Integer values are written with the shared Universal.ToString helper and are not
                // passed through Escape.
                xml = xml + "    <VPN>" + RensaRix.Shared.Universal.ToString(this.ProductAccess.VPN, "") + "</VPN>" + Environment.NewLine;
                // PrivacyBasic and PrivacyPlus are written as IdentiSafeBasic and IdentiSafePlus,
                // the names the XML constructor reads them back from.
                xml = xml + "    <IdentiSafeBasic>" + RensaRix.Shared.Universal.ToString(this.ProductAccess.PrivacyBasic, "") + "</IdentiSafeBasic>" + Environment.NewLine;
                xml = xml + "    <IdentiSafePlus>" + RensaRix.Shared.Universal.ToString(this.ProductAccess.PrivacyPlus, "") + "</IdentiSafePlus>" + Environment.NewLine;
                xml = xml + "    <MaxPerformanceBasic>" + RensaRix.Shared.Universal.ToString(this.ProductAccess.MaxPerformanceBasic, "") + "</MaxPerformanceBasic>" + Environment.NewLine;
                xml = xml + "    <MaxPerformancePlus>" + RensaRix.Shared.Universal.ToString(this.ProductAccess.MaxPerformancePlus, "") + "</MaxPerformancePlus>" + Environment.NewLine;
                xml = xml + "    <Everything>" + RensaRix.Shared.Universal.ToString(this.ProductAccess.Everything, "") + "</Everything>" + Environment.NewLine;
                xml = xml + "  </ProductAccess>" + Environment.NewLine;
            }
            // A null ProductAddons omits this section. Reading the output back then gives a fresh
            // ProductAddons with all-null values, so null does not survive a round trip.
            if (this.ProductAddons != null)
            {
                xml = xml + "  <ProductAddons>" + Environment.NewLine;
                xml = xml + "    <MonthlyMaintenance>" + RensaRix.Shared.Universal.ToString(this.ProductAddons.MonthlyMaintenance, "") + "</MonthlyMaintenance>" + Environment.NewLine;
                xml = xml + "    <UnrestrictedStreaming>" + RensaRix.Shared.Universal.ToString(this.ProductAddons.UnrestrictedStreaming, "") + "</UnrestrictedStreaming>" + Environment.NewLine;
                xml = xml + "    <ProtectionPlus>" + RensaRix.Shared.Universal.ToString(this.ProductAddons.ProtectionPlus, "") + "</ProtectionPlus>" + Environment.NewLine;
                xml = xml + "    <PremiumPhoneSupport>" + RensaRix.Shared.Universal.ToString(this.ProductAddons.PremiumPhoneSupport, "") + "</PremiumPhoneSupport>" + Environment.NewLine;
                xml = xml + "    <IdentiSafeBasic>" + RensaRix.Shared.Universal.ToString(this.ProductAddons.PrivacyBasic, "") + "</IdentiSafeBasic>" + Environment.NewLine;
                xml = xml + "    <IdentiSafePlus>" + RensaRix.Shared.Universal.ToString(this.ProductAddons.PrivacyPlus, "") + "</IdentiSafePlus>" + Environment.NewLine;
                xml = xml + "  </ProductAddons>" + Environment.NewLine;
            }
            // Null PlanNames omits the section, which reads back as an empty array. An empty array
            // writes an empty PlanNames element with the same result.
            if (this.PlanNames != null)
            {
                xml = xml + "  <PlanNames>" + Environment.NewLine;
                foreach (string planName in this.PlanNames)
                {
                    // Each name becomes a string element, matching the child name the constructor
                    // selects.
                    xml = xml + "    <string>" + SecurityElement.Escape(planName) + "</string>" + Environment.NewLine;
                }
                xml = xml + "  </PlanNames>" + Environment.NewLine;
            }
            xml = xml + "</Data>" + Environment.NewLine;
            // The returned text has no declaration; passing it to the XML constructor still works
            // because that constructor adds one.
            return xml;
        }
    }
}
