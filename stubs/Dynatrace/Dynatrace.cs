// Stand-in for the Dynatrace monitoring SDK (not served here): the two classes that 002's
// MainActivity registers with DependencyService. Nothing in the app resolves them, so they hold
// nothing.
namespace Dynatrace
{
    public class Dynatrace
    {
    }

    public class Action
    {
    }
}
