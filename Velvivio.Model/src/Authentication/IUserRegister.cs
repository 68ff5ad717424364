/*
 * Registration data whose only operation is conversion to JSON.
 */
namespace Velvivio.Model.Authentication
{
    public interface IUserRegister
    {
        string ToJson();
    }
}
