// STAND-IN, not part of the product: the account/billing backend, the helpdesk ticket API and the Sentry user-feedback
// API cannot be had here, so this small HTTP server on 127.0.0.1 answers for all three in runs and tests.
//
//   mono Backend.exe PORT [DATA.json] [RECEIVED.jsonl]
//
// DATA (default: data.json beside this program) holds the accounts and VPN servers; RECEIVED (default:
// received.jsonl beside this program) gets one JSON line for each ticket, event, feedback, "SMS" and "e-mail" sent.
//   POST /graphql              {operationName, query, variables}; the operation is chosen by operationName (the query
//                              text is not parsed: every field is answered). Signed-in operations need the header
//                              "Authorization: Bearer TOKEN" with the token login gave. The reply is
//                              {"data": {OPERATION: ...}} or {"data": null, "errors": [{"message", "extensions": {"code"}}]}.
//   POST /api/v2/tickets       a helpdesk ticket: Basic auth "KEY:X" with the data's helpdeskKey; email, subject,
//                              description, priority and status are required.
//   POST .../user-feedback/    Sentry user feedback: "Authorization: DSN https://KEY@..." with the data's sentryKey;
//                              event_id, email and comments are required.
//   POST .../store/            a Sentry event, with the same DSN; a message is required. The reply is {"id": NEW ID}.
//   POST /billing              {email, status}: a test's own call sets an account's subscription status (ACTIVE,
//                              IN_TRIAL, NON_RENEWING, CANCELLED...; any other word removes it). Every account is
//                              unpaid (no subscription, no product available) until then.
//   GET  /download/NAME        a file of the folder download/ beside the data file.
// Passwords, unknown e-mails and 2FA codes (TOTP of the account's secret, or the code last sent by "SMS") are checked.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Backend
{
	public class Program
	{
		private class Fault : Exception
		{
			public readonly string Code;
			public Fault(string code, string message) : base(message) { Code = code; }
		}

		private static readonly string[] Paid = { "IN_TRIAL", "ACTIVE", "NON_RENEWING" };
		private readonly JObject p_Data;
		private readonly string p_DataFolder;
		private readonly string p_Received;
		private readonly Dictionary<string, JObject> p_Sessions = new Dictionary<string, JObject>();
		private readonly Dictionary<string, JObject> p_Billing = new Dictionary<string, JObject>();
		private readonly Dictionary<string, JObject> p_Keys = new Dictionary<string, JObject>();
		private readonly Dictionary<string, Tuple<string, DateTime>> p_SMSCodes = new Dictionary<string, Tuple<string, DateTime>>();
		private readonly HttpListener p_Listener = new HttpListener();
		private int p_Tickets;

		public static void Main(string[] args)
		{
			string data = args.Length > 1 ? args[1] : Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "data.json");
			Program program = new Program(int.Parse(args[0]), data, args.Length > 2 ? args[2] : Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "received.jsonl"));
			Console.WriteLine($"Backend stand-in on http://127.0.0.1:{args[0]}/, data {data}, received {Path.GetFullPath(program.p_Received)}");
			program.Serve();
		}

		public Program(int port, string dataFile, string receivedFile)
		{
			p_Data = JObject.Parse(File.ReadAllText(dataFile));
			p_DataFolder = Path.GetDirectoryName(Path.GetFullPath(dataFile));
			p_Received = receivedFile;
			p_Listener.Prefixes.Add($"http://127.0.0.1:{port}/");
			p_Listener.Start();
		}

		/// <summary>
		/// Answers requests one at a time until the listener is stopped.
		/// </summary>
		public void Serve()
		{
			while (p_Listener.IsListening)
			{
				HttpListenerContext context;
				try { context = p_Listener.GetContext(); }
				catch (HttpListenerException) { return; }
				catch (ObjectDisposedException) { return; }
				int status = 200;
				string reply;
				try
				{
					string body = new StreamReader(context.Request.InputStream, Encoding.UTF8).ReadToEnd();
					string path = context.Request.Url.AbsolutePath;
					string authorization = context.Request.Headers["Authorization"] ?? "";
					if (path == "/graphql")
					{
						reply = GraphQL(JObject.Parse(body), authorization, context.Request.RemoteEndPoint.Address.ToString());
					}
					else if (path == "/api/v2/tickets")
					{
						reply = Ticket(JObject.Parse(body), authorization, ref status);
					}
					else if (path.EndsWith("/user-feedback/"))
					{
						reply = Feedback(JObject.Parse(body), authorization, ref status);
					}
					else if (path.EndsWith("/store/"))
					{
						reply = Event(JObject.Parse(body), authorization, ref status);
					}
					else if (path == "/billing")
					{
						reply = Billing(JObject.Parse(body), ref status);
					}
					else if (path.StartsWith("/download/") && File.Exists(Path.Combine(p_DataFolder, "download", Path.GetFileName(path))))
					{
						byte[] file = File.ReadAllBytes(Path.Combine(p_DataFolder, "download", Path.GetFileName(path)));
						context.Response.OutputStream.Write(file, 0, file.Length);
						context.Response.Close();
						continue;
					}
					else
					{
						status = 404;
						reply = Message("Not found: " + path);
					}
				}
				catch (Exception ex)
				{
					status = 400;
					reply = Message(ex.Message);
				}
				Console.WriteLine($"{DateTime.Now:HH:mm:ss} {context.Request.HttpMethod} {context.Request.Url.AbsolutePath} -> {status}");
				byte[] bytes = Encoding.UTF8.GetBytes(reply);
				context.Response.StatusCode = status;
				context.Response.ContentType = "application/json";
				context.Response.OutputStream.Write(bytes, 0, bytes.Length);
				context.Response.Close();
			}
		}

		public void Stop()
		{
			p_Listener.Close();
		}

		private static string Message(string message)
		{
			return new JObject { ["message"] = message }.ToString(Formatting.None);
		}

		private void Keep(string kind, JObject item)
		{
			item.AddFirst(new JProperty("kind", kind));
			item.AddFirst(new JProperty("time", DateTime.Now));
			File.AppendAllText(p_Received, item.ToString(Formatting.None) + Environment.NewLine);
		}

		private string GraphQL(JObject request, string authorization, string remoteIp)
		{
			string operation = (string)request["operationName"];
			JObject variables = request["variables"] as JObject ?? new JObject();
			JObject session = null;
			if (authorization.StartsWith("Bearer ")) { p_Sessions.TryGetValue(authorization.Substring(7), out session); }
			try
			{
				JToken data = Operation(operation, variables, session, authorization.Substring(Math.Min(7, authorization.Length)), remoteIp);
				return new JObject { ["data"] = new JObject { [operation] = data } }.ToString(Formatting.None);
			}
			catch (Fault fault)
			{
				JObject error = new JObject { ["message"] = fault.Message, ["extensions"] = new JObject { ["code"] = fault.Code } };
				return new JObject { ["data"] = null, ["errors"] = new JArray(error) }.ToString(Formatting.None);
			}
		}

		private JObject Account(string email)
		{
			JObject account = p_Data["accounts"].Children<JObject>().FirstOrDefault(a => string.Equals((string)a["email"], email, StringComparison.OrdinalIgnoreCase));
			if (account == null) { throw new Fault("USER_NOT_FOUND", "No account with this e-mail: " + email); }
			return account;
		}

		private JToken Operation(string operation, JObject v, JObject session, string token, string remoteIp)
		{
			string[] open = { "login", "forgotPassword", "request2FASMS", "ipInfo", "app" };
			if (session == null && !open.Contains(operation)) { throw new Fault("UNAUTHENTICATED", "Not signed in"); }
			switch (operation)
			{
				case "login":
					return Login((string)v["email"], (string)v["password"], (string)v["token"]);
				case "me":
					return User(session);
				case "logout":
					p_Sessions.Remove(token);
					return true;
				case "forgotPassword":
					JObject forgotten = Account((string)v["email"]);
					Keep("email", new JObject { ["to"] = forgotten["email"], ["subject"] = "Reset your password", ["text"] = "Follow the link to choose a new password." });
					return true;
				case "enable2FA":
					if (string.IsNullOrEmpty((string)v["phoneNumber"]) || !((string)v["phoneNumber"] + (string)v["countryCode"]).All(char.IsDigit))
					{
						throw new Fault("BAD_USER_INPUT", "Phone number and country code must be digits");
					}
					session["phone"] = new JObject { ["phone_number"] = v["phoneNumber"], ["country_code"] = v["countryCode"] };
					if (string.IsNullOrEmpty((string)session["twoFactorSecret"])) { session["twoFactorSecret"] = NewSecret(); }
					return true;
				case "qrCode":
					if (string.IsNullOrEmpty((string)session["twoFactorSecret"])) { throw new Fault("TWO_FACTOR_NOT_SET", "2FA is not set up"); }
					return $"otpauth://totp/RensaRix:{session["email"]}?secret={session["twoFactorSecret"]}&issuer=RensaRix";
				case "verify2FA":
					if (string.IsNullOrEmpty((string)session["twoFactorSecret"])) { throw new Fault("TWO_FACTOR_NOT_SET", "2FA is not set up"); }
					if (!CodeValid(session, (string)v["token"])) { throw new Fault("TWO_FACTOR_INVALID", "Wrong 2FA code"); }
					session["twoFactorAuthEnabled"] = true;
					return true;
				case "request2FASMS":
					JObject texted = Account((string)v["email"]);
					if (!(bool)texted["twoFactorAuthEnabled"] || texted["phone"].Type == JTokenType.Null) { throw new Fault("TWO_FACTOR_NOT_SET", "2FA by SMS is not set up"); }
					string code = RandomNumberGenerator(1000000).ToString("D6");
					p_SMSCodes[(string)texted["email"]] = Tuple.Create(code, DateTime.Now.AddMinutes(5));
					string phone = $"+{texted["phone"]["country_code"]} {texted["phone"]["phone_number"]}";
					Keep("sms", new JObject { ["to"] = phone, ["text"] = "Your RensaRix code is " + code });
					return "SMS sent to " + new string('*', phone.Length - 4) + phone.Substring(phone.Length - 4);
				case "account":
					return AccountQL(session);
				case "servers":
					return p_Data["servers"];
				case "vpnAccess":
					return Access(session, (string)v["serverKey"], (string)v["device"]);
				case "updatePublicKey":
					string publicKey = (string)v["publicKey"];
					if (string.IsNullOrEmpty((string)v["device"]) || publicKey == null || Convert.FromBase64String(publicKey).Length != 32)
					{
						throw new Fault("BAD_USER_INPUT", "A device and a 32-byte base64 public key are required");
					}
					p_Keys[session["id"] + "/" + v["device"]] = new JObject { ["publicKey"] = publicKey, ["updated"] = DateTime.Now };
					return p_Keys[session["id"] + "/" + v["device"]];
				case "publicKey":
					p_Keys.TryGetValue(session["id"] + "/" + v["device"], out JObject key);
					return key;
				case "ipInfo":
					if (p_Data["clients"][remoteIp] == null) { throw new Fault("NOT_FOUND", "No location known for " + remoteIp); }
					return p_Data["clients"][remoteIp];
				case "app":
					JToken app = p_Data["apps"][(string)v["channel"] ?? "STABLE"];
					if (app == null) { throw new Fault("NOT_FOUND", "No such channel: " + v["channel"]); }
					return app;
				default:
					throw new Fault("BAD_REQUEST", "Unknown operation: " + operation);
			}
		}

		private JObject Login(string email, string password, string code)
		{
			if (string.IsNullOrEmpty(email) || string.IsNullOrEmpty(password)) { throw new Fault("BAD_USER_INPUT", "E-mail and password are required"); }
			JObject account;
			try { account = Account(email); }
			catch (Fault) { throw new Fault("INVALID_CREDENTIALS", "Unknown e-mail"); }
			if ((string)account["password"] != password) { throw new Fault("INVALID_CREDENTIALS", "Wrong password"); }
			if ((bool)account["twoFactorAuthEnabled"])
			{
				if (string.IsNullOrEmpty(code)) { throw new Fault("TWO_FACTOR_REQUIRED", "2FA code required"); }
				if (!CodeValid(account, code)) { throw new Fault("TWO_FACTOR_INVALID", "Wrong 2FA code"); }
			}
			string token = Guid.NewGuid().ToString("N") + Guid.NewGuid().ToString("N");
			p_Sessions[token] = account;
			return new JObject { ["token"] = token, ["user"] = User(account) };
		}

		private static JObject User(JObject account)
		{
			return new JObject
			{
				["id"] = account["id"], ["email"] = account["email"], ["name"] = account["firstName"] + " " + account["lastName"],
				["firstName"] = account["firstName"], ["lastName"] = account["lastName"], ["twoFactorAuthEnabled"] = account["twoFactorAuthEnabled"]
			};
		}

		private bool CodeValid(JObject account, string code)
		{
			long step = DateTimeOffset.UtcNow.ToUnixTimeSeconds() / 30;
			string secret = (string)account["twoFactorSecret"];
			if (!string.IsNullOrEmpty(secret) && new[] { step - 1, step, step + 1 }.Any(s => Totp(secret, s) == code)) { return true; }
			if (p_SMSCodes.TryGetValue((string)account["email"], out Tuple<string, DateTime> sms) && sms.Item1 == code && sms.Item2 > DateTime.Now)
			{
				p_SMSCodes.Remove((string)account["email"]);
				return true;
			}
			return false;
		}

		/// <summary>
		/// RFC 6238 code (HMAC-SHA1, 30 s steps, 6 digits) of a base32 secret.
		/// </summary>
		public static string Totp(string base32Secret, long step)
		{
			List<byte> key = new List<byte>();
			int buffer = 0, bits = 0;
			foreach (char c in base32Secret.TrimEnd('=').ToUpperInvariant())
			{
				buffer = (buffer << 5) | "ABCDEFGHIJKLMNOPQRSTUVWXYZ234567".IndexOf(c);
				bits += 5;
				if (bits >= 8) { key.Add((byte)(buffer >> (bits - 8))); bits -= 8; }
			}
			byte[] counter = BitConverter.GetBytes(step);
			if (BitConverter.IsLittleEndian) { Array.Reverse(counter); }
			byte[] hash = new HMACSHA1(key.ToArray()).ComputeHash(counter);
			int offset = hash[hash.Length - 1] & 15;
			int value = ((hash[offset] & 0x7f) << 24) | (hash[offset + 1] << 16) | (hash[offset + 2] << 8) | hash[offset + 3];
			return (value % 1000000).ToString("D6");
		}

		private static int RandomNumberGenerator(int below)
		{
			byte[] bytes = new byte[4];
			using (RNGCryptoServiceProvider random = new RNGCryptoServiceProvider()) { random.GetBytes(bytes); }
			return (int)(BitConverter.ToUInt32(bytes, 0) % below);
		}

		private static string NewSecret()
		{
			return new string(Enumerable.Range(0, 16).Select(i => "ABCDEFGHIJKLMNOPQRSTUVWXYZ234567"[RandomNumberGenerator(32)]).ToArray());
		}

		private bool IsPaid(JObject account)
		{
			return p_Billing.TryGetValue((string)account["email"], out JObject billing) && Paid.Contains((string)billing["status"]);
		}

		/// <summary>
		/// The account's usage, payment source and subscription as AccountQL has them: no subscription and no product
		/// available until billing sets one.
		/// </summary>
		private JObject AccountQL(JObject account)
		{
			JObject plan = (JObject)account["plan"];
			bool paid = IsPaid(account);
			int devices = p_Keys.Keys.Count(k => k.StartsWith(account["id"] + "/"));
			Func<string, bool, JObject> tracker = (name, available) =>
				new JObject { ["name"] = name, ["current"] = devices, ["available"] = available, ["limit"] = (int)plan["users"] };
			JObject usage = new JObject
			{
				["users"] = tracker("users", devices < (int)plan["users"]),
				["vpn"] = tracker("vpn", paid && (bool)plan["vpn"]),
				["vpnPlus"] = tracker("vpnPlus", paid && (bool)plan["vpnPlus"]),
				["identityProtection"] = tracker("identityProtection", paid && (bool)plan["identityProtection"]),
				["antivirus"] = tracker("antivirus", paid && (bool)plan["antivirus"])
			};
			usage["list"] = new JArray(usage.Properties().Where(p => p.Name != "users" && (bool)p.Value["available"]).Select(p => p.Name));
			JArray subscriptions = new JArray();
			if (p_Billing.TryGetValue((string)account["email"], out JObject billing))
			{
				DateTime since = (DateTime)billing["since"];
				int period = (int)plan["period"];
				DateTime end = (string)plan["periodUnit"] == "YEAR" ? since.AddYears(period) : (string)plan["periodUnit"] == "MONTH" ? since.AddMonths(period)
					: since.AddDays((string)plan["periodUnit"] == "WEEK" ? 7 * period : period);
				subscriptions.Add(new JObject
				{
					["status"] = billing["status"], ["currencyCode"] = plan["currency"], ["finalPrice"] = plan["price"],
					["nextBillingAt"] = (string)billing["status"] == "ACTIVE" || (string)billing["status"] == "IN_TRIAL" ? (JToken)end : null,
					["itemPrices"] = new JArray(new JObject { ["name"] = plan["name"], ["period"] = period, ["periodUnit"] = plan["periodUnit"] }),
					["period"] = new JObject { ["finish"] = end }
				});
			}
			JToken source = account["card"].Type == JTokenType.Null ? null : new JObject { ["type"] = "card", ["card"] = account["card"] };
			return new JObject
			{
				["id"] = account["id"], ["usage"] = usage, ["customer"] = new JObject { ["primaryPaymentSource"] = source },
				["addons"] = new JArray(), ["subscriptions"] = subscriptions
			};
		}

		/// <summary>
		/// The tunnel address of the device on the server: needs an enabled server, a paid VPN plan and the device's
		/// public key.
		/// </summary>
		private JObject Access(JObject account, string serverKey, string device)
		{
			JObject server = p_Data["servers"].Children<JObject>().FirstOrDefault(s => (string)s["key"] == serverKey && (bool)s["enabled"]);
			if (server == null) { throw new Fault("NOT_FOUND", "No enabled server " + serverKey); }
			if (!IsPaid(account) || !(bool)account["plan"]["vpn"]) { throw new Fault("SUBSCRIPTION_REQUIRED", "No active subscription with VPN"); }
			List<string> devices = p_Keys.Keys.ToList();
			int index = devices.IndexOf(account["id"] + "/" + device);
			if (index < 0) { throw new Fault("NO_PUBLIC_KEY", "No public key registered for this device"); }
			return new JObject { ["address"] = server["addressPrefix"] + (index + 2).ToString() + "/32", ["dns"] = server["dns"], ["server"] = server };
		}

		private string Ticket(JObject ticket, string authorization, ref int status)
		{
			string expected = "Basic " + Convert.ToBase64String(Encoding.ASCII.GetBytes(p_Data["helpdeskKey"] + ":X"));
			if (authorization != expected) { status = 401; return Message("Authentication failed"); }
			foreach (string field in new[] { "email", "subject", "description", "priority", "status" })
			{
				if (ticket[field] == null || string.IsNullOrWhiteSpace(ticket[field].ToString())) { status = 400; return Message("Missing field: " + field); }
			}
			ticket["id"] = ++p_Tickets;
			Keep("ticket", (JObject)ticket.DeepClone());
			status = 201;
			return ticket.ToString(Formatting.None);
		}

		private bool ValidDSN(string authorization, ref int status)
		{
			Uri dsn = null;
			if (!authorization.StartsWith("DSN ") || !Uri.TryCreate(authorization.Substring(4), UriKind.Absolute, out dsn) || dsn.UserInfo != (string)p_Data["sentryKey"])
			{
				status = 401;
				return false;
			}
			return true;
		}

		private string Event(JObject sentryEvent, string authorization, ref int status)
		{
			if (!ValidDSN(authorization, ref status)) { return Message("Invalid DSN"); }
			if (string.IsNullOrWhiteSpace((string)sentryEvent["message"])) { status = 400; return Message("Missing field: message"); }
			sentryEvent["id"] = Guid.NewGuid().ToString("N");
			Keep("event", (JObject)sentryEvent.DeepClone());
			return new JObject { ["id"] = sentryEvent["id"] }.ToString(Formatting.None);
		}

		private string Feedback(JObject feedback, string authorization, ref int status)
		{
			if (!ValidDSN(authorization, ref status)) { return Message("Invalid DSN"); }
			foreach (string field in new[] { "event_id", "email", "comments" })
			{
				if (string.IsNullOrWhiteSpace((string)feedback[field])) { status = 400; return Message("Missing field: " + field); }
			}
			Keep("feedback", (JObject)feedback.DeepClone());
			return feedback.ToString(Formatting.None);
		}

		private string Billing(JObject request, ref int status)
		{
			JObject account = Account((string)request["email"]);
			p_Billing.Remove((string)account["email"]);
			if (new[] { "FUTURE", "IN_TRIAL", "ACTIVE", "NON_RENEWING", "PAUSED", "CANCELLED" }.Contains((string)request["status"]))
			{
				p_Billing[(string)account["email"]] = new JObject { ["status"] = request["status"], ["since"] = DateTime.Now };
			}
			return AccountQL(account).ToString(Formatting.None);
		}
	}
}
