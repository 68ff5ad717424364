/*
 * Stores and reads app settings. Server type, developer mode and synchronization state can be both
 * set and read, while the server URI, general and planning settings and custom fields can only be
 * read.
 */
using Velvivio.Model.CustomField;
using Velvivio.Model.Settings;
using Velvivio.Model.Synchronization;
using Velvivio.Toolkit;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Velvivio.Service.Settings {
  public interface ISettingsService {
    Task SetServerType(ServerTypeEnum serverType);

    Task SetDeveloperMode(bool isEnableDeveloperMode);

    Task<ServerTypeEnum> GetServerType();

    Task SetSynchronizationState(ISynchronizationState state);

    Task<ISynchronizationState> GetSynchronizationState();

    Task<Uri> GetServerUri();

    Task<IEither<string, IGeneralSettings>> GetGeneral();

    Task<IEither<string, IPlanningSettings>> GetPlanning();

    Task<IList<ICustomField>> GetCustomFields();

    Task<bool> GetDeveloperMode();
  }
}
