/*
 * Deployment environments numbered 1 to 3; the default value 0 names none.
 */
namespace PinAuthentication.Service.WebService
{
    public static class Config
    {
        public enum AppEnvironment
        {
            Development = 1,
            UAT = 2,
            Production = 3
        }
    }
}
