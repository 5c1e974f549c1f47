/*
 * Carries one mail string as the email-binding request body.
 */
namespace VellaLix.Module.RestAPI
{
    public class BindEmailProfile
    {
        public string mail;
    }
}
