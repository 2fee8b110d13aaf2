/*
 * End-to-end tests that drive the phone process through the approver's screens and check both its
 * text screen and the replacement server's recorded state. Each test builds its own World, whose
 * disposal stops the phone and server and deletes the device folder, so nothing carries between
 * tests. Most tests sign in as Asha, then open a list, a details page or the home page's Back
 * prompt. The tests wait for screen text rather than sleeping, because the phone runs in another
 * process. Server data is changed in place through world.State between steps, and the server is
 * stopped and restarted to show how the app handles an unreachable server and one that has lost
 * its sessions.
 */
using System.IO;
using System.Linq;
using Xunit;

namespace ApprovalCenter.Tests
{
    /// <summary>The approver's jobs, from the start of the app, as a person does them.</summary>
    public class ApprovalTests
    {
        [Fact]
        public void UpdateBelowTheLatestDownloadsTheServersFileAndHandsItToTheInstaller()
        {
            using var world = new World();
            // The menu shows Ver: 1.0, so a latest version of 1.1 on the server is above the
            // app's, and the launch shows the update prompt.
            world.State.Data.AppVersion.LatestVersion = "1.1";
            world.Launch().WaitFor("Update Available");
            world.Phone.Tap("Update");

            // The download lands under this test's device folder, so the saved file can be read
            // straight from disk.
            string apk = Path.Combine(world.Device, "sdcard", "ApprovalCenter", "ApprovalCenter.apk");
            // The phone prints its install request on its output. The file is read only after that
            // line appears, so the comparison runs after the phone has handed the file over.
            world.WaitForOutput("[device] install: " + apk);
            // The saved file must match the served file byte for byte.
            Assert.Equal(File.ReadAllBytes(world.State.ServedFile("ApprovalCenter.apk")), File.ReadAllBytes(apk));
        }

        [Fact]
        public void HomeCountsPendingRequestsRefreshesAndSaysWhenNoneArePending()
        {
            using var world = new World();
            string home = world.SignInAsAsha();
            Assert.Contains(World.Tile("Time Card", 4), home);
            Assert.Contains(World.Tile("LMS", 2), home);
            Assert.Contains(World.Tile("Shift Allowance", 2), home);
            Assert.Contains(World.Tile("My Expense", 2), home);

            // The two LMS requests are decided on the server, not on the phone. Only a refresh can
            // then bring the LMS tile from 2 to 0.
            world.DecidedElsewhere("LV-3001", "LV-3002");
            world.Phone.Refresh();
            world.Phone.WaitFor(World.Tile("LMS", 0));
            world.HomeWithCounts();
            // A tile with zero pending shows a message instead of a list.
            world.Phone.Tap("LMS");
            world.Phone.WaitFor("There is no pending request for LMS");
        }

        [Fact]
        public void ListShowsTimeCardBySegmentYearAndEmployeeAndTicksRows()
        {
            using var world = new World();
            world.SignInAsAsha();
            // With Time Card's UI configuration removed on the server, opening it gives the
            // generic error. The configuration is restored before GO BACK, so the next open works.
            var timeCard = world.State.Data.Applications.Single(a => a.AppName == "Time Card");
            var config = timeCard.UIConfiguration;
            timeCard.UIConfiguration = null;
            world.Phone.Tap("Time Card");
            world.Phone.WaitFor("We are unable to process your request at this moment. Please try again later.");
            timeCard.UIConfiguration = config;
            world.Phone.Tap("GO BACK");
            world.HomeWithCounts();

            string list = world.OpenList("Time Card");
            Assert.Contains("Direct  Indirect", list);
            // ◉ marks the selected year, so the list opens on the Direct segment and 2026.
            Assert.Contains("○  2025  ◉  2026", list);
            Assert.Contains("# meera.nair@example.com", list);
            Assert.Contains("Week  :  02 Nov 26 - 08 Nov 26", list);
            Assert.DoesNotContain("john.dsouza", list);

            // Indirect shows John's rows but no 2025 week. Then 2025 shows a December 2025 week
            // and no John, so the segment and year filters apply together.
            world.Phone.Tap("Indirect");
            list = world.Settled("# john.dsouza@example.com");
            Assert.DoesNotContain("01 Dec 25", list);
            world.Phone.Tap("2025");
            list = world.Settled("Week  :  01 Dec 25 - 07 Dec 25");
            Assert.DoesNotContain("john.dsouza", list);

            // Select All ticks every row and brings up Approve. Unselect All clears every tick and
            // hides it again.
            world.Phone.Tap("Select All");
            Assert.Contains("(image checkbox.png)", world.Settled("<Approve>"));
            world.Phone.Tap("Unselect All");
            world.Phone.WaitUntil(s => s.Contains("(image uncheckbox.png)") && !s.Contains("<Approve>"), "every tick cleared");
            world.Phone.Tap("Ravi Kumar");
            world.Phone.WaitFor("(image checkbox.png)");
            // Ravi's row is ticked before the refresh. The wait shows that the reloaded list has
            // no Approve button and no popup, so the tick did not survive.
            world.Phone.Refresh();
            world.Phone.WaitUntil(s => s.Contains("01 Dec 25") && !s.Contains("<Approve>") && !s.Contains("---- popup ----"), "the refreshed list untouched");

            // The list reloads after an approval with its two segments, each once.
            world.Phone.Tap("Ravi Kumar");
            world.Phone.WaitFor("<Approve>");
            world.Phone.Tap("Approve");
            world.Phone.WaitFor("Do you want to approve all the selected requests?");
            world.Phone.Tap("Yes");
            world.Phone.WaitFor("Your request has been approved");
            // The segment order is Direct then Indirect, and the reversed order must be absent.
            list = world.Phone.WaitUntil(s => !s.Contains("Ravi Kumar") && s.Contains("Direct  Indirect") && !s.Contains("---- popup ----"), "the list without the approved week");
            Assert.DoesNotContain("Indirect  Direct", list);

            world.Phone.Back();
            world.HomeWithCounts();

            // With the server down the kept configuration shows none pending, and a pull asks the
            // server again.
            string address = world.Address;
            world.StopServer();
            world.Phone.Tap("Time Card");
            world.Settled("No approval pending !");
            // The server restarts on the same address the phone already uses. Its fresh state
            // answers the refresh with the session-expired message.
            world.StartServer(address);
            world.Phone.Refresh();
            world.Phone.WaitFor("Your session has expired. Please login again.");
        }

        [Fact]
        public void ApprovingTickedRowsRemovesExactlyThoseFromTheListAndTheCount()
        {
            using var world = new World();
            // Assigning LV-4001 and LV-4002 to Asha raises her LMS count from 2 to 4. Three
            // approvals then leave the tile at 1, as the final wait checks.
            world.State.Data.Requests.Single(r => r.RequestID == "LV-4001").Approver = World.Asha;
            world.State.Data.Requests.Single(r => r.RequestID == "LV-4002").Approver = World.Asha;
            world.SignInAsAsha();
            world.OpenList("LMS");
            world.Phone.Tap("Meera Nair");
            world.Phone.WaitFor("<Approve>");
            world.Phone.Tap("Ravi Kumar");
            // Splitting on the ticked-box image gives one more part than there are ticks, so a
            // length of 3 means two ticks.
            world.Phone.WaitUntil(s => s.Split("(image checkbox.png)").Length == 3, "two ticks");
            world.Phone.Tap("Priya Menon");
            world.Phone.WaitUntil(s => s.Split("(image checkbox.png)").Length == 4, "three ticks");

            // Ravi's request is approved on its details page; the other two stay ticked.
            world.OpenFirstDetails();
            world.Phone.Tap("Approve");
            world.Phone.WaitFor("Do you want to approve this request?");
            world.Phone.Tap("Yes");
            world.Phone.WaitFor("Your request has been approved");
            // After the single approval, the list returns with the other two rows still ticked.
            world.Phone.WaitUntil(s => s.Split("(image checkbox.png)").Length == 3 && !s.Contains("Ravi Kumar") && !s.Contains("---- popup ----"), "the two other ticks");
            world.Phone.Tap("Approve");
            world.Phone.WaitFor("Do you want to approve the selected requests?");
            world.Phone.Tap("Yes");
            world.Phone.WaitFor("Your request has been approved");

            world.Phone.WaitUntil(s => s.Contains("John Dsouza") && !s.Contains("Priya Menon") && !s.Contains("Meera Nair") && !s.Contains("---- popup ----"), "only the unapproved row");
            // These exact three IDs are approved, and the total of 3 shows no other decision,
            // rejection or repeat reached the server.
            Assert.Equal(new[] { "LV-3001", "LV-3002", "LV-4001" }, world.State.Decisions.Where(d => d.Approved).Select(d => d.RequestID).OrderBy(id => id));
            Assert.Equal(3, world.State.Decisions.Count);
            world.Phone.Back();
            world.Phone.WaitFor(World.Tile("LMS", 1));
        }

        [Fact]
        public void RejectingLeaveFromTheListNeedsACommentThatTheServerKeeps()
        {
            using var world = new World();
            world.SignInAsAsha();
            world.OpenList("LMS");
            world.Phone.Tap("Ravi Kumar");
            world.Phone.WaitFor("<Reject>");
            world.Phone.Tap("Reject");
            // The empty brackets show the mandatory rejection comment box with nothing in it.
            world.Phone.WaitFor("[Comments are mandatory for Rejection: ]");
            // A comment of a single space is confirmed first. The empty Decisions check below
            // shows that nothing reached the server.
            world.TypeInto("Comments are mandatory for Rejection", " ");
            world.Phone.Tap("Confirm");
            world.Phone.Type("Not enough cover");
            // The focused box holds exactly the typed text.
            world.Phone.WaitFor("[Comments are mandatory for Rejection: Not enough cover]*");
            Assert.Empty(world.State.Decisions);
            world.Phone.Tap("Confirm");
            world.Phone.WaitFor("Your request has been rejected");

            world.Phone.WaitUntil(s => s.Contains("Meera Nair") && !s.Contains("Ravi Kumar") && !s.Contains("---- popup ----"), "the list without the rejected leave");
            var decision = world.DecisionOn("LV-3001");
            Assert.False(decision.Approved);
            Assert.Equal("Not enough cover", decision.Comments);
        }

        [Fact]
        public void DetailsShowTheShiftTableWhoseRateEditChangesTheApprovedTotal()
        {
            using var world = new World();
            world.SignInAsAsha();
            world.OpenList("Shift Allowance");
            string details = world.OpenFirstDetails();
            Assert.Contains("Employee Name  :  Ravi Kumar", details);
            Assert.Contains("◉  Billable", details);
            // Night row: 5 shifts at rate 300 give 1500. A total of 2500 means the other rows add
            // up to 1000.
            Assert.Contains("- Night  5  [300]  1500", details);
            Assert.Contains("Total Shift Amount(INR)  2500", details);
            Assert.Contains("[Comments is mandatory: ]", details);
            // Reject stays off while the mandatory comment is empty.
            Assert.Contains("<Reject> (off)", details);

            // Typing 0 after the 300 makes the rate 3000. The row becomes 5 × 3000 = 15000, and
            // the total becomes 2500 − 1500 + 15000 = 16000.
            world.TypeInto("300", "0");
            world.Phone.WaitFor("- Night  5  [3000]*  15000");
            world.Phone.WaitFor("Total Shift Amount(INR)  16000");
            world.Phone.Tap("Approve");
            world.Phone.WaitFor("Do you want to approve this request?");
            world.Phone.Tap("Yes");
            world.Phone.WaitFor("Your request has been approved");

            world.Phone.WaitUntil(s => s.Contains("John Dsouza") && !s.Contains("Ravi Kumar") && !s.Contains("---- popup ----"), "the list without the approved request");
            var shift = world.DecisionOn("SA-5001").Shift;
            // The server receives the edited rate and the recomputed total, and the billability is
            // unchanged.
            Assert.Equal(("Billable", 16000, 3000), (shift.Billability, shift.TotalAmount, shift.ShiftDetails[0].Rate));
        }

        [Fact]
        public void BackOnHomeAsksBeforeClosingTheApp()
        {
            using var world = new World();
            world.SignInAsAsha();
            // Back on home asks first. No keeps the home page with its counts, and Yes closes the
            // app, which the phone reports on its output.
            world.Phone.Back();
            world.Phone.WaitFor("Are you sure you want to exit?");
            world.Phone.Tap("No");
            Assert.Contains(World.Tile("Time Card", 4), world.Phone.WaitUntil(s => !s.Contains("Are you sure"), "the question gone"));

            world.Phone.Back();
            world.Phone.WaitFor("Are you sure you want to exit?");
            world.Phone.Tap("Yes");
            world.WaitForOutput("[app closed]");
        }

        [Fact]
        public void ExpiredSessionGoesBackToSignInWhereANewSignInWorks()
        {
            using var world = new World();
            // A sign-in whose session the server refuses goes back to the PIN page.
            world.Register(World.Asha, "1234");
            // Removing Asha from the server's approvers after she registers makes the login come
            // back as an expired session. Adding her back lets the same PIN sign in.
            var asha = world.State.Data.Approvers.Single(a => a.EmailID == World.Asha);
            world.State.Data.Approvers.Remove(asha);
            world.Login("1234");
            world.Phone.WaitFor("Your session has expired. Please login again.");
            world.State.Data.Approvers.Add(asha);
            world.Login("1234");
            world.HomeWithCounts();
            string address = world.Address;
            // The stop and restart drop the session that the login just opened.
            world.StopServer();
            world.StartServer(address);
            world.Phone.Refresh();
            world.Phone.WaitFor("Your session has expired. Please login again.");

            // The restarted server knows no device, so the phone registers again.
            world.Settled("[E-mail ID: ]");
            world.SubmitEmail(World.Asha);
            // A fresh OTP is mailed by the restarted server and read from its mail list.
            world.EnterOtp(world.Otp(World.Asha));
            world.SetPin("1234", "1234");
            world.Login("1234");
            Assert.Contains(World.Tile("Time Card", 4), world.HomeWithCounts());
        }
    }
}
