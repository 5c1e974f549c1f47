/*
 * Declares ContactAssist, an empty class whose constructor does nothing.
 */
namespace VellaLix.Service.RestAPI.Contact
{
    public class ContactAssist
    {
        public ContactAssist()
        {
        }
    }
}
