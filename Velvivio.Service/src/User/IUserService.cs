using Velvivio.Model.User;
using Velvivio.Toolkit;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Velvivio.Service.User
{
  /// <summary>
  /// Resolves the signed-in user; SetConnectedUser must run before GetConnectedUser can succeed.
  /// </summary>
  public interface IUserService
  {
    Task<IEither<string, IUser>> GetConnectedUser();

    Task SetConnectedUser();

    Task<IList<IUser>> GetUsers();    

    Task<IUser> Get(Guid id);

    /// <summary>
    /// The cached user with this id, or null when none is cached.
    /// </summary>
    Task<IUser> GetOrDefault(Guid id);

    /// <summary>
    /// The activated users that can be assigned to interventions.
    /// </summary>
    Task<IList<IUser>> GetTechnicians();

    /// <summary>
    /// The signed-in user, as GetConnectedUser gives it.
    /// </summary>
    Task<IEither<string, IUser>> GetCurrent();
  }
}
