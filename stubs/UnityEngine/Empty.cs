// Stands in for namespaces the scripts only import (nothing in them is called): DG.Tweening (DOTween), JsonFx.Json, UnityEngine.SocialPlatforms, UnityEngine.Assertions.
// A namespace of another assembly is visible to a using only through a type, so each holds one internal marker.

namespace DG.Tweening
{
	/// <summary>
	/// Marker: keeps the namespace visible to the scripts' using.
	/// </summary>
	internal static class NamespaceMarker
	{
	}
}

namespace JsonFx.Json
{
	/// <summary>
	/// Marker: keeps the namespace visible to the scripts' using.
	/// </summary>
	internal static class NamespaceMarker
	{
	}
}

namespace UnityEngine.SocialPlatforms
{
	/// <summary>
	/// Marker: keeps the namespace visible to the scripts' using.
	/// </summary>
	internal static class NamespaceMarker
	{
	}
}

namespace UnityEngine.Assertions
{
	/// <summary>
	/// Marker: keeps the namespace visible to the scripts' using.
	/// </summary>
	internal static class NamespaceMarker
	{
	}
}
