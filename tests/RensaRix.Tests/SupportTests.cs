using System;
using System.Configuration;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading;
using SolnoTia.Backend;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using RensaRix.Shared;
using Xunit;
using UserFeedbackWebClient = BelneDor.Backend.UserFeedbackWebClient;

namespace RensaRix.Tests
{
	public class SupportTests
	{
		private static JObject WaitKept(string received, string kind, int count)
		{
			for (int i = 0; i < 100 && AccountFixture.Kept(received, kind).Count < count; i++)
			{
				Thread.Sleep(100);
			}
			return AccountFixture.Kept(received, kind).ElementAtOrDefault(count - 1);
		}

		// As the UI does it (RequestUserFeedback, RequestUserFeedbackCompleted, the subscription panel's cancel link):
		// the feedback goes to the feedback API with UserFeedbackWebClient, and on success a helpdesk ticket with the
		// feedback's event goes through the UI's SupportClient to its HelpdeskURL; the cancellation ticket carries its
		// category. Empty comments and a wrong key are refused, so the stand-in keeps only the good ones.
		[Fact]
		public void FeedbackAndTicketReachTheStandIn()
		{
			string received = Path.Combine(Path.GetTempPath(), "RensaRix.Tests." + Guid.NewGuid().ToString("N") + ".jsonl");
			global::Backend.Program standIn = AccountFixture.StartStandIn(received, out string url);
			try
			{
				ApplicationSettingsBase settings = (ApplicationSettingsBase)typeof(SupportClient).Assembly.GetType("SolnoTia.Properties.Settings").GetProperty("Default").GetValue(null);
				settings["HelpdeskURL"] = url + "api/v2/tickets";
				LoginDataQL loginData = new LoginDataQL { Id = "1001", Email = "alice@example.com", FirstName = "Alice", LastName = "Archer" };

				foreach (string feedback in new[] { "   ", "The map does not load." })
				{
					UserFeedbackWebClient webClient = new UserFeedbackWebClient("Crash report", "0123456789abcdef0123456789abcdef", true, feedback);
					ManualResetEvent done = new ManualResetEvent(false);
					Exception error = null;
					webClient.UploadStringCompleted += (sender, e) => { error = e.Error; done.Set(); };
					webClient.UploadStringAsync(new Uri(url + "api/0/projects/rensarix/vs-windows/user-feedback/"), WebRequestMethods.Http.Post,
						JsonConvert.SerializeObject(new UserFeedback(webClient.EventID, "Alice Archer", loginData.Email, feedback.Trim())), webClient);
					Assert.True(done.WaitOne(10000));
					Assert.Equal(string.IsNullOrWhiteSpace(feedback), error != null);
					if (error == null)
					{
						new SupportClient("YOUR_SUPPORT_CLIENT_KEY").NewTicket(new SupportTicket(loginData.Email, webClient.Data, webClient.Feedback, 1, 2, new SupportTicketCustomFields(loginData, webClient)));
					}
				}
				new SupportClient("WRONG_KEY").NewTicket(new SupportTicket(loginData.Email, "Account Cancellation Request", "Too expensive", SupportCategories.Cancellation, SupportSubCategories.NoSubcategory, new SupportTicketCustomFields(loginData)));
				new SupportClient("YOUR_SUPPORT_CLIENT_KEY").NewTicket(new SupportTicket(loginData.Email, "Account Cancellation Request", "Too expensive", SupportCategories.Cancellation, SupportSubCategories.NoSubcategory, new SupportTicketCustomFields(loginData)));

				JObject kept = AccountFixture.Kept(received, "feedback").Single();
				Assert.Equal("The map does not load.", (string)kept["comments"]);
				Assert.Equal("0123456789abcdef0123456789abcdef", (string)kept["event_id"]);
				JObject ticket = WaitKept(received, "ticket", 2);
				Assert.NotNull(ticket);
				JObject crash = AccountFixture.Kept(received, "ticket").Single(t => (string)t["subject"] == "Crash report");
				Assert.Equal("The map does not load.", (string)crash["description"]);
				Assert.Equal("1001", (string)crash["custom_fields"]["cf_customer_id"]);
				Assert.Equal("True", (string)crash["custom_fields"]["cf_fatal_error"]);
				Assert.EndsWith("0123456789abcdef0123456789abcdef", (string)crash["custom_fields"]["cf_sentry_url"]);
				Assert.Null(crash["category"]);
				JObject cancellation = AccountFixture.Kept(received, "ticket").Single(t => (string)t["subject"] == "Account Cancellation Request");
				Assert.Equal("Too expensive", (string)cancellation["description"]);
				Assert.Equal("Cancellation", (string)cancellation["category"]);
				Assert.Equal("NoSubcategory", (string)cancellation["sub_category"]);
				Thread.Sleep(500);
				Assert.Equal(2, AccountFixture.Kept(received, "ticket").Count);
			}
			finally
			{
				standIn.Stop();
				File.Delete(received);
			}
		}
	}
}
