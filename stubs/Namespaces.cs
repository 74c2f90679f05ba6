// Plug-in namespace stand-ins (Prime31 and SimpleJSON): scripts only name these in a using directive.
namespace Prime31
{
	/// <summary>
	/// Another assembly sees a namespace only through a type in it; this marker is that type.
	/// </summary>
	internal static class NamespaceMarker { }
}

namespace SimpleJSON
{
	/// <summary>
	/// Another assembly sees a namespace only through a type in it; this marker is that type.
	/// </summary>
	internal static class NamespaceMarker { }
}
