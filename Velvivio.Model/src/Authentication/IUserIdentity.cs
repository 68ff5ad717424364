/*
 * User credentials with a validity check, comparison against another identity, and JSON output.
 */
namespace Velvivio.Model.Authentication
{
    public interface IUserIdentity
    {
        string Email { get; }
        string Username { get; }
        string Password { get; }
        
        bool IsValid { get; }
        
        bool Equals(IUserIdentity userIdentity);
        string ToJson();
    }
}
