// Namespaces that files here import although they use nothing from them
// (ErrorLog.cs: Alrato.Data.Core; Query/QueryNavigator.cs: Alrato.Data.Utility,
// Alrato.Common.Utility). Declared empty so those usings resolve.
namespace Alrato.Data.Core { }
namespace Alrato.Data.Utility { }
namespace Alrato.Common.Utility { }
