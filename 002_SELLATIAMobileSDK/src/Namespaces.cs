// Namespaces that using directives name but that supply no types. An empty declaration leaves
// nothing in the assembly, so a project that names them must compile this file too.
namespace SELLATIA.MobileSDK.Common { }
namespace SELLATIA.MobileSDK.Diagnostics { }
namespace SELLATIA.MobileSDK.Exceptions { }
namespace SELLATIA.MobileSDK.Extensions { }
namespace SELLATIA.MobileSDK.LocalCache { }
namespace SELLATIA.MobileSDK.Model.BusinessResponse { }
namespace SELLATIA.MobileSDK.Phrases { }
namespace SELLATIA.MobileSDK.Reporting.Event { }
namespace SELLATIA.MobileSDK.Service { }
