/*
 * Authentication screen identifiers numbered 1 to 5; the default value 0 names no screen.
 */
namespace PinAuthentication.Enums
{
    public enum AuthPageEnum
    {
        EmailScreen = 1,
        OTPScreen = 2,
        SetPinScreen = 3,
        LoginScreen = 4,
        ChangePinScreen = 5
    }
}
