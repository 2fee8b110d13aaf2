using System;
using System.Linq;
using ApprovalServer;
using Xunit;

namespace ApprovalCenter.Tests
{
    /// <summary>A signed-in approver's steps that the approval jobs share.</summary>
    public sealed partial class World
    {
        /// <summary>A new phone, registered and signed in as Asha, on the home page with its counts.</summary>
        public string SignInAsAsha()
        {
            Register(Asha, "1234");
            Login("1234");
            return HomeWithCounts();
        }

        /// <summary>Waits for the home page with every application's count in, and no popup.</summary>
        public string HomeWithCounts()
        {
            return Phone.WaitUntil(s => s.Contains("My Expense") && !s.Contains("approval_dot") && !s.Contains("---- popup ----"), "the home page's counts");
        }

        /// <summary>An application's tile on the home page, as the screen shows it with its count.</summary>
        public static string Tile(string app, int count)
        {
            return "  " + app + Environment.NewLine + "  " + count;
        }

        /// <summary>Taps the application on home and waits for its list rows.</summary>
        public string OpenList(string app)
        {
            Phone.Tap(app);
            return Phone.WaitUntil(s => s.Contains(" " + app + "  ") && s.Contains("arrowright.png") && !s.Contains("---- popup ----"), app + "'s list");
        }

        /// <summary>Opens the first request of the list on the screen and waits for its details.</summary>
        public string OpenFirstDetails()
        {
            Phone.Tap("arrowright.png");
            return Phone.WaitUntil(s => s.Contains("<Approve>") && !s.Contains("arrowright.png") && !s.Contains("---- popup ----"), "the request's details");
        }

        /// <summary>Waits until the screen shows the text and no popup.</summary>
        public string Settled(string text)
        {
            return Phone.WaitUntil(s => s.Contains(text) && !s.Contains("---- popup ----"), "\"" + text + "\" with no popup");
        }

        /// <summary>Waits until the phone has printed the text (a device line such as "[app closed]").</summary>
        public void WaitForOutput(string text)
        {
            for (int i = 0; i < 100 && !Phone.Output.Contains(text); i++)
            {
                System.Threading.Thread.Sleep(100);
            }
            Assert.Contains(text, Phone.Output);
        }

        /// <summary>The server's record of the approver's decision on the request.</summary>
        public Decision DecisionOn(string requestId)
        {
            return State.Decisions.Single(d => d.RequestID == requestId);
        }

        /// <summary>Takes requests off the pending list, as decisions made elsewhere would.</summary>
        public void DecidedElsewhere(params string[] requestIds)
        {
            State.Data.Requests.RemoveAll(r => requestIds.Contains(r.RequestID));
        }
    }
}
