/*
 * Declares an empty public client type with no members or behavior.
 */
namespace BelneDor.Backend
{
    public class RestClient
    {
    }
}
