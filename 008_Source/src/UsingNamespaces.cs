// Namespaces that the services import and that hold no type in this build.
namespace Daldevel.RemoteDesktopManager.Data.Model.Interface
{
}

namespace Daldevel.RemoteDesktopManager.Data.Model.Model
{
}

namespace Daldevel.RemoteDesktopManager.Data.Services.Common
{
}

namespace Daldevel.RemoteDesktopManager.Data.Services.PersonalSettings
{
}

namespace Daldevel.RemoteDesktopManager.Data.ViewModel.Model
{
}

namespace Daldevel.RemoteDesktopManager.Security
{
}

namespace Daldevel.RemoteDesktopManager.Business.Settings
{
}

namespace Daldevel.RemoteDesktopManager.Presentation
{
}

namespace Daldevel.IconLibrary
{
}

namespace Core.IO
{
}
