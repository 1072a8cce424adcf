// Part of the stand-in for DataObjects.NET: namespaces the code imports without using a type from them.
namespace DataObjects.NET.Internals { internal static class NamespaceMarker { } }
namespace DataObjects.NET.Core { internal static class NamespaceMarker { } }
namespace DataObjects.NET.Caching { internal static class NamespaceMarker { } }
namespace DataObjects.NET.Collections { internal static class NamespaceMarker { } }
namespace DataObjects.NET.Validation { internal static class NamespaceMarker { } }
namespace DataObjects.NET.Validations { internal static class NamespaceMarker { } }
namespace DataObjects.NET.Indexing { internal static class NamespaceMarker { } }
namespace DataObjects.NET.Exceptions { internal static class NamespaceMarker { } }
namespace DataObjects.NET.Querying { internal static class NamespaceMarker { } }
namespace DataObjects.NET.Modeling { internal static class NamespaceMarker { } }
namespace DataObjects.NET.Metadata { internal static class NamespaceMarker { } }
namespace DataObjects.NET.Issues { internal static class NamespaceMarker { } }
namespace DataObjects.NET.Integrity { internal static class NamespaceMarker { } }
namespace DataObjects.NET.Events { internal static class NamespaceMarker { } }
namespace DataObjects.NET.Aspects { internal static class NamespaceMarker { } }
namespace DataObjects.NET.Remoting.Client.ListModels { internal static class NamespaceMarker { } }
namespace DataObjects.NET.Remoting.Client.ActionModels { internal static class NamespaceMarker { } }
