using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using BelneDor.Backend;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using RensaRix.Shared;
using Xunit;

namespace RensaRix.Tests
{
	/// <summary>
	/// The backend stand-in (in this process, on a free port of 127.0.0.1) and BelneDor.exe pointed at it.
	/// </summary>
	public sealed class AccountFixture : IDisposable
	{
		public readonly string Url;
		public readonly string Received = Path.Combine(Path.GetTempPath(), "RensaRix.Tests." + Guid.NewGuid().ToString("N") + ".jsonl");
		private readonly global::Backend.Program p_StandIn;
		private readonly Process p_Service;
		public readonly Communicator UI = new Communicator("UI-Service", "Service-UI");

		public AccountFixture()
		{
			p_StandIn = StartStandIn(Received, out Url);
			File.Delete(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "BelneDor.settings.json"));
			UI.StartComms();
			p_Service = ServiceTests.StartService("BackendURL=" + Url + "graphql");
		}

		internal static global::Backend.Program StartStandIn(string received, out string url, string data = null)
		{
			TcpListener free = new TcpListener(IPAddress.Loopback, 0);
			free.Start();
			int port = ((IPEndPoint)free.LocalEndpoint).Port;
			free.Stop();
			global::Backend.Program standIn = new global::Backend.Program(port, data ?? Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "data.json"), received);
			new Thread(standIn.Serve) { IsBackground = true }.Start();
			url = $"http://127.0.0.1:{port}/";
			return standIn;
		}

		/// <summary>
		/// The items of a kind the stand-in kept.
		/// </summary>
		internal static List<JObject> Kept(string received, string kind)
		{
			return File.Exists(received) ? File.ReadAllLines(received).Select(JObject.Parse).Where(item => (string)item["kind"] == kind).ToList() : new List<JObject>();
		}

		public ServiceResponse<StatusCodes, T> Send<T>(CommandIDs commandID, string info, bool success = true)
		{
			Command reply = UI.SendCommand(commandID, ResponseIDs.Standby_SuccessFail, info, 20).Result;
			Assert.Equal(success ? ResponseIDs.Response1 : ResponseIDs.Response2, reply.ResponseID);
			return JsonConvert.DeserializeObject<ServiceResponse<StatusCodes, T>>(reply.Info);
		}

		public LoginDataQL Login(string email, string password, string code = null)
		{
			Credentials credentials = new Credentials { username = email, password = password, two_fa_token = code };
			return Send<LoginDataQL>(CommandIDs.Login, JsonConvert.SerializeObject(credentials)).Data;
		}

		public void Dispose()
		{
			ServiceTests.StopService(p_Service);
			UI.StopComms();
			p_StandIn.Stop();
			File.Delete(Received);
		}
	}

	[Collection("Communicator")]
	public class AccountTests : IClassFixture<AccountFixture>
	{
		private readonly AccountFixture p_Fixture;

		public AccountTests(AccountFixture fixture)
		{
			p_Fixture = fixture;
		}

		private StatusCodes FailedLogin(string email, string password, string code = null)
		{
			Credentials credentials = new Credentials { username = email, password = password, two_fa_token = code };
			ServiceResponse<StatusCodes, LoginDataQL> reply = p_Fixture.Send<LoginDataQL>(CommandIDs.Login, JsonConvert.SerializeObject(credentials), false);
			Assert.Null(reply.Data);
			return reply.Errors.Single().Status;
		}

		// Wrong password, unknown e-mail and an empty field are refused; the right password signs in, the kept session
		// signs in again ("stay signed in") until Logout.
		[Fact]
		public void SignInChecksThePasswordAndKeepsTheSession()
		{
			Assert.Equal(StatusCodes.Login_Failed_Username_Password_mismatch, FailedLogin("alice@example.com", "wrong-pass"));
			Assert.Equal(StatusCodes.Login_Failed_Username_Password_mismatch, FailedLogin("nobody@example.com", "alice-pass-1"));
			Assert.Equal(StatusCodes.Login_Failed, FailedLogin("alice@example.com", ""));
			LoginDataQL alice = p_Fixture.Login("alice@example.com", "alice-pass-1");
			Assert.Equal("1001", alice.Id);
			Assert.Equal("Alice Archer", alice.Name);

			Assert.Equal("1001", p_Fixture.Send<LoginDataQL>(CommandIDs.AutoLogin, JsonConvert.SerializeObject(alice)).Data.Id);
			Assert.Equal(StatusCodes.Logout_Success, p_Fixture.Send<string>(CommandIDs.Logout, "").Status);
			Assert.Equal(StatusCodes.Auto_Login_Failed, p_Fixture.Send<LoginDataQL>(CommandIDs.AutoLogin, JsonConvert.SerializeObject(alice), false).Status);
			Assert.Equal(StatusCodes.Unauthorized_Request, p_Fixture.Send<LoginDataQL>(CommandIDs.CurrentUserDetails, "", false).Status);
		}

		// A 2FA account needs its code: none or a wrong one is refused, the code the stand-in sent by "SMS" signs in.
		[Fact]
		public void TwoFactorSignInNeedsTheRightCode()
		{
			Assert.Equal(StatusCodes.Login_Failed_2FA_Authentication_Failed, FailedLogin("bob@example.com", "bob-pass-22"));
			Assert.Equal(StatusCodes.Login_Failed_2FA_Authentication_Failed, FailedLogin("bob@example.com", "bob-pass-22", "000000"));
			p_Fixture.Send<string>(CommandIDs.Request2FASMS, "bob@example.com");
			string code = ((string)AccountFixture.Kept(p_Fixture.Received, "sms").Last()["text"]).Split(' ').Last();
			Assert.True(p_Fixture.Login("bob@example.com", "bob-pass-22", code).TwoFactorAuthEnabled);
		}

		// Billing is unpaid until the test's own call to the stand-in: no subscription, no product, no VPN access.
		[Fact]
		public void SubscriptionIsUnpaidUntilBillingSaysPaid()
		{
			p_Fixture.Login("carol@example.com", "carol-pass-333");
			SubscriptionDetails details = p_Fixture.Send<SubscriptionDetails>(CommandIDs.SubscriptionDetails, "").Data;
			Assert.Empty(details.Account.Subscriptions);
			Assert.False(details.Account.Usage.Vpn.Available);
			Assert.Null(details.Account.Customer.PrimaryPaymentSource);
			Assert.False(p_Fixture.Send<bool>(CommandIDs.AccountAccessCheck, "vpn").Data);
			string publicKey = p_Fixture.Send<string>(CommandIDs.GenerateUpdatePublicKey, "").Data;
			Assert.Equal(32, Convert.FromBase64String(publicKey).Length);
			Assert.Equal(StatusCodes.VPN_Access_Info_Failed, p_Fixture.Send<VsVpnAccessQL>(CommandIDs.VPNAccessInfo, "us-tx-1", false).Status);

			using (WebClient billing = new WebClient())
			{
				billing.UploadString(p_Fixture.Url + "billing", "{\"email\":\"carol@example.com\",\"status\":\"ACTIVE\"}");
			}
			details = p_Fixture.Send<SubscriptionDetails>(CommandIDs.UnlockFeatures, "").Data;
			Assert.Equal(ChargebeeSubscriptionStatusQL.ACTIVE, details.Account.Subscriptions.Single().Status);
			Assert.Equal("VPN+ Individual 3 Months", details.Account.Subscriptions.Single().ItemPrices.Single().Name);
			Assert.True(details.Account.Usage.VpnPlus.Available);
			VsVpnAccessQL access = p_Fixture.Send<VsVpnAccessQL>(CommandIDs.VPNAccessInfo, "us-tx-1").Data;
			Assert.Equal("127.0.0.2", access.Server.EndpointIp);
			Assert.StartsWith("127.0.10.", access.Address);
			Assert.Equal(StatusCodes.Verify_Public_Key_Success, p_Fixture.Send<DateTime>(CommandIDs.VerifyPublicKey, "").Status);
		}

		// The enabled servers of the stand-in's data, and the location list made of them.
		[Fact]
		public void ServersAndLocationsComeFromTheBackend()
		{
			p_Fixture.Login("alice@example.com", "alice-pass-1");
			List<VsVpnServerQL> servers = p_Fixture.Send<List<VsVpnServerQL>>(CommandIDs.ListServers, "").Data;
			Assert.Equal(new[] { "us-tx-1", "us-ny-1", "ca-on-1" }, servers.Select(server => server.Key));
			Assert.All(servers, server => Assert.StartsWith("127.0.0.", server.EndpointIp));
			SortedDictionary<string, List<string>> locations = p_Fixture.Send<SortedDictionary<string, List<string>>>(CommandIDs.LoadLocations, "").Data;
			Assert.Equal(new[] { "CA", "US" }, locations.Keys);
			Assert.Equal(new[] { "Texas", "New York" }, locations["US"]);
		}

		// A known e-mail gets the reset mail, an unknown one is refused.
		[Fact]
		public void ForgotPasswordMailsKnownAccountsOnly()
		{
			Assert.True(p_Fixture.Send<bool>(CommandIDs.ForgotPassword, "alice@example.com").Data);
			Assert.Equal("alice@example.com", (string)AccountFixture.Kept(p_Fixture.Received, "email").Last()["to"]);
			Assert.Equal(StatusCodes.Forgot_Password_Failed, p_Fixture.Send<bool>(CommandIDs.ForgotPassword, "nobody@example.com", false).Status);
		}
	}
}
