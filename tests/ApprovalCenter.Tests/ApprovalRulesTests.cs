/*
 * These tests run the app inside a World, tap and read its screen as text through world.Phone, and
 * then check both the screen and the decisions kept in world.State. The last three tests call the
 * model's DeepCopy, the local database and RestApiClient directly. Each test builds its own World
 * and disposes it with using, so no screen or recorded decision carries over from one test to the
 * next. Steps inside a test run in order, and each WaitFor or Settled must see its text before the
 * next tap.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using ApprovalCenter.Business.EnumRepository;
using ApprovalCenter.Data;
using ApprovalCenter.Model.ServiceModel;
using Xunit;

namespace ApprovalCenter.Tests
{
    /// <summary>The rules under the approval jobs: update verdicts, selection, fields and comments.</summary>
    public class ApprovalRulesTests
    {
        /// <summary>
        /// A verdict shows only when the app launches. With both versions at their defaults the
        /// first page has no popup; LatestVersion 1.1 gives a prompt the user can dismiss with Not
        /// Now, and MinimumVersion 1.1 gives one whose Quit closes the app. Each value must be set
        /// before the Launch that should read it.
        /// </summary>
        [Fact]
        public void UpdateVerdictFollowsTheServersLatestAndMinimumVersions()
        {
            using var world = new World();
            string first = world.Launch().WaitUntil(s => s.Contains("[E-mail ID: ]") && !s.Contains("---- popup ----"), "the first page alone");
            Assert.DoesNotContain("Update", first);

            world.State.Data.AppVersion.LatestVersion = "1.1";
            world.Launch().WaitFor("Update Available");
            world.Phone.Tap("Not Now");
            world.Settled("[E-mail ID: ]");

            world.State.Data.AppVersion.MinimumVersion = "1.1";
            world.Launch().WaitFor("Mandatory Update");
            world.Phone.Tap("Quit");
            world.WaitForOutput("[app closed]");
        }

        [Fact]
        public void SelectAllTakesTheRowsShownAndApprovingTheLastRowsClosesTheList()
        {
            using var world = new World();
            world.SignInAsAsha();
            world.OpenList("Time Card");
            world.Phone.Tap("Indirect");
            world.Settled("# john.dsouza@example.com");
            world.Phone.Tap("2025");
            world.Settled("01 Dec 25 - 07 Dec 25");
            // Select All ticks only the rows shown, which are the 2025 week. Exactly one decision,
            // TC-1003, must be recorded, so the 2026 row stays unapproved and the list switches to
            // that year.
            world.Phone.Tap("Select All");
            world.Settled("<Approve>");
            world.Phone.Tap("Approve");
            world.Phone.WaitFor("Do you want to approve all the selected requests?");
            world.Phone.Tap("Yes");
            world.Phone.WaitFor("Your request has been approved");
            // Once the last shown row is approved, the page shows "No approval pending !" and no
            // longer shows the Indirect and Direct tabs.
            Assert.DoesNotContain("Indirect  Direct", world.Settled("No approval pending !"));
            Assert.Equal("TC-1003", world.State.Decisions.Single().RequestID);
            world.Phone.Tap("2026");
            world.Settled("16 Nov 26 - 22 Nov 26");

            world.Phone.Back();
            world.HomeWithCounts();
            world.OpenList("Shift Allowance");
            world.Phone.Tap("Ravi Kumar");
            world.Phone.WaitFor("<Approve>");
            world.Phone.Tap("Approve");
            world.Phone.WaitFor("Do you want to approve the selected request?");
            world.Phone.Tap("Yes");
            world.Phone.WaitFor("Your request has been approved");
            // The list must show neither Ravi's row nor a popup before John is tapped; otherwise
            // the tap could land on the old list.
            world.Phone.WaitUntil(s => !s.Contains("Ravi Kumar") && !s.Contains("<Approve>") && !s.Contains("---- popup ----"), "the list without Ravi's request");
            world.Phone.Tap("John Dsouza");
            world.Settled("<Approve>");
            world.Phone.Tap("Approve");
            world.Phone.WaitFor("Do you want to approve all the selected requests?");
            world.Phone.Tap("Yes");
            world.Phone.WaitFor(World.Tile("Shift Allowance", 0));
            // After two separate approvals the tile count is 0, and each decision keeps its own
            // row's RoleID, R-5101 for SA-5001 and R-5102 for SA-5002.
            Assert.Equal(("R-5101", "R-5102"), (world.DecisionOn("SA-5001").Shift.RoleID, world.DecisionOn("SA-5002").Shift.RoleID));
        }

        [Fact]
        public void DetailsShowEachFieldTypeAndRejectNeedsTheCommentBox()
        {
            using var world = new World();
            // With TC-1001 and SA-5001 already decided, the first details opened are for other
            // requests, and the Time Card rejection later lands on TC-1002.
            world.DecidedElsewhere("TC-1001", "SA-5001");
            // A phone in French, whose short day names take four characters ("lun.").
            string language = System.Environment.GetEnvironmentVariable("LC_ALL");
            // LC_ALL is changed only around sign-in and is restored in finally even when sign-in
            // throws. The French dates asserted further down show that the app keeps the culture
            // it picked up at sign-in.
            System.Environment.SetEnvironmentVariable("LC_ALL", "fr_FR.UTF-8");
            try
            {
                world.SignInAsAsha();
            }
            finally
            {
                System.Environment.SetEnvironmentVariable("LC_ALL", language);
            }
            world.OpenList("LMS");
            string details = world.OpenFirstDetails();
            Assert.Contains("Leave Type  :  Casual Leave", details);
            Assert.Contains("This leave has an attachment that can only be accessed through LMS Portal.", details);
            // The label and the description must be on separate lines, joined by the platform's
            // newline.
            Assert.Contains("Description" + System.Environment.NewLine + "Family function out of town.", details);
            world.Phone.Back();
            world.Phone.Back();
            world.HomeWithCounts();

            world.OpenList("Shift Allowance");
            details = world.OpenFirstDetails();
            Assert.Contains("◉  Non Billable", details);
            Assert.Contains("- Night  3  [300] (off)  900", details);
            world.Phone.Back();
            world.Phone.Back();
            world.HomeWithCounts();

            world.OpenList("Time Card");
            details = world.OpenFirstDetails();
            Assert.Contains("Status  :  Emp AdjSubmitted", details);
            Assert.Contains("Code review", details);
            Assert.Contains("lun." + System.Environment.NewLine + "09-nov.", details);
            Assert.Contains("Incorrect Hours", details);
            Assert.Contains("Total Hours  39", details);
            Assert.DoesNotContain("R-1102", details);
            // Reject is shown as off until text is typed into the comment box; after that, both
            // buttons show as enabled.
            Assert.Contains("<Reject> (off)", details);
            world.TypeInto("Comments are mandatory for rejection", "Seven hours on Wednesday");
            world.Phone.WaitFor("<Reject>  <Approve>");
            world.Phone.Tap("Reject");
            world.Phone.WaitFor("Do you want to reject this request?");
            world.Phone.Tap("Yes");
            world.Phone.WaitFor("Your request has been rejected");
            // Rejecting one time card drops the tile's count to 2, and the typed text is stored as
            // the decision's Comments.
            world.Phone.WaitFor(World.Tile("Time Card", 2));
            Assert.Equal("Seven hours on Wednesday", world.DecisionOn("TC-1002").Comments);
        }

        [Fact]
        public void RejectTakesOneTimeCardRowAndElsewhereAsksOnlyYesOrNo()
        {
            using var world = new World();
            world.SignInAsAsha();
            world.OpenList("Time Card");
            world.Phone.Tap("Ravi Kumar");
            world.Phone.WaitFor("<Reject>  <Approve>");
            world.Phone.Tap("Meera Nair");
            // Splitting on the image marker gives 3 parts when the marker appears exactly twice,
            // that is, when two rows are ticked. With two rows ticked on the Time Card list,
            // Reject is no longer offered.
            Assert.DoesNotContain("<Reject>", world.Phone.WaitUntil(s => s.Split("(image checkbox.png)").Length == 3, "two ticks"));
            world.Phone.Back();
            world.HomeWithCounts();

            world.OpenList("My Expense");
            world.Phone.Tap("Meera Nair");
            world.Phone.WaitFor("<Reject>");
            world.Phone.Tap("Reject");
            // Outside time cards, rejecting asks only yes or no, with no comment box. The decision
            // is stored as not approved with an empty comment.
            Assert.DoesNotContain("Comments", world.Phone.WaitFor("Do you want to reject the selected request?"));
            world.Phone.Tap("Yes");
            world.Phone.WaitFor("Your request has been rejected");
            var decision = world.DecisionOn("EX-6001");
            Assert.False(decision.Approved);
            Assert.Equal("", decision.Comments);
        }

        [Fact]
        public void DeepCopyCopiesAModelWithAListOfRows()
        {
            var original = new ApplicationDetailsResponse { ErrorID = 1, Tuple = new List<Approvals> { new Approvals { AppID = "2", AppName = "LMS" } } };
            var copy = original.DeepCopy();
            // The copy holds a new row object that carries the same values as the original row.
            Assert.NotSame(original.Tuple[0], copy.Tuple.Single());
            Assert.Equal(("2", "LMS", 1), (copy.Tuple[0].AppID, copy.Tuple[0].AppName, copy.ErrorID));
        }

        [Fact]
        public async System.Threading.Tasks.Task LocalDatabaseAnswersAQueryAtOnceOnAFreshInstall()
        {
            // A new temporary folder is used as XDG_DATA_HOME, so the database starts with no
            // file. The first query must return an empty result without waiting.
            string data = Path.Combine(Path.GetTempPath(), "approvalcenter-db-" + Guid.NewGuid().ToString("N"));
            string before = Environment.GetEnvironmentVariable("XDG_DATA_HOME");
            Directory.CreateDirectory(data);
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", data);
            try
            {
                Assert.Empty(await new ApprovalCenterLocalDatabase().GetTableData());
            }
            finally
            {
                // The variable is restored and the folder deleted even when the query fails.
                Environment.SetEnvironmentVariable("XDG_DATA_HOME", before);
                Directory.Delete(data, true);
            }
        }

        [Fact]
        public async System.Threading.Tasks.Task RestApiClientServesRepeatedCallsAndMarksAnErrorStatusAsAFailure()
        {
            using var world = new World();
            App.AppEnvironment = AppEnvironment.Production;
            var client = new RestApiClient { ApiUrlBase = world.Address };
            var reply = await client.GetServiceResponse<BaseResponse>(new RequestInfo { Endpoint = "/Files/none.png", HttpMethod = HttpMethod.GET }, new UserProfile { EmailId = World.Asha, VerificationCode = "1" });
            // A missing file gives NotFound in HttpStatusCode while StatusCode stays 0, so the
            // caller can tell the call failed.
            Assert.Equal((HttpStatusCode.NotFound, 0), (reply.HttpStatusCode, reply.StatusCode));

            // One instance, as WebServiceMethods uses it, serves a second call with one key.
            client = new RestApiClient { ApiUrlBase = world.Address, Timeout = TimeSpan.FromSeconds(30) };
            var session = new RequestInfo { Endpoint = "/ApprovalCenter/GenerateSession", HttpMethod = HttpMethod.POST, RequestBody = "\"none\"" };
            Assert.Equal(222, (await client.GetServiceResponse<SessionDetailsResponse>(session)).ErrorID);
            Assert.Equal(222, (await client.GetServiceResponse<SessionDetailsResponse>(session))?.ErrorID);
            // Two calls on one instance leave a single subscription key header on the last
            // request, so the header is not added twice.
            Assert.Single(client.RequestResponse.RequestMessage.Headers.GetValues("Ocp-Apim-Subscription-Key"));
            // With the server gone, a call fails instead of reading the last reply again.
            string address = world.Address;
            world.StopServer();
            // With the server stopped, the call returns null instead of the previous reply. The
            // server is then started again at the same address before the world is disposed.
            Assert.Null(await client.GetServiceResponse<SessionDetailsResponse>(session));
            world.StartServer(address);
        }
    }
}
