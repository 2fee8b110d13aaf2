/*
 * Enums with explicit values for environment, page navigation, transition type and popup type, so
 * stored or compared numbers stay fixed if members are reordered.
 */
namespace ApprovalCenter.Business.EnumRepository
{
    /// <summary>
    /// No member is 0, so default(AppEnvironment) is an unnamed value that matches none of the
    /// three environments.
    /// </summary>
    public enum AppEnvironment
    {
        /* Using this enum, can choose more than one environment for the app */
        Development = 1,
        UAT = 2,
        Production = 3
    }

    public enum PageNavigation
    {
        VerificationPage = 0,
        LandingPage = 1,
        MessagePage = 2,
        Events = 3
    }

    public enum TransitionType
    {
        /// <summary>
        /// None is -1, so default(TransitionType) gives Default (0) and not None.
        /// </summary>
        None = -1,
        Default = 0,
        Fade = 1,
        Flip = 2,
        Scale = 3,
        SlideFromLeft = 4,
        SlideFromRight = 5,
        SlideFromTop = 6,
        SlideFromBottom = 7
    }

    public enum PopTypes
    {
        Feedback = 0,
        Polls = 1
    }
}
